using UnityEngine;

/// <summary>
/// Unity has hardware optimization for billboard rendering (such as trees).
/// However, there are cases where it’s simpler to write shaders for progress bars, 
/// or other GUI displayed in the game world, which are still billboarded.
/// This component allows any object to face the camera, which works for any shader.
/// </summary>
[ExecuteInEditMode()]
public class Billboard : MonoBehaviour
{
	/// <summary>
	/// Without a camera the object keeps its current rotation.
	/// </summary>
	public Camera FacingCamera;
	
	void Start()
	{
		LookAtCamera();
	}
	
	// keep in update in case the scene camera changes
	void Update()
	{
		// In play mode the object faces the camera once at Start; in the editor it updates every
		// frame.
		if (!Application.isPlaying)
		{
			LookAtCamera();
		}
	}
	
	void LookAtCamera()
	{
		// Copies the camera's rotation rather than aiming at its position, so every billboard
		// stays parallel to the view plane.
		if (FacingCamera != null)
			transform.LookAt(transform.position + FacingCamera.transform.rotation * Vector3.forward, FacingCamera.transform.rotation * Vector3.up);
	}
}
