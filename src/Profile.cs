/*
 * Counts frames over 500 ms windows measured with Environment.TickCount and turns each count into
 * frames per second; for example, 15 frames give 15 * 1000 / 500 = 30. A separate helper toggles
 * one named layer in a camera's culling mask with XOR.
 */
using UnityEngine;
using System;

public class Profile : MonoBehaviour
{
    private int frame = 0;
    private float frameRate = 0;
    private int timeStamp = 0;
    private int checkInterval = 500;

    void Start()
    {
        timeStamp = Environment.TickCount;
    }

    void Update()
    {
        int now = Environment.TickCount;
        int elapse = now - timeStamp;
        if (elapse >= checkInterval)
        {
            frameRate = frame * 1000.0f / checkInterval;
            frame = 0;
            timeStamp = Environment.TickCount;
        }
        else
        {
            ++frame;
        }
    }

    void OnGUI()
    {
    }

    void SetLayerMask(Camera camera, string name)
    {
        int cullLayer = LayerMask.NameToLayer(name);
        int mask = 1 << cullLayer;
        int cullMask = camera.cullingMask;
        camera.cullingMask = cullMask ^ mask;
    }
}
