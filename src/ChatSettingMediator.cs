/*
 * Binds the channel-settings dialog to ChatProxy. On open, each toggle shows whether its channel
 * bit is set in the filter. On confirm, the checked toggles are summed into a new mask, which is
 * saved before the dialog closes.
 */
using System;
using daldemex = proto_structs;
using UnityEngine;

public class ChatSettingMediator : Mediator<ChatSettingDialog>
{
    public ChatSettingMediator()
    {
    }

    public override void OnRegister()
    {
        base.OnRegister();
        UIEventListener.Get(View.btnOK.gameObject).onClick += ApplyFilterAndClose;
    }

    public override void OnOpen(object param)
    {
        View.Init();
        foreach (UIToggle tog in View.channels)
        {
            // Toggle object names must equal a ChannelSave member name such as CH_REALM, or
            // Enum.Parse throws.
            ChatProxy.ChannelSave cs = (ChatProxy.ChannelSave)
                Enum.Parse(typeof(ChatProxy.ChannelSave), tog.gameObject.name);
            tog.value = App.ProxyMgr.ChatProxy.IsChannelFiltered(cs);
        }
    }

    private void ApplyFilterAndClose(GameObject go)
    {
        int newFilter = 0;
        foreach (UIToggle tog in View.channels)
        {
            if (tog.value)
            {
                ChatProxy.ChannelSave cs = (ChatProxy.ChannelSave)
                    Enum.Parse(typeof(ChatProxy.ChannelSave), tog.gameObject.name);
                // Summing distinct bits builds the mask: checking realm and alliance gives 1 + 4 =
                // 5.
                newFilter += (int)cs;
            }
        }
        App.ProxyMgr.ChatProxy.SetChannelFilter(newFilter);

        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }
}
