using UnityEngine;

/// <summary>
/// Attached MonoBehaviour with empty Start and Update hooks.
/// </summary>
public class LoadingRegion : MonoBehaviour {

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
