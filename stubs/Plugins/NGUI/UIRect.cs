// Stand-in for NGUI's UIRect: the base of widgets and panels (alpha, cached transform, the update hook); no anchoring.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	protected Transform mTrans;
	protected bool mStarted = false;

	public GameObject cachedGameObject { get { return gameObject; } }

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	public abstract float alpha { get; set; }

	// Alpha times the alpha of the rects above it.
	public virtual float finalAlpha
	{
		get
		{
			UIRect parent = parentRect;
			return parent != null ? alpha * parent.finalAlpha : alpha;
		}
	}

	[System.NonSerialized] UIRect mParent;
	[System.NonSerialized] bool mParentFound = false;

	// The nearest rect above this one (found once, until ParentHasChanged).
	public UIRect parentRect
	{
		get
		{
			if (!mParentFound)
			{
				mParentFound = true;
				Transform t = cachedTransform.parent;
				mParent = t != null ? NGUITools.FindInParents<UIRect>(t) : null;
			}
			return mParent;
		}
	}

	// Call after moving the object under another parent.
	public virtual void ParentHasChanged()
	{
		mParentFound = false;
		mParent = null;
	}

	public abstract Vector3[] localCorners { get; }
	public abstract Vector3[] worldCorners { get; }

	protected virtual void Awake() { }
	protected virtual void OnEnable() { mParentFound = false; }
	protected virtual void OnDisable() { }

	protected virtual void Start()
	{
		mStarted = true;
		OnStart();
	}

	protected virtual void Update()
	{
		if (!mStarted) return;
		OnUpdate();
	}

	protected virtual void OnStart() { }
	protected virtual void OnUpdate() { }
}
