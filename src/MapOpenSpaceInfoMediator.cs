/*
 * Controls the info panel for an empty map tile. OnOpen stores the tile coordinate that both
 * button handlers read when clicked. Relocation opens the item consume dialog for c when
 * GameUtils.CanDoRelocate allows it, and otherwise shows the localized error key it returns;
 * bookmarking opens the bookmark editor. Removal hides the tile highlight.
 */
using UnityEngine;

public class MapOpenSpaceInfoMediator : Mediator<MapOpenSpaceInfoView>
{
    public Coord c;

    public override void OnRegister()
    {
        base.OnRegister();
        View.hdlRelocateClicked = () =>
        {
            App.GUIMgr.MainChrome.CloseCityInfoView();
            string errStr = string.Empty;
            if (GameUtils.CanDoRelocate(c, out errStr))
            {
                App.GUIMgr.OpenDialog(GUIDialogId.ItemConsumeDialog, c);
            }
            else
            {
                App.GUIMgr.OpenConfirmation(DI18n.T(errStr));
            }
        };
        View.hdlBookmarkHandler = () =>
        {
            App.GUIMgr.MainChrome.CloseCityInfoView();
            App.GUIMgr.OpenDialog(GUIDialogId.BookmarkEdit, c);
        };
    }

    public override void OnOpen(object param)
    {
        // param is an object array with the MapTileVO at index 1.
        var objs = param as object[];
        var tile = (MapTileVO)objs[1];
        c = tile.coord;
        View.SetData(tile);
    }

    public override void OnRemove()
    {
        base.OnRemove();
        if (MapView.Current)
        {
            MapView.Current.HideHighlight(c);
        }
    }
    
}
