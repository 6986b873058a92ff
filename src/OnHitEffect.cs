/*
 * Gives the effect a random z rotation between 0 and 360 degrees each time it is enabled.
 */
using UnityEngine;

public class OnHitEffect : MonoBehaviour {

    void OnEnable()
    {
        Vector3 localEulerAngle = gameObject.transform.localRotation.eulerAngles;

        localEulerAngle.z = Random.Range(0f, 360f);

        gameObject.transform.localRotation = Quaternion.Euler(localEulerAngle);
    }
}
