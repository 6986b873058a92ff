/*
 * Shows a full-screen cloud cover with a spinning icon, driven by a reference count of StartMask
 * and EndMask calls. SyncState steps a small state machine. While the count is above zero it
 * activates the object, blocks GUI mouse input and plays the cover animation. DoUpdate, registered
 * with the update manager, waits for that animation to finish and runs an optional coroutine under
 * cover. Once the count is back to zero it plays the uncover animation and finally deactivates.
 * Each stored callback is cleared after it fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlobalCloudMask : MonoBehaviour
{
	public Animator animator;
	public GameObject icon;

	enum AnimState
	{
		NOT_STARTED,
		PLAYING,
		WAITTING,
		PLAYING_BACK,
	}

	private int c = 0;
	private bool ShowMask
	{
		get
		{
			return c > 0;
		}
	}

	private Action onStartCover;
	private Action onFinishCover;
	private Action onStartUncover;
	private Action onFinishUncover;
	private IEnumerator underCoverCor;
	private bool underCoverRunning;

	private void Start()
	{
		gameObject.SetActive(false);
		icon.SetActive(false);
	}

	private void Update()
	{
		if (icon.activeSelf)
		{
			var f = Time.time;
			// Keeps only the fractional second and scales it to degrees, giving one full turn per
			// second: Time.time 3.25 gives 90, so the z rotation is 90.
			f = (f - (int)f) * 360.0f;
			icon.transform.localRotation = Quaternion.Euler(0, 0, 180.0f - f);
		}
	}

	private void SetActive(bool active)
	{
		if (active != gameObject.activeSelf)
		{
			gameObject.SetActive(active);
			App.GUIMgr.MouseEnabled = !active;
		}
	}

	public void StartMask(CloudMaskArg arg)
	{
		App.SoundMgr.Play("se_other_cloudmask");

		// Only the first request of a cycle stores the callbacks and the coroutine; nested
		// requests just raise the count.
		if (c <= 0)
		{
			onStartCover = arg.onStartCover;
			onFinishCover = arg.onFinishCover;
			onStartUncover = arg.onStartUncover;
			onFinishUncover = arg.onFinishUncover;
			underCoverCor = arg.underCoverCor;
		}

		c++;
		SyncState();
	}

	public void EndMask()
	{
		if (c > 0)
		{
			c--;
		}
		SyncState();
	}

	private void ChangeStateNextFrame(AnimState dstState)
	{
		// The new state takes effect one frame later, so DoUpdate does not act on the animator in
		// the same frame that Play was called.
		StartCoroutine(InvokeNextFrame(() =>
		{
			animState = dstState;
		}));
	}

	private IEnumerator InvokeNextFrame(Action callback)
	{
		yield return null;
		if (callback != null)
			callback();
	}

	private AnimState animState;

	private void ChangeState(AnimState dstState)
	{
		animState = dstState;
	}

	private void SyncState()
	{
		if (ShowMask == false && animState == AnimState.NOT_STARTED)
		{
			SetActive(false);
			App.UpdateMgr.RmvUpdate(DoUpdate);
		}

		if (ShowMask == true && animState == AnimState.NOT_STARTED)
		{
			SetActive(true);

			App.UpdateMgr.AddUpdate(DoUpdate);

			animator.speed = 1.0f;
			animator.Play("ani_loading_yun", 0, 0);

			OnStartPlayAnimation();
			ChangeStateNextFrame(AnimState.PLAYING);
		}

		// Uncover waits while the under-cover coroutine is still running; RunUnderCoverCoroutine
		// calls SyncState again when it ends.
		if (ShowMask == false && animState == AnimState.WAITTING && !underCoverRunning)
		{
			animator.Play("ani_loading_yun_back", 0, 0);
			icon.SetActive(false);

			OnStartPlaybackAnimation();
			ChangeStateNextFrame(AnimState.PLAYING_BACK);
		}
	}

	private IEnumerator RunUnderCoverCoroutine()
	{
		Utils.AssertNotNull(underCoverCor);
		yield return underCoverCor;
		underCoverRunning = false;
		OnPlayAnimFinished();
		SyncState();
	}

	private void DoUpdate()
	{
		if (animState == AnimState.PLAYING)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.999f)
			{
				icon.SetActive(true);

				if (underCoverCor != null)
				{
					ChangeState(AnimState.WAITTING);
					underCoverRunning = true;
					App.TaskMgr.Exec(RunUnderCoverCoroutine());
				}
				else
				{
					ChangeState(AnimState.WAITTING);
					OnPlayAnimFinished();
					SyncState();
				}
			}
		}

		if (animState == AnimState.PLAYING_BACK)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.999f)
			{
				// Calling SyncState after reaching NOT_STARTED either deactivates the mask or, if
				// StartMask was called during play-back, starts a new cover right away.
				ChangeState(AnimState.NOT_STARTED);
				OnPlaybackAnimFinished();
				SyncState();
			}
		}
	}

	private void OnStartPlayAnimation()
	{
		if (onStartCover != null)
		{
			onStartCover();
			onStartCover = null;
		}
	}

	private void OnPlayAnimFinished()
	{
		if (onFinishCover != null)
		{
			onFinishCover();
			onFinishCover = null;
		}
	}

	private void OnStartPlaybackAnimation()
	{
		if (onStartUncover != null)
		{
			onStartUncover();
			onStartUncover = null;
		}
	}

	private void OnPlaybackAnimFinished()
	{
		if (onFinishUncover != null)
		{
			onFinishUncover();
			onFinishUncover = null;
		}
	}
}
