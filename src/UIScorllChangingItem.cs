/*
 * Every frame, measures how far this item sits horizontally from the centre of its scroll view's
 * panel. It finds the scroll view among its parents and takes the midpoint of the panel's corners.
 * It converts that point into the item's parent space and divides the x distance by itemSize. The
 * resulting factor goes to updateHandler, then the object is marked dirty.
 */
using UnityEngine;

public class UIScorllChangingItem : MonoBehaviour
{
	public delegate void UpdateHandler (Transform trans, float factor);

	public UIScrollView							scrollView;
	public float								itemSize = 150;
	private Vector3								centerPos;
	private float								limit;
	public UIScorllChangingItem.UpdateHandler	updateHandler;

	private void Start ()
	{
		scrollView = NGUITools.FindInParents<UIScrollView> (base.transform);
		Vector3[] corners = scrollView.panel.worldCorners;
		// Corners 0 and 2 are opposite, so their midpoint is the panel centre.
		this.centerPos = (corners [2] + corners [0]) * 0.5f;
		this.limit = this.itemSize * 2f;
		// Runs once here so the handler sees a factor before the first frame.
		this.Update ();
	}

	private void Update ()
	{
		this.scrollView = NGUITools.FindInParents<UIScrollView> (base.transform);
		Vector3[] corners = this.scrollView.panel.worldCorners;
		this.centerPos = (corners [2] + corners [0]) * 0.5f;
		this.limit = this.itemSize * 2f;
		Transform transform = base.transform;
		Vector3 localPosition = transform.localPosition;
		// Returns before the parent is used to convert the centre.
		if (transform.parent == null)
		{
			return;
		}
		Vector3 localCenter = transform.parent.InverseTransformPoint (this.centerPos);
		// Only x counts, so vertical distance from the centre is ignored.
		float offset = localPosition.x - localCenter.x;
		// With itemSize 150, an item 225 from the centre gives factor 1.5.
		float factor = Mathf.Abs (offset) / this.itemSize;
		if (this.updateHandler != null)
		{
			this.updateHandler (transform, factor);
			NGUITools.SetDirty (base.gameObject);
		}
	}
}
