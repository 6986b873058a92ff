using UnityEngine;

public class ShakingObj : MonoBehaviour {
	public float duation = 0.5f;
	public Vector2 shakingRange = new Vector2 (0, 10);

	/// <summary>
	/// The guard stops repeated calls from stacking tweens and from recapturing a mid-shake
	/// position as the origin.
	/// </summary>
	bool mIsStart = false;
	Vector3 mOriginPos;
	public void StartShaking()
	{
		if (mIsStart) {
			return;
		}
		mIsStart = true;

		var originPos = transform.localPosition;
		mOriginPos = originPos;
		// The target is offset from the position at start time. EndShaking stops the tween and
		// moves the object back to that position.
		var tweenPos = new GoTweenConfig ().localPosition (new Vector3 (originPos.x + shakingRange.x, originPos.y + shakingRange.y, originPos.z));
		tweenPos.loopType = GoLoopType.PingPong;
		tweenPos.setIterations (-1);	//这里要给iterations之类的设置,否则tween到目标点时，对象会被回收
		Go.to (transform, duation, tweenPos);
	}

	public void EndShaking()
	{
		if (mIsStart) {
			Go.killAllTweensWithTarget (transform);
			transform.localPosition = mOriginPos;
			mIsStart = false;
		}
	}

	void OnDisable()
	{
		EndShaking ();
	}
}
