using System.Collections.Generic;

/// <summary>
/// Lets the player pick a new icon among the default icons and the generals owned; the choice is
/// sent to the server and the dialog closes once it is accepted.
/// </summary>
public class PlayerChangeIconMediator : Mediator<PlayerChangeIconDialog>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        var generalIcons = new List<string>();
        var generalList = App.ProxyMgr.GeneralProxy.GeneralList;
        if (generalList != null)
        {
            foreach (var general in generalList.generalList)
            {
                generalIcons.Add(general.name.ToLower());
            }
        }

        View.SetData(App.ProxyMgr.PlayerProxy.player.icon, generalIcons, App.ProxyMgr.PlayerInfoProxy.DefalutIconList);
        View.hdlBtnChangeIconClicked = OnChangeIcon;
    }

    void OnChangeIcon(string icon)
    {
        if (icon == App.ProxyMgr.PlayerProxy.player.icon)
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
            return;
        }
        App.ProxyMgr.PlayerInfoProxy.ChangeIcon(icon, () =>
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        });
    }
}
