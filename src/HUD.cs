/*
 * Base class for world-anchored HUD elements, where subclasses implement Init, Cleanup, SetData
 * and SyncPosition. At Awake the base caches every child widget, inactive ones included, along
 * with its starting depth, so SetDepth can shift the whole HUD's draw order.
 */
using UnityEngine;

public abstract class HUD : MonoBehaviour {
    public delegate Vector3 PositionProvider(Vector3 worldPos, Vector2 screenPos);
    
    protected UIWidget[] widgets;
    protected int[] origDepths;
    
    public virtual bool Visible {
        get { return gameObject.activeSelf; }
        set {
            if (gameObject.activeSelf != value) {
                gameObject.SetActive(value);
            }
        }
    }
    
    public abstract void Init(object obj);
    public abstract void Cleanup();
    public abstract void SetData(object data);
    public abstract void SyncPosition();
    
    public virtual void UpdateSelf() {}
    public virtual void SetDragging(bool isDragging) {}
	
    void Awake() {
		widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
        origDepths = new int[widgets.Length];
        for (int i = 0; i < widgets.Length; ++i) {
            origDepths[i] = widgets[i].depth;
        }
    }
	
	public void SetDepth(int depth) {
		int count = widgets.Length;
		for (int i = 0; i < count; ++i) {
			// Depth is added to the cached original, so calls do not accumulate: a widget starting
			// at 3 gets 13 after SetDepth(10) and 23 after SetDepth(20).
			widgets[i].depth = origDepths[i] + depth;
			widgets[i].SetDirty();	
		}
	}
}
