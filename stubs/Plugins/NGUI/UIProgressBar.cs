// Stand-in for NGUI's UIProgressBar: a 0..1 value (snapped to numberOfSteps) shown by the foreground widget's fill;
// every change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public delegate void OnDragFinished();

	// The bar whose onChange is running.
	public static UIProgressBar current;

	public OnDragFinished onDragFinished;

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	// 0 or 1: any value; more: that many evenly spaced values.
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; ForceUpdate(); } }

	public FillDirection fillDirection
	{
		get { return mFill; }
		set { if (mFill != value) { mFill = value; ForceUpdate(); } }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			float after = this.value;
			if (before == after) return;
			ForceUpdate();
			UIProgressBar old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}

	protected virtual void Start() { ForceUpdate(); }

	// Shows the value: a filled foreground sprite gets it as fill amount.
	public virtual void ForceUpdate()
	{
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			if (mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft)
				sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
			else
				sprite.fillDirection = UIBasicSprite.FillDirection.Vertical;
			sprite.invert = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
			sprite.fillAmount = value;
		}
	}
}
