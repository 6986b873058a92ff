using UnityEngine;

public class SpinningObj : MonoBehaviour {
	public float speed = 10;
	// Update is called once per frame
	void Update () {
		// Speed is in degrees per second about z; deltaTime keeps it independent of frame rate.
		transform.Rotate(0,0, speed * Time.deltaTime);
	}
}
