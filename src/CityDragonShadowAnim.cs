using UnityEngine;

/// <summary>
/// Periodically shows a dragon shadow over the city.
/// </summary>
public class CityDragonShadowAnim : MonoBehaviour
{
    /// <summary>
    /// The shadow prefab.
    /// </summary>
    public GameObject dragonShadow;

    /// <summary>
    /// The length of a dragon shadow exists.
    /// </summary>
    public float animLength = 10f;

    /// <summary>
    /// The delay between two shadow.
    /// </summary>
    public float animRate = 100f;

    /// <summary>
    /// The camera to follow (ignoring its y).
    /// </summary>
    public Camera followCamera;

    /// <summary>
    /// The shadow starts hidden. The first pass comes after animRate seconds and then repeats every
    /// animRate seconds, 100 by default.
    /// </summary>
    void Awake()
    {
        StopAnim();
        InvokeRepeating("StartAnim", animRate, animRate);
    }

    void StartAnim()
    {
        if (followCamera)
        {
            // Centres the shadow under the camera at ground height, then gives it a random
            // heading.
            Vector3 camPos = followCamera.transform.localPosition;
            camPos.y = 0;
            transform.localPosition = camPos;
        }
        transform.localEulerAngles = new Vector3(0f, Random.Range(0, 360f), 0f);
        // Deactivating before activating restarts any animation that plays on enable.
        dragonShadow.SetActive(false);
        dragonShadow.SetActive(true);
        // The shadow shows for animLength seconds. If animLength is longer than animRate, passes
        // overlap.
        Invoke("StopAnim", animLength);
    }

    void StopAnim()
    {
        dragonShadow.SetActive(false);
    }
}
