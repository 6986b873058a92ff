// Stand-in for NGUI's UICenterOnChild: on a grid inside a scroll view, springs the scroll view so a chosen child (or
// the one nearest the middle) sits in the centre of the panel, and names it in onCenter at once.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	protected virtual void Start() { Recenter(); }

	// Centres on the active child nearest the middle of the panel.
	public void Recenter()
	{
		UIPanel panel = FindPanel();
		if (panel == null) return;
		Vector3 center = PanelCenter(panel);
		Transform trans = transform;
		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float sqrDist = (t.position - center).sqrMagnitude;
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}
		CenterOn(closest, center, panel);
	}

	public void CenterOn(Transform target)
	{
		UIPanel panel = FindPanel();
		if (panel == null) return;
		CenterOn(target, PanelCenter(panel), panel);
	}

	UIPanel FindPanel()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return mScrollView != null ? mScrollView.panel : NGUITools.FindInParents<UIPanel>(gameObject);
	}

	static Vector3 PanelCenter(UIPanel panel)
	{
		Vector3[] corners = panel.worldCorners;
		return (corners[2] + corners[0]) * 0.5f;
	}

	void CenterOn(Transform target, Vector3 panelCenter, UIPanel panel)
	{
		if (target != null && mScrollView != null)
		{
			Transform panelTrans = panel.cachedTransform;
			// How far the target is from the centre, in the panel's space; only along the axes the view moves on.
			Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
			if (!mScrollView.canMoveHorizontally) offset.x = 0f;
			if (!mScrollView.canMoveVertically) offset.y = 0f;
			offset.z = 0f;
			mScrollView.currentMomentum = Vector3.zero;
			SpringPanel.Begin(panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		}
		mCenteredObject = target != null ? target.gameObject : null;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
