/*
 * Shows, hides and animates the battle or parade UI in response to events. A start event replaces
 * the active BattleUIController with a ClashController or a ParadeController. canTrigger is wired
 * to block toggles while a tween runs, and doTrigger to either a fade-and-slide tween or an
 * instant alpha change. The controller flips its IsShow flag and calls doTrigger, and the mediator
 * reads IsShow back to pick a direction. End events destroy the controller and restore the
 * parent's alpha and saved position.
 */
using System.Collections;
using UnityEngine;

public class BattleUIMediator : Mediator<BattleUIView>
{
    #region private types
	/// <summary>
	/// Toggles by itself once after 5 seconds unless a ClickBattleUI event came first. Every click
	/// toggles.
	/// </summary>
	private class ClashController : BattleUIController, EventKit.IEventListener
	{
		private bool mIsShow = false;
		public override bool IsShow
		{
			get
			{
				return mIsShow;
			}
		}

		public override void Init()
		{
			App.EventMgr.Register(EventId.ClickBattleUI, this);
			App.TaskMgr.Exec(AutoHide());
		}

		public override void Destroy ()
		{
			App.EventMgr.Remove(EventId.ClickBattleUI, this);
		}

		private bool isManipulated;
		public IEnumerator  AutoHide()
		{
			// Destroy does not stop this wait. Only isManipulated keeps the automatic toggle from
			// firing after a click.
			yield return new WaitForSeconds(5f);
			if (!isManipulated)
			{
				Trigger();
			}
		}
		
		public void OnEvent (EventId eventId, object param)
		{
			Trigger();
			isManipulated = true;
		}

		/// <summary>
		/// IsShow flips only when canTrigger allows it, so the flag and the doTrigger call always
		/// happen together.
		/// </summary>
		private void Trigger()
		{
			if (canTrigger())
			{
				mIsShow = ! mIsShow;
				doTrigger();
			}
		}
	}

	/// <summary>
	/// Stores the parade UI's visibility in PlayerPrefs under "show_parade_ui", so the choice lasts
	/// across sessions.
	/// </summary>
	private class ParadeController : BattleUIController, EventKit.IEventListener
	{
		private bool mIsShow = false;
		public override bool IsShow
		{
			get
			{
				return mIsShow;
			}
		}

		public override void Init()
		{
			// On the first run the default of false is saved as -1. Later runs read it back, and
			// any positive value means shown.
			if (! PlayerPrefs.HasKey("show_parade_ui"))
			{
				SaveToPref();
			}
			else
			{
				mIsShow = PlayerPrefs.GetInt("show_parade_ui") > 0;
			}

			App.EventMgr.Register(EventId.TriggerParadeUI, this);
			// Applies the loaded state right away without flipping it.
			if (canTrigger())
			{
				doTrigger();
			}
		}
		
		public override void Destroy ()
		{
			App.EventMgr.Remove(EventId.TriggerParadeUI, this);
		}
		
		public void OnEvent (EventId eventId, object param)
		{
			if (canTrigger())
			{
				mIsShow = ! mIsShow;
				SaveToPref();
				doTrigger();
			}
			
		}

		private void SaveToPref()
		{
			PlayerPrefs.SetInt("show_parade_ui", mIsShow ? 1 : -1);
		}
	}
	#endregion

	/// <summary>
	/// True while Tween runs. Both controllers' canTrigger read it to reject toggles during an
	/// animation.
	/// </summary>
	private bool mIsShowing = false;
	
	private BattleUIController controller;
	
	private float tweenTime = 0.4f;
	
	/// <summary>
	/// The parent's resting position. It is captured at registration, used as the slide target, and
	/// restored by the end handlers.
	/// </summary>
	private Vector3 origLocalPos = Vector3.zero;
	
	
	public override void OnRegister()
	{
		base.OnRegister();
		AddListener(EventId.ShowBattleUI, OnBattleStart);
		AddListener(EventId.CloseBattleUI, OnBattleEnd);
		AddListener(EventId.ShowParadeUI, OnParadeStart);
		AddListener(EventId.CloseParadeUI, OnParadeEnd);

		origLocalPos = View.parent.gameObject.transform.localPosition;
	}

	public override void OnRemove()
	{
		if (controller != null)
		{
			controller.Destroy();
			controller = null;
		}
		base.OnRemove ();
	}

	private void OnBattleStart(object param)
	{
		// Only one controller exists at a time. The old one is destroyed first so it removes its
		// event listener.
		if (controller != null)
		{
			controller.Destroy();
			controller = null;
		}
		controller = new ClashController();
		controller.canTrigger = () => !mIsShowing;
		controller.doTrigger = ShowAndHideUI;
		controller.Init();

		View.Init(App.ProxyMgr.BattleUIProxy);
		// The main chrome's top-left menu is hidden during battle and shown again in OnBattleEnd.
		if (App.GUIMgr.MainChrome != null)
		{
			App.GUIMgr.MainChrome.SetTopLeftIconMenuVisible(false);
		}
	}

	private void OnBattleEnd(object param)
	{
		if (controller != null)
		{
			controller.Destroy();
			controller = null;
		}
		View.CloseView();
		// Resets alpha and position in case a tween left the parent faded or moved.
		View.parent.GetComponent<UIWidget>().alpha = 1;
        View.parent.gameObject.transform.localPosition = origLocalPos;
		if (App.GUIMgr.MainChrome != null)
		{
			App.GUIMgr.MainChrome.SetTopLeftIconMenuVisible(true);
		}
	}


	private void OnParadeStart(object param)
	{
		if (controller != null)
		{
			controller.Destroy();
			controller = null;
		}
		controller = new ParadeController();
		controller.canTrigger = () => !mIsShowing;
		controller.doTrigger = ShowAndHideAtOnce;
		controller.Init();

		View.Init(App.ProxyMgr.BattleUIProxy);
	}
	
	private void OnParadeEnd(object param)
	{
		if (controller != null)
		{
			controller.Destroy();
			controller = null;
		}
		View.CloseView();
		View.parent.GetComponent<UIWidget>().alpha = 1;
		View.parent.gameObject.transform.localPosition = origLocalPos;
	}
	
	private void ShowAndHideUI()
	{
		App.TaskMgr.Exec(Tween());
	}
	private void ShowAndHideAtOnce()
	{
		// Parade mode skips the tween: IsShow true sets alpha 1, and false sets 0.
		if (controller != null && controller.IsShow)
		{
			View.parent.GetComponent<UIWidget>().alpha = 1;
		}
		else
		{
			View.parent.GetComponent<UIWidget>().alpha = 0;
		}
	}

	private IEnumerator Tween()
	{
		// A second call while one is running returns at once, because mIsShowing is already true.
		if (mIsShowing)
			yield break;
		
		mIsShowing = true;
		
		MultiTask popupTask = new MultiTask();
		
		// When IsShow is true, the parent fades from 1 to 0 and slides 100 units down. Otherwise
		// it fades in while sliding from 100 units above origLocalPos back to it. Both take
		// tweenTime.
		if (controller != null && controller.IsShow)
		{
            popupTask.AddSubTask(new FloatPropertyUpdateAnimation(View.parent.GetComponent<UIWidget>(), /*start*/1, /*target*/0, "alpha", tweenTime).DoAnimation());
            popupTask.AddSubTask(new GoSlideAnimation(View.parent.gameObject, View.parent.localPosition,
                /*target*/
                                 new Vector3(View.parent.localPosition.x, View.parent.localPosition.y - 100f, 0),
                                 tweenTime).DoAnimation());
		}
		else
		{
            popupTask.AddSubTask(new FloatPropertyUpdateAnimation(View.parent.GetComponent<UIWidget>(), /*start*/0, /*target*/1, "alpha", tweenTime).DoAnimation());
            popupTask.AddSubTask(new GoSlideAnimation(View.parent.gameObject,
                /*start*/
                                 new Vector3(origLocalPos.x, origLocalPos.y + 100f, origLocalPos.z),
                                 origLocalPos, 
                                 tweenTime).DoAnimation());
		}
		
		yield return popupTask.Exec();
		
		mIsShowing = false;
	}

	/// <summary>
	/// Refreshes the view from the shared BattleUIProxy whenever a caller asks.
	/// </summary>
	public void UpdateBattleUI()
	{
		View.UpdateView(App.ProxyMgr.BattleUIProxy);
	}
}
