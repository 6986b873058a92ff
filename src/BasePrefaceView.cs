/*
 * An empty preface view that only marks itself as an IBuildingPrefaceView.
 */
using UnityEngine;

public class BasePrefaceView : MonoBehaviour, IBuildingPrefaceView
{
}
