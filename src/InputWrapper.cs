using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A per-frame snapshot of the touches, taken between Begin and End. The primary mouse button
/// stands for finger 0: it begins on press, moves while held and ends in the frame of release.
/// </summary>
public class InputWrapper
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    private List<Touch> _touches = new List<Touch>();
    private Vector2 _lastMousePos;

    public void Begin()
    {
        _touches.Clear();
        Vector2 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            Add(pos, Vector2.zero, TouchPhase.Began);
        }
        else if (Input.GetMouseButton(0))
        {
            Vector2 delta = pos - _lastMousePos;
            Add(pos, delta, delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Add(pos, pos - _lastMousePos, TouchPhase.Ended);
        }
        _lastMousePos = pos;
    }

    public void End()
    {
        _touches.Clear();
    }

    void Add(Vector2 pos, Vector2 delta, TouchPhase phase)
    {
        Touch t = new Touch();
        t.fingerId = 0;
        t.position = pos;
        t.deltaPosition = delta;
        t.phase = phase;
        _touches.Add(t);
    }

    /// <summary>
    /// Touches that end this frame still count.
    /// </summary>
    public int GetTouchCount()
    {
        return _touches.Count;
    }

    public Touch GetTouch(int index)
    {
        return _touches[index];
    }
}
