using UnityEngine;

/// <summary>
/// One piece of the map view; blockTmp is the template of its tile blocks, pooled for reuse.
/// </summary>
public class SubMapView : MonoBehaviour
{
	public Transform blockTmp;
}
