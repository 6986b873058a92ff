/*
 * On Start, collects the PatrolNode and PatrolActorAIController found under each direct child,
 * then hands itself to every collected actor. It serves random start nodes and random successors
 * for those actors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PatrolPath : MonoBehaviour {
    private List<PatrolNode> patrolNodeList = new List<PatrolNode>();
    private List<PatrolActorAIController> actorControllerList = new List<PatrolActorAIController>();

	void Start () {
        int childCounts = this.gameObject.transform.childCount;
        for (int i = 0; i < childCounts;i++ )
        {
            GameObject child = this.gameObject.transform.GetChild(i).gameObject;
            // GetComponentInChildren searches the child and its descendants, so each direct child
            // contributes at most one node and one actor, and may contribute both.
            PatrolNode node = child.GetComponentInChildren<PatrolNode>();
            if (node != null)
            {
                patrolNodeList.Add(node);
            }

            PatrolActorAIController actor = child.GetComponentInChildren<PatrolActorAIController>();
            if (actor != null)
            {
                actorControllerList.Add(actor);
            }
        }
        // Actors are set up after every node child has been collected.
        foreach (PatrolActorAIController pathActor in actorControllerList)
        {
            pathActor.SetParentPath(this);
        }
	}

    public PatrolNode GetRandomStartNode()
    {
        // An empty list returns null, so the actor gets no start node and never moves.
        if(patrolNodeList.Count == 0)
        {
            return null;
        }

        // The integer form of Range excludes its maximum, so with 3 nodes the index is 0, 1 or 2.
        int index = UnityEngine.Random.Range(0,patrolNodeList.Count);
        return patrolNodeList[index];
    }

    public PatrolNode GetRandomNextNode(PatrolNode nowNode)
    {
        if(nowNode == null)
        {
            return null;
        }

        int count = nowNode.nextNodes.Length;
        // A dead-end node returns null, which stops the actor there.
        if(count == 0)
        {
            return null;
        }

        int index = UnityEngine.Random.Range(0,count);
        return nowNode.nextNodes[index];
    }

	void Update () {
	}
}
