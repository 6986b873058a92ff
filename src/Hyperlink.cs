/*
 * Label that always shows its text underlined and auto-sizes its box collider.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Hyperlink : UILabel {

	public Hyperlink():base()
	{
		this.autoResizeBoxCollider = true;
	}

	protected override void ProcessText(bool legacyMode, bool full)
	{
		// The prefix check stops repeated processing from nesting the tags.
		if(!this.text.StartsWith("[u]")) this.text = "[u]" + this.text + "[/u]";
		base.ProcessText (legacyMode, full);
	}

}
