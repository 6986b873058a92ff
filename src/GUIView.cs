/*
 * A view component with an id, a list of child views that callers add and remove, and an
 * overridable coroutine meant to run before the view is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIView : MonoBehaviour
{
	public GUIViewId							viewId;

	protected List<GUIView>						_children = new List<GUIView>();
	public void AddSubView(GUIView child)
	{
		// Duplicates are not checked, so adding the same child twice leaves two entries.
		_children.Add(child);
	}

	public void RmSubView(GUIView child)
	{
		if (_children.Contains(child))
		{
			_children.Remove(child);
		}
	}

	public List<GUIView> ChildrenViews
	{
		get
		{
			// Returns the live list itself, so changes made through it alter this view's children.
			return _children;
		}
	}

	public virtual IEnumerator BeforeRemove()
	{
		yield break;
	}
}
