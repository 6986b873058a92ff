// Stand-in for NGUI's NGUITools: the helpers the game calls (AddChild, Destroy, FindInParents, screenSize...); nothing is drawn.
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	// A new empty child, reset under the parent.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	// A copy of the prefab, named like it, reset under the parent.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		foreach (UIRect r in go.GetComponentsInChildren<UIRect>(true)) r.ParentHasChanged();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		// Walks up whether the objects are active or not; looks only, so a placeholder on the way makes up
		// nothing that would hide a real one above it (a placeholder start still makes one up if none is found).
		for (Transform t = trans; t != null; t = t.parent)
		{
			T[] comps = t.GetComponents<T>();
			if (comps.Length > 0) return comps[0];
		}
		return trans != null ? trans.GetComponent<T>() : null;
	}

	// Destroys at the end of the frame, but takes a game object out of its parent at once so that
	// layouts run this frame no longer see it.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	// Marks an object as modified for the editor; nothing to do in a player.
	public static void SetDirty(Object obj) { }
}
