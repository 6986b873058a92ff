/*
 * Shows a set of children of the animated object only while the animator is in the state this
 * behaviour is attached to. goNames lists the children by name. On first use, or when the
 * behaviour is reached from a different animator, SetHost finds them under the new host, hides
 * them and caches them in activeObjectsInState. OnStateEnter then activates the cached objects and
 * OnStateExit deactivates them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace V2
{
public class BattleAnimSMBehavior : StateMachineBehaviour
{
    public GameObject host;
    public List<GameObject> activeObjectsInState = new List<GameObject>();
    public List<string> goNames = new List<string>();

    private void SetHost(Animator animator)
    {
        if (null == host)
        {
            host = animator.gameObject;
            UpdateActiveObjects();
            return;
        }

        // When the animator changes, compared by instance ID, the previous host's children are
        // hidden and dropped so they don't stay visible on the old object.
        if (host.GetInstanceID() != animator.gameObject.GetInstanceID())
        {
            host = animator.gameObject;

            foreach (GameObject go in activeObjectsInState)
            {
                go.SetActive(false);
            }
            activeObjectsInState.Clear();

            UpdateActiveObjects();
        }
    }

    private void UpdateActiveObjects()
    {
        foreach (string s in goNames)
        {
            // Each name must resolve under the host. A missing child fails the assertion.
            Transform t = host.transform.FindChild(s);
            Utils.AssertNotNull(new object[] { t });
            // Children start hidden and are shown only by OnStateEnter.
            t.gameObject.SetActive(false);
            activeObjectsInState.Add(t.gameObject);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SetHost(animator);

        foreach (GameObject go in activeObjectsInState)
        {
            go.SetActive(true);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SetHost(animator);

        foreach (GameObject go in activeObjectsInState)
        {
            go.SetActive(false);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
}
