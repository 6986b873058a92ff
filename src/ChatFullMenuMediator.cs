/*
 * Drives the full-screen chat panel. It listens for app events and NGUI widget callbacks, checks
 * and sends typed messages through ChatProxy, and feeds messages of the selected channel into the
 * view. mIsUpdate gates live updates: OnThisOpened reloads the channel and sets it, CloseFullChat
 * clears it, and OnChatMsgReceived ignores messages while it is false. A lock flag decides whether
 * new messages scroll the list to the newest entry or pile up behind a counter tip. The lock
 * button, the tip and drags reported by the view all change that flag.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

using S = proto_structs;


public class ChatFullMenuMediator : Mediator<ChatFullMenu> {

    /// <summary>
    /// Compared with chatInput.curLength. Submit is refused once the count passes this, and the
    /// counter label takes the FULL_WORDS color at or above it.
    /// </summary>
    private const int WORD_LIMIT = 300;

    /// <summary>
    /// Shared NGUI toggle group, so only one channel toggle is active at a time. OnChannelChange
    /// looks the active one up by this number.
    /// </summary>
    private const int CHANNEL_TOGGLE_GROUP = 98;

    private const int MSG_COOLDOWN = 5;

    /// <summary>
    /// True while the list is held in place; new messages then raise mNewMsgCount instead of
    /// scrolling.
    /// </summary>
    private bool mIsLockScreen;

    private bool mIsUpdate;

    private int mCurWordsNumber;

	private S.ChatChannelType mCurChannel = S.ChatChannelType.CH_REALM;

	/// <summary>
	/// Server time of the last sent message, taken from the reply's sendAt and compared against
	/// MSG_COOLDOWN on submit.
	/// </summary>
	private ulong mLastMsgTimestamp;

    /// <summary>
    /// Unread messages received while locked, shown on the tip and reset whenever the lock is
    /// released.
    /// </summary>
    private int mNewMsgCount;



    public ChatFullMenuMediator() {}


    public override void OnRegister() {
        base.OnRegister();
        AddListeners();
    }


	public override void OnOpen(object param) {
		View.Init();
	}


    private void AddListeners() {
        AddListener(EventId.ChatMsgReceived, OnChatMsgReceived);

		AddListener(EventId.ChatFullMenuOpened, OnThisOpened);
		AddListener(EventId.ChatFullMenuClose, OnThisClose);
		AddListener(EventId.ReloginSuccess, _ => { ReloadChannel(); });

		UIEventListener.Get(View.btnMore.gameObject).onClick += OpenMore;
		UIEventListener.Get(View.btnReturn.gameObject).onClick += CloseFullChat;
        UIEventListener.Get(View.btnLockScreen).onClick += LockScreen;

        UIEventListener.Get(View.newMsgTip).onClick += LockScreen;

        EventDelegate.Add(View.chatInput.onSubmit, OnChatInputSubmit);
        EventDelegate.Add(View.chatInput.onChange, OnChatInputChange);

        // OnChannelChange reads the group's active toggle rather than the sender, so any toggle in
        // the group can trigger it.
        foreach (UIToggle toggle in View.channels) {
            toggle.group = CHANNEL_TOGGLE_GROUP;
            EventDelegate.Add(toggle.onChange, OnChannelChange);
        }

        // The view reports drags away from and back to the list start, and these lock and unlock
        // automatically.
        View.dragAwayFromStartHandler = AutoLockScreen;
        View.dragToStartHandler = AutoCancelLockScreen;
        View.playerClickedHandler = PlayerClicked;

        View.resendHandler = Resend;
    }

    private void OnChannelChange () {
        UIToggle toggle = UIToggle.GetActiveToggle(CHANNEL_TOGGLE_GROUP);
        if (toggle == null) {
            return;
        }
        
        // Toggle GameObject names must match ChatChannelType member names exactly, or Enum.Parse
        // throws.
        S.ChatChannelType channel = (S.ChatChannelType)Enum.Parse(typeof(S.ChatChannelType), toggle.gameObject.name);
        // Notifications for the already selected channel stop here, including the one raised by
        // re-checking the old toggle below.
        if (channel == mCurChannel) {
            return;
        }

        // Without an allianceId the alliance channel cannot be chosen. The current channel's
        // toggle is checked again, which reverts the selection, and the player is guided to join
        // an alliance.
        if (channel == S.ChatChannelType.CH_ALLIANCE && string.IsNullOrEmpty(App.ProxyMgr.PlayerProxy.player.allianceId)) {
			foreach (UIToggle t in View.channels) {
				S.ChatChannelType c = (S.ChatChannelType)Enum.Parse(typeof(S.ChatChannelType), t.gameObject.name);
				if (c == mCurChannel) {
					t.value = true;
					break;
				}
			}
			App.ProxyMgr.PlayerProxy.GuideToJoinAlliance();
			return;
		}

        mCurChannel = channel;
        ReloadChannel();
    }

    /// <summary>
    /// Refreshes the counter. For example, 120 characters shows "120 / 300"; at 300 the same text
    /// gets a FULL_WORDS color prefix.
    /// </summary>
    private void OnChatInputChange () {
        mCurWordsNumber = View.chatInput.curLength;
        View.wordsLimit.text = mCurWordsNumber + " / " + WORD_LIMIT;
        if (mCurWordsNumber >= WORD_LIMIT) {
            View.wordsLimit.text = ChatUtil.GetColor("FULL_WORDS") + mCurWordsNumber + " / " + WORD_LIMIT;
        }
    }

    private char OnChatInputValidate (string text, int charIndex, char addedChar) {
        int addedNumber = mCurWordsNumber;
        if (addedChar >= 0x3000) {
            addedNumber += 2;
        } else {
            addedNumber += 1;
        }
        if (addedNumber > WORD_LIMIT) {
            return '\0';
        }
        return addedChar;
    }

    /// <summary>
    /// Checks run in order: length, blank after trimming, color markup, then cooldown. The
    /// untrimmed text is what gets sent.
    /// </summary>
    private void OnChatInputSubmit () {
        if (mCurWordsNumber > WORD_LIMIT) {
            return;
        }
        string oVal = View.chatInput.value;
        string val = oVal.Trim();
        if (string.IsNullOrEmpty(val)) {
            return;
        }
        // Rejects text containing NGUI color markup such as [ff0000], matched case-insensitively.
        Regex regex = new System.Text.RegularExpressions.Regex("\\[[a-f0-9]{6}\\]", RegexOptions.IgnoreCase);
        Match match = regex.Match(oVal);
        if (match.Success) {
            return;
        }
        // Example: a last sendAt of 1000 and a server time of 1003 gives 3, which is below
        // MSG_COOLDOWN, so a toaster is shown and nothing is sent.
        if (App.ProxyMgr.ApplicationProxy.CurrentServerTime - mLastMsgTimestamp < MSG_COOLDOWN) {
            App.GUIMgr.ShowTextToaster(DI18n.T("chat.cooldown.tip"));
            return;
        }
        SendMsg(oVal);
    }

    private void SendMsg (string msg) {
		S.RpChatMessage rp = null;
        // The first callback receives the reply and records its sendAt for the cooldown. The
        // second clears the input. The third adds the stored reply as unsuccessful, which shows
        // the resend button on its ChatItem, and also clears the input.
        App.ProxyMgr.ChatProxy.SendMessage(mCurChannel, msg, m => { rp = m; mLastMsgTimestamp = rp.sendAt; }, () => {
            View.chatInput.value = string.Empty;
            View.chatInput.isSelected = false;
        }, () => {
            AddNewMsg(rp, false);
            View.chatInput.value = string.Empty;
            View.chatInput.isSelected = false;
        });
    }

    private void ReloadChannel () {
        List<S.RpChatMessage> msgs = App.ProxyMgr.ChatProxy.GetMsgByChannel(mCurChannel);
        View.InitChatMsg(msgs);
        // The system channel gets no input area.
        View.ShowInputArea(mCurChannel != S.ChatChannelType.CH_SYSTEM);
    }

    private void OpenMore (GameObject go) {
    }

    private void CloseFullChat (GameObject go) {
		App.TaskMgr.Exec(App.GUIMgr.MainChrome.chatFullMenu.Close());
		// Clearing mIsUpdate stops OnChatMsgReceived from touching the view and lets the next
		// OnThisOpened reload.
		mIsUpdate = false;
    }

    private void LockScreen (GameObject go) {
        // Unlocking scrolls back to the newest entry, reverses the lock tweens and clears the
        // unread count and tip. The two labels show the opposite of the current state.
        mIsLockScreen = !mIsLockScreen;
        if (!mIsLockScreen) {
            View.chatList.ResetPosition();
            foreach (UIPlayTween tween in View.lockTween) {
                tween.Play(false);
            }
            mNewMsgCount = 0;
            View.HideNewMsgTip();
        }
        if (mIsLockScreen) {
            View.lblUnlockScreen.gameObject.SetActive(true);
            View.lblLockScreen.gameObject.SetActive(false);
        } else {
            View.lblUnlockScreen.gameObject.SetActive(false);
            View.lblLockScreen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Acts only when unlocked, so repeated drag notifications do not replay the forward tweens.
    /// </summary>
    private void AutoLockScreen () {
        if (!mIsLockScreen) {
            mIsLockScreen = true;
            foreach (UIPlayTween tween in View.lockTween) {
                tween.playDirection = AnimationOrTween.Direction.Forward;
                tween.Play(true);
            }
            View.lblUnlockScreen.gameObject.SetActive(true);
            View.lblLockScreen.gameObject.SetActive(false);
        }
    }

    private void AutoCancelLockScreen () {
        if (mIsLockScreen) {
            mIsLockScreen = false;
            foreach (UIPlayTween tween in View.lockTween) {
                tween.Play(false);
            }
            mNewMsgCount = 0;
            View.HideNewMsgTip();
            View.lblUnlockScreen.gameObject.SetActive(false);
            View.lblLockScreen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The local player's own id opens the self-info dialog instead of the other-player dialog.
    /// </summary>
    private void PlayerClicked (string playerId) {
        App.GUIMgr.OpenDialog(
            (playerId == App.ProxyMgr.PlayerProxy.player.id ? GUIDialogId.OtherPlayerSelfInfo : GUIDialogId.OtherPlayerInfo), 
            playerId
        );
    }

    private void AddNewMsg (S.RpChatMessage m, bool isSuccess = true) {
        View.AddMsg(m, isSuccess);
        // Example: with the list locked and 2 unread, a third message shows 3 on the tip, and
        // KeepCurItemPos holds the visible rows in place.
        if (!mIsLockScreen) {
            View.chatList.ResetPosition();
        } else {
            View.ShowNewMsgTip(++mNewMsgCount);
            View.KeepCurItemPos();
        }
    }

    private void Resend (GameObject go) {
        // On confirmation, the failed row's ChatMsgVO is found through the ChatItem above the
        // clicked button and removed from View.msgs. Its text is then sent again via SendMsg, not
        // through OnChatInputSubmit's checks.
        App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(DI18n.T("popup.send_failure"), () => {
            ChatMsgVO vo = go.GetComponentInParent<ChatItem>().vo;
            View.msgs.Remove(vo);
            SendMsg(vo.vo.chatMessage);
        }));
    }



    // Listeners
    public void OnChatMsgReceived (object param) {
        if (!mIsUpdate) {
            return;
        }
        // param is a Tupple whose Item2 is the message; only messages of the selected channel are
        // added.
        Tupple<int, S.RpChatMessage> t = param as Tupple<int, S.RpChatMessage>;
        S.RpChatMessage m = t.Item2;
        if (m.chatChannelType == mCurChannel) {
			AddNewMsg(t.Item2);
        }
    }

	public void OnThisOpened (object param) {
		// Repeated open events while already live do not reload the list.
		if (mIsUpdate) {
			return;
		}
		ReloadChannel();
		mIsUpdate = true;
	}


	public void OnThisClose (object param) {
		if (!mIsUpdate) {
			return;
		}
		CloseFullChat(null);
	}

}
