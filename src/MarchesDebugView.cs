using UnityEngine;

/// <summary>
/// Empty placeholder behaviour.
/// </summary>
public class MarchesDebugView : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
