/*
 * Keeps the sanction dialog's remaining time current on each heartbeat and closes the dialog once
 * server time reaches the player's canJoinAllianceAt.
 */
using UnityEngine;

public class AllianceSanctionMediator : Mediator<AllianceSanctionDialog>
{
    private bool isClosing;

    public AllianceSanctionMediator() { }

    public override void OnOpen(object param)
    {
        AddListener(EventId.HeartBeat, UpdateCooldown);
        UpdateCooldown(null);
    }

    private void UpdateCooldown(object param)
    {
        // Updates stop once a close has been requested.
        if (isClosing)
        {
            return;
        }

        var currentTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        var sanctionEndTime = (ulong)App.ProxyMgr.PlayerProxy.player.canJoinAllianceAt;

        if (currentTime >= sanctionEndTime)
        {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
            isClosing = true;
        }

        // Clamped at 0; for example, an end time of 1000 and a current time of 940 show 60
        // seconds. The final update still writes its text before the close takes effect.
        var leftTime = currentTime >= sanctionEndTime ? 0 : (int)(sanctionEndTime - currentTime);
        View.SetData(DI18n.T("popup.alliance.cooldown_tip") + TimeFormatter.FormatH2M2S2Trim(leftTime, -1));
    }
}
