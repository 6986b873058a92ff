// Stand-in for NGUI's UIInput: a text field with no keyboard. Its value (cut to characterLimit) shows on its label, or
// the default text when empty and not selected; changes run onChange, Submit runs onSubmit, losing selection runs onDeSelected.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The input whose event lists are running.
	public static UIInput current;
	// The input that has the (imaginary) keyboard.
	public static UIInput selection;

	public UILabel label;
	// 0 means no limit.
	public int characterLimit = 0;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onDeSelected = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	[SerializeField] protected string mDefaultText = "";
	[SerializeField] protected Color mDefaultColor = Color.white;
	[System.NonSerialized] bool mDoInit = true;

	public string value
	{
		get
		{
			if (mDoInit) Init();
			return mValue;
		}
		set { Set(value, true); }
	}

	// Shown while the value is empty and the input not selected.
	public string defaultText
	{
		get
		{
			if (mDoInit) Init();
			return mDefaultText;
		}
		set
		{
			if (mDoInit) Init();
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value == isSelected) return;
			if (value)
			{
				GameObject old = UICamera.selectedObject;
				UICamera.selectedObject = gameObject;
				if (old != null && old != gameObject) UICamera.Notify(old, "OnSelect", false);
				OnSelect(true);
			}
			else
			{
				if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
				OnSelect(false);
			}
		}
	}

	protected void Init()
	{
		mDoInit = false;
		if (mValue == null) mValue = "";
		if (label != null)
		{
			if (string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
			mDefaultColor = label.color;
		}
		UpdateLabel();
	}

	protected virtual void Start()
	{
		if (mDoInit) Init();
	}

	protected virtual void OnDisable()
	{
		if (isSelected) isSelected = false;
	}

	// Selection comes with the OnSelect message (a tap on the input, or a tap elsewhere).
	protected virtual void OnSelect(bool isSelected)
	{
		if (mDoInit) Init();
		if (isSelected)
		{
			if (selection == this) return;
			if (selection != null) selection.isSelected = false;
			selection = this;
			UpdateLabel();
		}
		else
		{
			if (selection != this) return;
			selection = null;
			UpdateLabel();
			Run(onDeSelected);
		}
	}

	public void Set(string text, bool notify)
	{
		if (mDoInit) Init();
		text = Validate(text ?? "");
		if (mValue == text) return;
		mValue = text;
		UpdateLabel();
		if (notify) Run(onChange);
	}

	// Runs onSubmit, as the return key does.
	public void Submit()
	{
		if (mDoInit) Init();
		Run(onSubmit);
	}

	protected string Validate(string text)
	{
		if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
		return text;
	}

	public void UpdateLabel()
	{
		if (label == null) return;
		if (string.IsNullOrEmpty(mValue) && !isSelected)
		{
			label.text = mDefaultText;
			label.color = mDefaultColor;
		}
		else
		{
			label.text = mValue;
			label.color = isSelected ? activeTextColor : mDefaultColor;
		}
	}

	void Run(List<EventDelegate> list)
	{
		UIInput old = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = old; }
	}

	// Length of the value where a character from U+3000 up (CJK) counts two.
	public int curLength { get { return LengthOf(value); } }

	static int LengthOf(string text)
	{
		int count = 0;
		if (text != null) foreach (char ch in text) count += ch >= 0x3000 ? 2 : 1;
		return count;
	}

	// Cuts text to that length, counted as curLength counts; 0 or less: no cut.
	public static string InterceptionByLength(string text, int length)
	{
		if (string.IsNullOrEmpty(text) || length <= 0) return text;
		int count = 0;
		for (int i = 0; i < text.Length; ++i)
		{
			count += text[i] >= 0x3000 ? 2 : 1;
			if (count > length) return text.Substring(0, i);
		}
		return text;
	}
}
