/*
 * On enable, snaps the scale to from and starts an endlessly repeating ping-pong tween to to;
 * disabling kills every tween on the transform.
 */
using UnityEngine;

public class ScalingObj : MonoBehaviour {
	public float duation = 1.0f;
	public Vector3 from = new Vector3 (1.2f, 1.2f, 1.2f);
	public Vector3 to = new Vector3 (1.5f, 1.5f, 1.5f);

	void OnEnable()
	{
		transform.localScale = from;

		var tweenScale = new GoTweenConfig ().vector3Prop ("localScale", to);
		tweenScale.loopType = GoLoopType.PingPong;
		// -1 iterations keeps the ping-pong running until killed.
		tweenScale.setIterations (-1);
		Go.to (transform, duation, tweenScale);
	}
	void OnDisable()
	{
		Go.killAllTweensWithTarget (transform);
	}
}
