/*
 * Base for one-shot tween animations. A subclass's DoAnimationImp starts a Go tween and stores it
 * in tween, and the DoAnimation coroutine waits for it before firing completeHandler. Interrupt
 * forces the tween to finish, and Reset makes the instance reusable.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class BaseAnimation
{

    public float animDuration = 0.3f;
    public GoEaseType easeType = GoEaseType.BackInOut;

	public System.Action completeHandler;
	public GoTween tween;

	private bool _completed = false;
	private bool _interruptted = false;

    public BaseAnimation(float animDuration)
    {
        this.animDuration = animDuration;
    }

	public virtual void DoAnimationImp()
	{

	}

    public virtual IEnumerator DoAnimation()
    {
		if (_interruptted)
		{
			yield break;
		}

		_completed = false;

		//开始动画
		DoAnimationImp();

		if (tween != null)
		{
			//等待动画完成
			yield return tween.waitForCompletion();
		}

		//动画完成
		_completed = true;

		//调用完成回调
		if (!_interruptted && completeHandler != null)
		{
			completeHandler.Invoke();
		}
    }

	public virtual BaseAnimation GetReverseAnimation()
	{
		return null;
	}

	/// <summary>
	/// Interrupt invokes completeHandler itself. The _interruptted flag then stops DoAnimation from
	/// invoking it a second time when the forced tween completion resumes the coroutine.
	/// </summary>
	public void Interrupt()
	{
		_interruptted = true;

		if (!_completed && tween != null)
		{
			tween.complete();
		}
		if (completeHandler != null)
		{
			completeHandler.Invoke();
		}
	}

	public void Reset()
	{
		_interruptted = false;
		_completed = false;
	}

}
