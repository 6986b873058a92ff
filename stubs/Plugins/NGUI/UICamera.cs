// Stand-in for NGUI's UICamera: the input hub. No raycasts: Click(go) plays a tap on an object (OnPress, OnClick messages), Drag(from, to) a drag and drop,
// filtered by the game's response checker and click interval, and every message is shown to hdlNGUIInput first.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		// The object the touch went down on; released on it, it is a click.
		public GameObject pressed;
	}

	// Sees every message sent to an object (object, message name, argument).
	public delegate void NGUIInputHandler(GameObject go, string funcName, object obj);
	// Decides which objects may take input; null lets all through.
	public delegate bool GenericResponseChecker(GameObject go);

	public static NGUIInputHandler hdlNGUIInput;
	public static GenericResponseChecker hdlGenericResponseChecker;
	// Taps closer together than this (seconds, real time) are dropped.
	public static float clickIntervalTime = 0f;

	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;

	static MouseOrTouch mMouse = new MouseOrTouch();
	static float mLastClickTime = -1000f;

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	protected virtual void Awake() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }

	public static bool IsResponsive(GameObject go)
	{
		if (go == null) return false;
		return hdlGenericResponseChecker == null || hdlGenericResponseChecker(go);
	}

	// Sends a message to the object the way NGUI does, after showing it to hdlNGUIInput.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (hdlNGUIInput != null) hdlNGUIInput(go, funcName, obj);
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on the object: press, release and click. Returns false when the tap was refused
	// (inactive object, collider off, response checker, or click interval).
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		// A switched-off collider takes no touch.
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		if (!IsResponsive(go)) return false;
		float now = RealTime.time;
		if (clickIntervalTime > 0f && now - mLastClickTime < clickIntervalTime) return false;
		mLastClickTime = now;

		MouseOrTouch touch = Touch(go);
		lastTouchPosition = touch.pos;

		Notify(go, "OnPress", true);
		if (selectedObject != go)
		{
			GameObject old = selectedObject;
			selectedObject = go;
			if (old != null) Notify(old, "OnSelect", false);
			Notify(go, "OnSelect", true);
		}
		Notify(touch.pressed, "OnPress", false);
		if (touch.pressed == go) Notify(go, "OnClick", null);
		touch.pressed = null;
		currentTouch = null;
		return true;
	}

	// The finger (the mouse's touch) put down on the object: it lands on the object's position on screen.
	static MouseOrTouch Touch(GameObject go)
	{
		current = list.Count > 0 ? list[0] : null;
		currentCamera = current != null ? current.cachedCamera : null;
		MouseOrTouch touch = mMouse;
		touch.current = go;
		touch.pressed = go;
		touch.pos = ScreenPoint(go);
		currentTouch = touch;
		hoveredObject = go;
		return touch;
	}

	// A finger pressed on one object, moved onto another and lifted there, as NGUI plays it: OnPress, OnDragStart
	// and OnDrag (the move) to the pressed object, lastHit the collider under the finger, then OnDragEnd and
	// OnPress(false) to the pressed object and OnDrop (the dragged object) to the one under the finger.
	public static bool Drag(GameObject from, GameObject to)
	{
		if (from == null || to == null || !from.activeInHierarchy || !IsResponsive(from)) return false;
		MouseOrTouch touch = Touch(from);
		Notify(from, "OnPress", true);
		Notify(from, "OnDragStart", null);
		Vector2 end = ScreenPoint(to);
		Notify(from, "OnDrag", end - touch.pos);
		touch.pos = lastTouchPosition = end;
		touch.current = hoveredObject = to;
		lastHit = new RaycastHit { collider = to.GetComponentInChildren<Collider>() };
		Notify(from, "OnDragEnd", null);
		Notify(from, "OnPress", false);
		Notify(to, "OnDrop", from);
		touch.pressed = null;
		currentTouch = null;
		return true;
	}

	static Vector2 ScreenPoint(GameObject go)
	{
		return currentCamera != null ? (Vector2)currentCamera.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
	}
}
