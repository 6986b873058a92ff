/*
 * Builds the settings dialog's data each time it opens and links the dialog to the game-wide
 * settings store, the app locale and the server. OnRegister gives the view its click callbacks and
 * subscribes to the gift-code reply. OnOpen fills settingMap with one list of GameSettingInfo per
 * group; each entry carries lambdas that write straight back into App.GameSettingMgr. It then
 * passes the map, the account rows and the community links to the view. Language entries go
 * through a confirmation dialog that either switches locale and restarts the app or reverts the
 * radio state, and OnRemove saves the settings and drops the socket listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using proto_structs;
using common;
using GDSKit;

public class GameSettingMediator : Mediator<GameSettingView>
{
    /// <summary>
    /// Keys of settingMap; the view stores its group widgets under these same strings, so
    /// RefreshSettingData must be called with one of them to find a group.
    /// </summary>
    public const string SOUND_GROUP_NAME = "music";
    public const string BATTLE_GROUP_NAME = "battle_performance";
    public const string SCENE_GROUP_NAME = "scene_performance";

    // use locale list id as gorup setting
    public const string SYSTEM_LANGUAGE_NAME = "changelang.title";

    public GameSettingMediator()
    {

    }

    /// <summary>
    /// The view's callback fields are assigned before View.Init, whose click lambdas call them. The
    /// CDKEY_USE subscription made here is undone by UnRegisterProto in OnRemove.
    /// </summary>
    public override void OnRegister()
    {
        base.OnRegister();
        View.hdlBtnWebsiteClicked = OnBtnWebsiteClicked;
        View.hdlBtnFaceBookClicked = OnBtnFaceBookClicked;
        View.hdlBtnTwitterClicked = OnBtnTwitterClicked;
        View.hdlBtnForumClicked = OnBtnForumClicked;
        View.hldCDKeyClicked = OnSendCDKey;
        View.Init();
        RegisterProto();
    }

    /// <summary>
    /// Maps each group name to its entries and is rebuilt in OnOpen. It is a field because the
    /// cancel action in OnChangeLanguage reads the language list again to reset its checked flags.
    /// </summary>
    private Dictionary<string, List<GameSettingMgr.GameSettingInfo>> settingMap = new Dictionary<string, List<GameSettingMgr.GameSettingInfo>>();
    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // Clearing first matters because Dictionary.Add throws on a duplicate key, so opening a
        // second time would fail on the first Add below without it.
        settingMap.Clear();

        // The four groups are added in this order, and the view creates one widget per key by
        // enumerating this map.
        settingMap.Add(SOUND_GROUP_NAME, new List<GameSettingMgr.GameSettingInfo>());
        settingMap.Add(BATTLE_GROUP_NAME, new List<GameSettingMgr.GameSettingInfo>());
        settingMap.Add(SCENE_GROUP_NAME, new List<GameSettingMgr.GameSettingInfo>());
        settingMap.Add(SYSTEM_LANGUAGE_NAME, new List<GameSettingMgr.GameSettingInfo>());

        // Background music and sound effect share group 0 and are not radio entries: each has an
        // on/off check plus a value handler for its volume.
        GameSettingMgr.GameSettingInfo info = new GameSettingMgr.GameSettingInfo();
        info.name = DI18n.T("dialog.setting.background_music");
        info.group = 0;
        info.isRadio = false;
        info.isChecked = (App.GameSettingMgr.BgmOpened);
        // Volume is stored as an integer percent and shown as a 0 to 1 value. The setter reverses
        // this with truncation, so a value of 0.755 becomes (int)75.5 = 75.
        info.orgPbVal = App.GameSettingMgr.BgmVolume / 100f;
        info.valueSetHandler = (val) => { App.GameSettingMgr.BgmVolume = (int)(val * 100); };
        // The check only switches the sound on or off; the volume level is kept separately through
        // valueSetHandler.
        info.selectHandler = (isChecked) => { App.GameSettingMgr.BgmOpened = isChecked; };
        info.getDescHandler = () => { return App.GameSettingMgr.BgmVolume.ToString(); };
        settingMap[SOUND_GROUP_NAME].Add(info);

        GameSettingMgr.GameSettingInfo info2 = new GameSettingMgr.GameSettingInfo();
        info2.name = DI18n.T("dialog.setting.sound_effect");
        info2.group = 0;
        info2.isRadio = false;
        info2.isChecked = (App.GameSettingMgr.SoundEffectOpened);
        info2.orgPbVal = App.GameSettingMgr.SoundEffectVolume / 100f;
        info2.valueSetHandler = (val) => { App.GameSettingMgr.SoundEffectVolume = (int)(val * 100); };
        info2.selectHandler = (isChecked) => { App.GameSettingMgr.SoundEffectOpened = isChecked; };
        info2.getDescHandler = () => { return App.GameSettingMgr.SoundEffectVolume.ToString(); };
        settingMap[SOUND_GROUP_NAME].Add(info2);

        GameSettingMgr.GameSettingInfo info3 = new GameSettingMgr.GameSettingInfo();
        info3.name = DI18n.T("dialog.setting.low");
        info3.desc = DI18n.T("dialog.setting.battle_performance_low");
        // Battle detail levels 1, 2 and 3 form one radio group. isChecked marks the stored level
        // and isRecommended marks the store's suggested level, so the two flags can sit on
        // different entries.
        info3.group = 2;
        info3.isRadio = true;
        info3.isChecked = 1 == (App.GameSettingMgr.BattleDetailLevel);
        info3.isRecommended = 1 == App.GameSettingMgr.RecommendedBattleDetailLevel;
        // Only the entry being checked writes the level; a call with false is ignored, so the
        // order in which unchecking and checking arrive does not matter.
        info3.selectHandler = (isChecked) => { if (isChecked) { App.GameSettingMgr.BattleDetailLevel = 1; } };
        settingMap[BATTLE_GROUP_NAME].Add(info3);

        GameSettingMgr.GameSettingInfo info4 = new GameSettingMgr.GameSettingInfo();
        info4.name = DI18n.T("dialog.setting.middle");
        info4.desc = DI18n.T("dialog.setting.battle_performance_middle");
        info4.group = 2;
        info4.isRadio = true;
        info4.isChecked = 2 == (App.GameSettingMgr.BattleDetailLevel);
        info4.isRecommended = 2 == App.GameSettingMgr.RecommendedBattleDetailLevel;
        info4.selectHandler = (isChecked) => { if (isChecked) { App.GameSettingMgr.BattleDetailLevel = 2; } };
        settingMap[BATTLE_GROUP_NAME].Add(info4);

        GameSettingMgr.GameSettingInfo info5 = new GameSettingMgr.GameSettingInfo();
        info5.name = DI18n.T("dialog.setting.high");
        info5.desc = DI18n.T("dialog.setting.battle_performance_high");
        info5.group = 2;
        info5.isRadio = true;
        info5.isChecked = 3 == (App.GameSettingMgr.BattleDetailLevel);
        info5.isRecommended = 3 == App.GameSettingMgr.RecommendedBattleDetailLevel;
        info5.selectHandler = (isChecked) => { if (isChecked) { App.GameSettingMgr.BattleDetailLevel = 3; } };
        settingMap[BATTLE_GROUP_NAME].Add(info5);

        GameSettingMgr.GameSettingInfo info6 = new GameSettingMgr.GameSettingInfo();
        info6.name = DI18n.T("dialog.setting.low");
        info6.desc = DI18n.T("dialog.setting.scene_performance_low");
        // The scene detail group mirrors the battle group, with its own group id, levels 1 to 3
        // and its own recommended value.
        info6.group = 3;
        info6.isRadio = true;
        info6.isChecked = 1 == (App.GameSettingMgr.SceneDetailLevel);
        info6.isRecommended = 1 == App.GameSettingMgr.RecommendedSceneDetailLevel;
        info6.selectHandler = (isChecked) => { if (isChecked) { App.GameSettingMgr.SceneDetailLevel = 1; } };
        settingMap[SCENE_GROUP_NAME].Add(info6);


        GameSettingMgr.GameSettingInfo info7 = new GameSettingMgr.GameSettingInfo();
        info7.name = DI18n.T("dialog.setting.middle");
        info7.desc = DI18n.T("dialog.setting.scene_performance_middle");
        info7.group = 3;
        info7.isRadio = true;
        info7.isChecked = 2 == (App.GameSettingMgr.SceneDetailLevel);
        info7.isRecommended = 2 == App.GameSettingMgr.RecommendedSceneDetailLevel;
        info7.selectHandler = (isChecked) => { if (isChecked) { App.GameSettingMgr.SceneDetailLevel = 2; } };
        settingMap[SCENE_GROUP_NAME].Add(info7);

        GameSettingMgr.GameSettingInfo info8 = new GameSettingMgr.GameSettingInfo();
        info8.name = DI18n.T("dialog.setting.high");
        info8.desc = DI18n.T("dialog.setting.scene_performance_high");
        info8.group = 3;
        info8.isRadio = true;
        info8.isChecked = 3 == (App.GameSettingMgr.SceneDetailLevel);
        info8.isRecommended = 3 == App.GameSettingMgr.RecommendedSceneDetailLevel;
        info8.selectHandler = (isChecked) => { if (isChecked) { App.GameSettingMgr.SceneDetailLevel = 3; } };
        settingMap[SCENE_GROUP_NAME].Add(info8);

        // language setting
        List<language_settings> localeList = language_settings.Find(((g) => { return true; }));
        // Every row of language_settings (the predicate accepts all) becomes one radio entry. Its
        // lang_id is cast to Locale and compared with the running locale to decide which entry is
        // checked.
        for (int i = 0; i < localeList.Count; i++)
        {
            GameSettingMgr.GameSettingInfo lanInfo = new GameSettingMgr.GameSettingInfo();
            lanInfo.isRadio = false;
            lanInfo.localeInfo = (Locale)localeList[i].lang_id;
            lanInfo.isChecked = (lanInfo.localeInfo == App.ProxyMgr.ApplicationProxy.ApplicationLocale);
            lanInfo.isRecommended = false;

            lanInfo.group = 4;
            lanInfo.isRadio = true;
            lanInfo.name = localeList[i].lang_content;
            lanInfo.desc = string.Empty;
            // lanInfo is declared inside the loop body, so each closure captures its own entry and
            // passes that entry's locale, not the one from the last iteration.
            lanInfo.selectHandler = (isChecked) =>
            {
                if (isChecked)
                {
                    OnChangeLanguage(lanInfo.localeInfo);
                }
            };

            settingMap[SYSTEM_LANGUAGE_NAME].Add(lanInfo);
        }


        // The view builds one group widget per key here and keeps them by key for later
        // single-group redraws.
        View.RefreshGameSettings(settingMap);

        // Only one account row is produced; its button opens the platform user center with the
        // player id and the realm id as a string.
        List<GameSettingMgr.AccountInfo> accountInfos = new List<GameSettingMgr.AccountInfo>();

        GameSettingMgr.AccountInfo accoutInfo1 = new GameSettingMgr.AccountInfo();
        accoutInfo1.desc = DI18n.T("dialog.setting.user_center");
        accoutInfo1.btnDesc = DI18n.T("button.user_center");
        accoutInfo1.onClickHandler = () =>
        {
            WELTEVELPlatformDelegate.OpenUserCenter(App.ProxyMgr.PlayerProxy.playerId, App.ProxyMgr.PlayerProxy.player.realmId.ToString());
        };
        accountInfos.Add(accoutInfo1);

        View.RefreshAccountInfos(accountInfos);
        View.RefreshOfficalInfo(App.GameSettingMgr.officalInfo);
    }

    /// <summary>
    /// Runs only when a language entry becomes checked. Picking the locale already in use does
    /// nothing; any other choice opens a double-confirm dialog with a confirm action and a cancel
    /// action.
    /// </summary>
    private void OnChangeLanguage(Locale locale)
    {
        Locale currLocale = App.ProxyMgr.ApplicationProxy.ApplicationLocale;
        if (currLocale != locale)
        {
            // open confirmation
            App.GUIMgr.OpenDialog(
                GUIDialogId.DoubleConfirm,
                new Tupple<string, Action, Action>(DI18n.T("dialog.setting.changelang.confirm"), () =>
                {
                    // The locale is changed before the dialog is asked to close, and App.Restart
                    // is deferred to the close request's afterClosed callback instead of being
                    // called directly.
                    App.ProxyMgr.ApplicationProxy.ChangeLocale(locale);
                    GUIMgr.GUIDialogCloseRequest closeRequest = new GUIMgr.GUIDialogCloseRequest();
                    closeRequest.dialogId = GUIDialogId.DoubleConfirm;
                    closeRequest.waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly;
                    closeRequest.afterClosed = () =>
                    {
                        App.Restart();
                    };
                    App.GUIMgr.CloseDialog(closeRequest);
                }, () =>
                {
                    // reset changlang setting
                    if (null != settingMap && settingMap.ContainsKey(SYSTEM_LANGUAGE_NAME))
                    {
                        // On cancel, the entry the user chose had already been checked in the UI.
                        // Recomputing isChecked from the unchanged application locale and
                        // redrawing the group through RefreshSettingData moves the mark back to
                        // the current language.
                        List<GameSettingMgr.GameSettingInfo> changelangSetting = settingMap[SYSTEM_LANGUAGE_NAME];
                        for (int i = 0; i < changelangSetting.Count; i++)
                        {
                            GameSettingMgr.GameSettingInfo gameSettingInfo = changelangSetting[i];
                            gameSettingInfo.isChecked = (gameSettingInfo.localeInfo == App.ProxyMgr.ApplicationProxy.ApplicationLocale);
                        }

                        View.RefreshSettingData(SYSTEM_LANGUAGE_NAME, changelangSetting);
                    }
                }), null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        }
    }

    /// <summary>
    /// Settings changed through the entries' handlers are written with SaveToPref when the mediator
    /// is removed. The socket listener is dropped before the base teardown runs.
    /// </summary>
    public override void OnRemove()
    {
        App.GameSettingMgr.SaveToPref();
        UnRegisterProto();
        base.OnRemove();
    }

    private void RegisterProto()
    {
        App.SocketMgr.AddListener(ResponseId.CDKEY_USE, OnRecvCDKeyUseRlst);
    }

    private void UnRegisterProto()
    {
        App.SocketMgr.RmListener(ResponseId.CDKEY_USE, OnRecvCDKeyUseRlst);
    }

    /// <summary>
    /// Handles the reply to a gift-code use. Status 0 shows a success toaster, statuses 1 and 2
    /// open an error confirmation, and any other status, 3 included, shows nothing.
    /// </summary>
    private void OnRecvCDKeyUseRlst(object param)
    {
        RpUseCDKey rp = param as RpUseCDKey;
        switch (rp.status)
        {
            case 0: //兑换成功
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.giftcode"));
                break;

            case 1: //CDKEY错误
                App.GUIMgr.OpenConfirmation(DI18n.T("errors.giftcode.wrong"));
                break;

            case 2: //已被使用
                App.GUIMgr.OpenConfirmation(DI18n.T("errors.giftcode.used"));
                break;

            case 3: //未知错误
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Each of the four link buttons passes the matching field of App.GameSettingMgr.officalInfo to
    /// Application.OpenURL; RefreshOfficalInfo shows the same fields as label text.
    /// </summary>
    private void OnBtnWebsiteClicked()
    {
        Application.OpenURL(App.GameSettingMgr.officalInfo.website);
    }

    private void OnBtnFaceBookClicked()
    {
        Application.OpenURL(App.GameSettingMgr.officalInfo.facebook);
    }

    private void OnBtnTwitterClicked()
    {
        Application.OpenURL(App.GameSettingMgr.officalInfo.twitter);
    }

    private void OnBtnForumClicked()
    {
        Application.OpenURL(App.GameSettingMgr.officalInfo.forum);
    }


    /// <summary>
    /// A null or empty code sends nothing. Otherwise an RqUseCDKey is built with its own sequence
    /// number and sent, and the result is handled by OnRecvCDKeyUseRlst, which is registered for
    /// CDKEY_USE.
    /// </summary>
    private void OnSendCDKey(string cdkey)
    {
        if (string.IsNullOrEmpty(cdkey))
        {
            return;
        }

        RqUseCDKey rq = RequestVO.Create<RqUseCDKey>();
        rq.cdkey = cdkey;
        App.SocketMgr.SendProto(RequestId.H_GET_USE_CDKEY, rq.rqData.seqNum, rq, true, null);
    }


}
