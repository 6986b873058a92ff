/*
 * A MonoBehaviour with one public parameterless method, Onclick.
 */
using UnityEngine;

public class RankMenuItem : MonoBehaviour
{
    public void Onclick()
    {
    }
}
