// Stand-in for NGUI's UIDragScrollView: ties an object to the scroll view above it; with no touch dragging here it only
// keeps that link.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	protected virtual void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}
}
