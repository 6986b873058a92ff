/*
 * Stores a single public view size vector and has no behaviour.
 */
using UnityEngine;

public class SpriteViewSize : MonoBehaviour {
	public Vector3 ViewSize;
}
