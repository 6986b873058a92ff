/*
 * Keeps a static reference to the last instance that ran Awake, calls Reset on its transform in
 * Start, and toggles its GameObject through Show and Hide.
 */
using UnityEngine;

public class PatrolManager : MonoBehaviour {

    private static PatrolManager mInstant;

    public static PatrolManager Instant {
        get {
            return mInstant;
        }
    }

    void Awake() {
        mInstant = this;
    }

	void Start () {
        this.gameObject.transform.Reset();
	}

    public void Show()
    {
        Utils.SetActive(this.gameObject,true);
    }

    public void Hide()
    {
        Utils.SetActive(this.gameObject, false);
    }

	void Update () {
	
	}
}
