using UnityEngine;

/// <summary>
/// Placeholder behaviour for the city background; it holds no state and does nothing per frame.
/// </summary>
public class CityBackground : MonoBehaviour {
    #region Properties

    #endregion // Properties

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }
}
