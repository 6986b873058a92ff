/*
 * Links the world map view to game data and to other screens. OnRegister gives the view its click,
 * march, battle and camera callbacks and subscribes to map, dialog, march, raid, relogin, player
 * and alliance events. Most event handlers ask the view to refresh the matching part. A tile click
 * opens an info view chosen from the tile's data, or from its type when it has no data. A march
 * click focuses the march and opens its dialog, and closing that dialog clears the focus.
 */
using System;

using proto_structs;


public class MapMediator : Mediator<MapView>
{
    public MapMediator()
    {
    }

    private void ClickBattlingTile(Coord c)
    {
        // Clicking the player's own city switches to the city scene. For any other tile, the
        // battle running there is fetched, and the realtime battle scene opens only if its info is
        // present and not expired.
        BattleProxy battleProxy = App.ProxyMgr.BattleProxy;
        if (c == App.ProxyMgr.CityProxy.city.Coord())
        {
            GameUtils.SwitchToCityScene(null, null, null);
        }
        else
        {
            battleProxy.GetBattleRunningAtTile(c.x, c.y, delegate {
            }, delegate (RpBattleInfo bi) {
                if ((bi.info != null) && !BattleProxy.IsBattleExpired(bi.info))
                {
                    GameUtils.SwitchToRealtimeBattleScene(bi.info);
                }
            });
        }
    }

    private void OnAllianceMemberShortCutChanged(object param)
    {
        base.View.RefreshAllianceMembersPos();
    }

    private void OnCameraMoved(Coord coord)
    {
        // The coordinate the camera moved to is not forwarded; listeners get a null payload.
        App.EventMgr.Post(EventId.MapViewMoved, null);
    }

    private void OnDialogClosed(object param)
    {
        // The payload is unboxed to int before it becomes a dialog id, so it must hold an int
        // value or the cast throws.
        GUIDialogId id = (GUIDialogId) ((int) param);
        if ((id == GUIDialogId.MarchInfo) || (id == GUIDialogId.ItemConsumeDialog))
        {
            // Undoes the focus that OpenMarchInfo set, once the march dialog or the item dialog
            // closes.
            base.View.SetFocusMarch(null, false);
        }
    }

    private void OnDialogOpened(object param)
    {
        if (((GUIDialogId) ((int) param)) == GUIDialogId.MarchInfo)
        {
        }
    }

    public void OnMapClickHandler(Coord c)
    {
        // Tile data comes first, and its fields are checked in the order city, capital, buff, so a
        // tile with several of them shows the first. Otherwise the resource view opens with
        // resourceData as it is.
        TileData tileData = App.ProxyMgr.MapProxy.GetTileData(c);
        if (tileData != null)
        {
            if (tileData.cityData != null)
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.MapCityInfoView, c, tileData.cityData });
            }
            else if (tileData.captialData != null)
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.CityWarSpotView, c, tileData.captialData });
            }
            else if (tileData.mapBuffData != null)
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.CityWarBuffPointView, c, tileData.mapBuffData });
            }
            else
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.MapResourceInfoView, c, tileData.resourceData });
            }
        }
        else
        {
            // With no tile data the view is chosen by tile type, and these views get the tile
            // object instead of the coordinate, except the capital view.
            MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(c, null);
            Utils.Assert(tile.type != MapTileType.Attachment, string.Empty);
            if (tile.type == MapTileType.PVE)
            {
                ulong num;
                // A PVE tile still cooling down for its level only shows a toast and opens no
                // view.
                if (App.ProxyMgr.RaidRecordProxy.IsInCoolDown((uint) c.x, (uint) c.y, tile.pveLevel, out num))
                {
                    App.GUIMgr.ShowTextToaster(DI18n.T("popup.pve-is-cooldown"), -1f);
                }
                else
                {
                    App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.MapPVESpaceInfoView, tile, null });
                }
            }
            else if (tile.type == MapTileType.Capital)
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.CityWarSpotView, c, null });
            }
            else if (tile.type == MapTileType.Stronghold)
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.FortressInfoView, tile, null });
            }
            else
            {
                App.GUIMgr.MainChrome.OpenCityInfoView(new object[] { GUIViewId.MapOpenSpaceInfoView, tile, null });
            }
        }
    }

    public void OnMapDataUpdateEvent(object param)
    {
        // The event payload must be a boxed Coord.
        Coord coord = (Coord) param;
        base.View.OnMapDataUpdateEvent(coord);
    }

    private void OnPlayerUpdate(object param)
    {
        base.View.RefreshSelfCity();
    }

    private void OnRaidRecordUpdated(object param)
    {
        base.View.RefreshPVECooldown();
    }

    private void OnReloginSuccess(object param)
    {
        base.View.RefreshView();
    }

    private void OnTileMarchesUpdated(object param)
    {
        base.View.RefreshTileMarches();
    }

    public void OpenMarchInfo(MarchLine marchline)
    {
        // Focus is set before the dialog opens; OnDialogClosed clears it when MarchInfo closes.
        base.View.SetFocusMarch(marchline.marchVO.MarchInfo.id, false);
        App.GUIMgr.OpenDialog(GUIDialogId.MarchInfo, marchline.marchVO, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
    }

    public override void OnRegister()
    {
        base.OnRegister();
        // The view's tile click, march click, battle click and camera move are routed to this
        // mediator's handlers.
        base.View.onClickHandler = new Action<Coord>(this.OnMapClickHandler);
        base.View.openMarchInfoHandler = new Action<MarchLine>(this.OpenMarchInfo);
        base.View.onClickBattlingHandler = new Action<Coord>(this.ClickBattlingTile);
        base.View.hdlCameraMoved = new Action<Coord>(this.OnCameraMoved);
        base.AddListener(EventId.MapDataReceived, new EventKit.EventHandler(this.OnMapDataUpdateEvent));
        base.AddListener(EventId.DialogOpened, new EventKit.EventHandler(this.OnDialogOpened));
        base.AddListener(EventId.DialogClosed, new EventKit.EventHandler(this.OnDialogClosed));
        base.AddListener(EventId.TileMarchesUpdated, new EventKit.EventHandler(this.OnTileMarchesUpdated));
        base.AddListener(EventId.RaidRecordUpdated, new EventKit.EventHandler(this.OnRaidRecordUpdated));
        base.AddListener(EventId.ReloginSuccess, new EventKit.EventHandler(this.OnReloginSuccess));
        base.AddListener(EventId.PlayerUpdate, new EventKit.EventHandler(this.OnPlayerUpdate));
        base.AddListener(EventId.AllianceMemberShortCutChanged, new EventKit.EventHandler(this.OnAllianceMemberShortCutChanged));
    }
}
