/*
 * A patrol waypoint whose nextNodes array lists the nodes an actor may walk to from here.
 */
using UnityEngine;

public class PatrolNode : MonoBehaviour {
    public PatrolNode[] nextNodes;

	void Start () {
	}
	
	void Update () {
	}
}
