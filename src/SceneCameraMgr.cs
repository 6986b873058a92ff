/*
 * Pans and zooms a scene camera from touch gestures and keeps its view inside a rectangle on the
 * ground plane. Awake builds drag and pinch gestures over one input wrapper, and LateUpdate steps
 * them between Begin and End each frame. A drag maps screen points onto the y = 0 plane and shifts
 * the camera by their difference; releasing starts an inertia coroutine that the next touch stops.
 * A pinch also changes height within MinCameraY..MaxCameraY, moving z to match, and both pass
 * through MoveCameraTo, which clamps the view.
 */
using UnityEngine;
using EventKit;

public class SceneCameraMgr : MonoBehaviour {
	public Camera camera;
	
	/// <summary>
	/// Size and center offset of the allowed area; the vector's x maps to world x and its y to
	/// world z.
	/// </summary>
	public Vector2 size;
	public Vector2 offset;
	
	private InputWrapper _input;
	private InputKit.DragGesture _dragGesture;
	private InputKit.PinchGesture _pinchGesture;
	private Coroutine _inertia;
	
	private bool _gestureEnabled = true;
	public float MinCameraY = 10f;
	public float MaxCameraY = 22f;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	private static SceneCameraMgr _current = null;
	public static SceneCameraMgr Current { get { return _current; } }
	
	private void Awake () {
		_current = this;
		if(camera != null) {
			MoveCameraTo(camera.transform.localPosition);
			
			_input = new InputWrapper();
			
			_dragGesture = new InputKit.DragGesture(_input);
			_dragGesture.DragBeginHandler = new InputKit.DragGesture.OnDragBegin(OnDragBegin);
			_dragGesture.DragHandler = new InputKit.DragGesture.OnDrag(OnDrag);
			_dragGesture.DragEndHandler = new InputKit.DragGesture.OnDragEnd(OnDragEnd);
			_dragGesture.TouchDownHandler = () => {
				if(_inertia != null) {
					StopCoroutine(_inertia);
					_inertia = null;
				}
			};
			
			_pinchGesture = new InputKit.PinchGesture(_input);
			_pinchGesture.PinchHandler = new InputKit.PinchGesture.OnPinch(OnPinch);
		}
	}
	
	private void OnDestroy() {
		_current = null;
	}
	
	private void LateUpdate() {
		// Gestures run only when both the global and local flags are set, but the handled event is
		// posted every frame.
		if(AppEnv.SceneGestureEnabled && _gestureEnabled) {
			_input.Begin();
			
			_dragGesture.Update();
			_pinchGesture.Update();
			
			_input.End();
		}
        App.EventMgr.Post(EventId.CameraMgrInteractiveHandled);
	}
	
	public void ResetCamera() {
		if(camera != null) {
			Vector3 vec3mid = camera.transform.localPosition;
			Vector3 vec3 = camera.transform.localPosition;
			float newY = vec3mid.y;
			newY = Mathf.Clamp(newY, MinCameraY, MaxCameraY);
			// z shifts by the height change over tan(pitch): at 45° pitch, y from 25 clamped to 22
			// gives deltaZ = -3, so z grows by 3. The result is not passed through MoveCameraTo.
			float deltaZ = (newY - vec3.y) / Mathf.Tan(Mathf.Abs(camera.transform.eulerAngles.x * Mathf.Deg2Rad));
			vec3.z -= deltaZ;
			vec3.y = newY;
			vec3.x = vec3mid.x;
			vec3mid = vec3;
			camera.transform.localPosition = vec3mid;
		}
	}
	
	private void OnDragBegin(Vector2 orgPos) {
        App.EventMgr.Post(EventId.SceneDragBegin);
	}
	
	private void OnDrag(Vector2 curPos, Vector2 deltaPos) {
		// Moves by the ground distance between the previous and current finger points, so the
		// touched ground point follows the finger.
		Vector3 curPosXZ = ScreenPos2XZPlane(curPos);
		Vector3 lastPosXZ = ScreenPos2XZPlane(curPos - deltaPos);
		
		// While the city info menu is open, a drag closes it instead of panning.
		if(!App.GUIMgr.MainChrome.cityInfoMenu.Opened) {
	        MoveCameraTo(camera.transform.localPosition + (lastPosXZ - curPosXZ));
		}
		else {
			App.GUIMgr.MainChrome.CloseCityInfoView();
		}
	}
	
	private void OnDragEnd(Vector2 curPos, Vector2 deltaPos) {
		App.EventMgr.Post(EventId.SceneDragEnd);
		_inertia = StartCoroutine(Inertia(curPos, deltaPos));
	}
	
	System.Collections.IEnumerator Inertia(Vector2 curPos, Vector2 deltaPos) {
		// Each frame replays the last delta, shrinking it by 1 - 5·dt, about 0.917 at 60 fps,
		// until it falls to 4 pixels or less.
		while(deltaPos.magnitude > 4f) {
			OnDrag(curPos, deltaPos);
			deltaPos *= 1f - Time.deltaTime * 5f;
			yield return null;
		}
	}
	
	private void OnPinch(Vector2 pos0, Vector2 delta0, Vector2 pos1, Vector2 delta1) {
		// Pans by the midpoint's movement before zooming.
		OnDrag((pos0+pos1)/2, (delta0+delta1)/2);
		
		float d1 = (pos0 - pos1).magnitude;
		float d2 = (pos0 - delta0 - (pos1 - delta1)).magnitude;
		Vector3 vec3 = camera.transform.localPosition;
		// Height scales by previous over current finger distance: spreading from 100 to 200 px
		// halves y, e.g. 20 to 10, then clamps to 10..22 by default.
		float newY = vec3.y * (d2/d1);
		
		newY = Mathf.Clamp(newY, MinCameraY, MaxCameraY);
		float deltaZ = (newY - vec3.y) / Mathf.Tan(Mathf.Abs(camera.transform.eulerAngles.x * Mathf.Deg2Rad));
		vec3.z -= deltaZ;
		vec3.y = newY;
		MoveCameraTo(vec3);	
	}
	
	public Vector3 ScreenPos2XZPlane(Vector2 screenPos) {		
		Plane checkPlane = new Plane(Vector3.up, Vector3.zero);		
		float distance = 0.0f;		
		Ray ray = camera.ScreenPointToRay(screenPos); 
		if (checkPlane.Raycast(ray, out distance)) {	
			return ray.GetPoint(distance);
		}
		// A ray that never meets the plane logs an error and returns the origin.
		Debug.LogError("Can't cast ");
		return Vector3.zero;
	}
	
	/// <summary>
	/// Computes, without moving the camera, a position that puts 'position' under screenPos at
	/// cameraHeight by scaling the offset from the target by cameraHeight over the current height.
	/// </summary>
	public Vector3 LookAt(Vector3 position, Vector2 screenPos, float cameraHeight) {
		Vector3 xzPos = ScreenPos2XZPlane(screenPos);
        Vector3 offset = position - xzPos;
        offset.y = 0;
        Vector3 newCameraPos = camera.transform.localPosition + offset;
        Vector3 newCenterPos =  (newCameraPos - position) / camera.transform.localPosition.y * cameraHeight + position;
		return newCenterPos;
	}
	
	/// <summary>
	/// Projects three screen corners onto the ground and pushes x and z back inside the area: a
	/// left edge at x = -60 with minX = -50 moves x by +10.
	/// </summary>
	public Vector3 MoveCameraTo(Vector3 newPos) {
		camera.transform.localPosition = newPos;
		
		float h = camera.pixelHeight,
			  w = h * camera.aspect;
		
		Vector2 lt = new Vector2(0, h),
				lb = new Vector2(0, 0),
				rt = new Vector2(w, h),
				rb = new Vector2(w, 0);
		
		Vector3 ltXZ = ScreenPos2XZPlane(lt),
			    lbXZ = ScreenPos2XZPlane(lb),
				rtXZ = ScreenPos2XZPlane(rt),
				rbXZ = ScreenPos2XZPlane(rb);
		
		float minX = -size.x/2 + offset.x,
			  maxX = size.x/2 + offset.x,
			  minZ = -size.y/2 + offset.y,
			  maxZ = size.y/2 + offset.y;
		
		if(ltXZ.x < minX) newPos.x += minX - ltXZ.x;
		if(rtXZ.x > maxX) newPos.x -= rtXZ.x - maxX;
		if(ltXZ.z > maxZ) newPos.z -= ltXZ.z - maxZ;
		if(lbXZ.z < minZ) newPos.z += minZ - lbXZ.z;
		
		camera.transform.localPosition = newPos;
		return newPos;
	}
}
