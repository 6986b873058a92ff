/*
 * Walks an actor in straight legs between patrol nodes. PatrolPath calls SetParentPath, which
 * picks a random start node if none is set and then plans the first leg. Update places the actor
 * by elapsed Environment.TickCount milliseconds and plans the next leg on arrival. Each leg also
 * picks a clip from its heading.
 */
using UnityEngine;
using System;

public class PatrolActorAIController : MonoBehaviour {
    /// <summary>
    /// π/8 is 22.5°. Thresholds at 1, 3, 5 and 7 times this value split 0..π into five heading
    /// sectors.
    /// </summary>
    private const float angelOffset = (float)(Math.PI/8);
    private static Vector3 rotateLeft = new Vector3(36, 0, 0);
    private static Vector3 rotateRight = new Vector3(-36, 180, 0);

    private PatrolPath parentPath = null;
    public PatrolNode currentStartNode = null;
    public PatrolNode currentEndNode = null;

    private int nTimeStamp = 0;
    private int nStartTimeStamp = 0;
    public float moveSpeed = 0.2f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (parentPath == null||currentStartNode == null||currentEndNode==null)
        {
            return;
        }

        Vector3 direction = currentEndNode.gameObject.transform.position - currentStartNode.gameObject.transform.position;
        // Distance is moveSpeed × milliseconds × 0.001, so moveSpeed is in units per second. For
        // example, 0.2 for 1000 ms moves 0.2 units.
        Vector3 newPos = currentStartNode.gameObject.transform.position + direction.normalized * moveSpeed * nTimeStamp * 0.001f;
        this.gameObject.transform.position = newPos;

        Vector3 newDirection = newPos - currentStartNode.gameObject.transform.position;
        Vector3 oldDirection = currentEndNode.gameObject.transform.position - currentStartNode.gameObject.transform.position;
        // Squared lengths avoid a square root. Reaching or overshooting the end makes it the new
        // start, and the next frame restarts from that node with time 0.
        if (newDirection.sqrMagnitude >= oldDirection.sqrMagnitude)
        {
            currentStartNode = currentEndNode;
            CalcNewDirection();
        }
        else
        {
            // Elapsed time is updated after the move, so each frame's position uses the previous
            // frame's time.
            nTimeStamp = Environment.TickCount - nStartTimeStamp;
        }
	}

    public void SetParentPath(PatrolPath path)
    {
        this.parentPath = path;
        if (currentStartNode == null)
        {
            currentStartNode = parentPath.GetRandomStartNode();
        }
        CalcNewDirection();
    }

    public void CalcNewDirection()
    {
        currentEndNode = parentPath.GetRandomNextNode(currentStartNode);
        nStartTimeStamp = Environment.TickCount;
        nTimeStamp = 0;

        // A node with no nextNodes leaves currentEndNode null, so Update returns early and the
        // actor stays at that node.
        if (currentEndNode == null || currentStartNode == null)
        {
            return;
        }

        Vector3 direction = (currentEndNode.transform.position - currentStartNode.transform.position);
        direction.y = 0;
        direction.Normalize();
        Vector3 baseDirection = Vector3.forward;
        float angle = Vector3.Dot(direction, baseDirection);
        // Acos of the dot product with +z gives a heading angle of 0..π. For example, a leg along
        // +x gives π/2, which lies within 5π/8 and selects "left".
        float arc = (float)Math.Acos(angle);
        string animationName = "up";
        // Both sides share the same clip names; only the Euler angles differ, with the 180° yaw
        // used when x > 0.
        Vector3 rotateAngle = direction.x <= 0 ? rotateLeft : rotateRight;

        if (arc <= angelOffset)
        {
            animationName = "up";
        }
        else if (arc <= angelOffset * 3)
        {
            animationName = "leftup";
        }
        else if (arc <= angelOffset * 5)
        {
            animationName = "left";
        }
        else if (arc <= angelOffset * 7)
        {
            animationName = "leftdown";
        }
        else
        {
            animationName = "down";
        }

        Animator animator = this.gameObject.GetComponentInChildren<Animator>();
        animator.gameObject.transform.localEulerAngles = new Vector3(rotateAngle.x,rotateAngle.y,rotateAngle.z);
        animator.Play(animationName);
    }
}
