// Stand-in for NGUI's TypewriterEffect: shows its label's text a few characters a second (markup at once), then runs
// onFinished; Finish shows it all at once.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
	// The effect whose onFinished is running.
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] UILabel mLabel;
	[System.NonSerialized] string mFullText = "";
	[System.NonSerialized] int mCurrentOffset = 0;
	[System.NonSerialized] float mNextChar = 0f;
	[System.NonSerialized] bool mReset = true;
	[System.NonSerialized] bool mActive = false;

	// Typing, or about to start.
	public bool isActive { get { return mActive; } }

	// Starts typing the label's current text again.
	public void ResetToBeginning()
	{
		mReset = true;
		mActive = true;
		mNextChar = 0f;
	}

	// Shows the whole text now.
	public void Finish()
	{
		if (!mActive) return;
		mActive = false;
		if (!mReset)
		{
			mCurrentOffset = mFullText.Length;
			mLabel.text = mFullText;
		}
		RunFinished();
	}

	protected virtual void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	protected virtual void OnDisable() { Finish(); }

	protected virtual void Update()
	{
		if (!mActive) return;
		if (mReset)
		{
			mCurrentOffset = 0;
			mReset = false;
			mLabel = GetComponent<UILabel>();
			mFullText = mLabel.text ?? "";
			mNextChar = 0f;
		}

		mNextChar -= Time.deltaTime;
		while (mCurrentOffset < mFullText.Length && mNextChar <= 0f)
		{
			// Markup goes in whole, taking no time.
			if (mFullText[mCurrentOffset] == '[')
			{
				int end = mFullText.IndexOf(']', mCurrentOffset);
				if (end > mCurrentOffset && NGUIText.StripSymbols(mFullText.Substring(mCurrentOffset, end - mCurrentOffset + 1)).Length == 0)
				{
					mCurrentOffset = end + 1;
					continue;
				}
			}
			++mCurrentOffset;
			mNextChar += 1f / Mathf.Max(1, charsPerSecond);
		}
		mLabel.text = mFullText.Substring(0, mCurrentOffset);

		if (mCurrentOffset >= mFullText.Length)
		{
			mActive = false;
			RunFinished();
		}
	}

	void RunFinished()
	{
		TypewriterEffect before = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = before; }
	}
}
