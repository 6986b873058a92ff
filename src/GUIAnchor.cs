using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rectangle layout for the UI. An anchor has a size and sits in its parent anchor's rectangle:
/// the attachmentAnchorType point of its own rectangle is placed at the anchorType point of the
/// parent's, moved by position. Rectangles are measured from their top-left corner, x to the right
/// and y up (so the inside of a rectangle has negative y). The parent anchor is ParentAnchor when
/// set, else the nearest GUIAnchor above in the hierarchy; without one the transform is left where
/// it is. Changes are applied in LateUpdate once marked dirty, or at once by UpdateToAnchor and
/// ForceUpdateLayouts.
/// </summary>
public class GUIAnchor : MonoBehaviour
{
    public enum AnchorType
    {
        LeftTop,
        Top,
        RightTop,
        Left,
        Right,
        LeftBottom,
        Bottom,
        RightBottom,
    }

    public delegate void SizeChangedHandler(Vector2 size);

    public AnchorType anchorType = AnchorType.LeftTop;
    public AnchorType attachmentAnchorType = AnchorType.LeftTop;
    public Vector2 position;
    public float width;
    public float height;

    /// <summary>
    /// Take the size from the UIWidget on the same object.
    /// </summary>
    public bool useWidgetSize = false;

    /// <summary>
    /// When either is set, the left edge sits at hScalableFactor0 of the parent's width from its
    /// left, the right edge at hScalableFactor1 of it from its right, and the width follows.
    /// </summary>
    public float hScalableFactor0;
    public float hScalableFactor1;

    /// <summary>
    /// When false the anchor keeps its size up to date but leaves the transform alone.
    /// </summary>
    public bool adaptPosition = true;

    public SizeChangedHandler sizeChangedHandler;

    [SerializeField]
    private GUIAnchor _parentAnchor;
    private bool _dirty = true;

    public Vector2 Position
    {
        get { return position; }
        set { position = value; SetDirty(); }
    }

    public float Width
    {
        get { return width; }
        set { SetSize(value, height); }
    }

    public float Height
    {
        get { return height; }
        set { SetSize(width, value); }
    }

    public Vector2 Size
    {
        get { return new Vector2(width, height); }
        set { SetSize(value.x, value.y); }
    }

    /// <summary>
    /// The anchor this one is laid out in (null clears the explicit one).
    /// </summary>
    public GUIAnchor ParentAnchor
    {
        get { return parentAnchor; }
        set { _parentAnchor = value; SetDirty(); }
    }

    /// <summary>
    /// The explicit parent anchor, else the nearest GUIAnchor above in the hierarchy.
    /// </summary>
    public GUIAnchor parentAnchor
    {
        get
        {
            if (_parentAnchor != null)
                return _parentAnchor;
            Transform t = transform.parent;
            while (t != null)
            {
                GUIAnchor a = t.GetComponent<GUIAnchor>();
                if (a != null)
                    return a;
                t = t.parent;
            }
            return null;
        }
    }

    public void SetDirty()
    {
        _dirty = true;
    }

    /// <summary>
    /// Takes over the placement (anchor points and offset) of another anchor.
    /// </summary>
    public void AlignTo(GUIAnchor other)
    {
        anchorType = other.anchorType;
        attachmentAnchorType = other.attachmentAnchorType;
        position = other.position;
        SetDirty();
    }

    /// <summary>
    /// Recomputes the size and puts the transform in place now.
    /// </summary>
    public void UpdateToAnchor()
    {
        _dirty = false;
        GUIAnchor parent = parentAnchor;

        float w = width, h = height;
        if (useWidgetSize)
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                w = widget.width;
                h = widget.height;
            }
        }

        Vector2 offset = position;
        if (parent != null && (hScalableFactor0 != 0 || hScalableFactor1 != 0))
        {
            w = parent.width * (1f - hScalableFactor0 - hScalableFactor1);
            // The left edge is placed from the parent's left side whatever the anchor types say.
            offset = new Vector2(parent.width * hScalableFactor0 + position.x, position.y);
            SetSize(w, h, false);
            Place(parent, AnchorPoint(AnchorType.LeftTop, parent.Size) + offset, AnchorPoint(AnchorType.LeftTop, Size));
            return;
        }

        SetSize(w, h, false);
        if (parent != null)
            Place(parent, AnchorPoint(anchorType, parent.Size) + offset, AnchorPoint(attachmentAnchorType, Size));
    }

    /// <summary>
    /// Updates this anchor, then the anchors laid out in it: all of them down the tree when
    /// recursively, else only the ones directly in it.
    /// </summary>
    public void ForceUpdateLayouts(bool recursively = true)
    {
        UpdateToAnchor();
        foreach (GUIAnchor child in AnchoredChildren())
        {
            if (recursively)
                child.ForceUpdateLayouts(true);
            else
                child.UpdateToAnchor();
        }
    }

    void Start()
    {
        SetDirty();
    }

    void LateUpdate()
    {
        if (_dirty)
            UpdateToAnchor();
    }

    void SetSize(float w, float h, bool dirty = true)
    {
        bool changed = w != width || h != height;
        width = w;
        height = h;
        if (dirty)
            SetDirty();
        if (!changed)
            return;
        foreach (GUIAnchor child in AnchoredChildren())
            child.SetDirty();
        if (sizeChangedHandler != null)
            sizeChangedHandler(Size);
    }

    /// <summary>
    /// The anchors below this one in the hierarchy whose parent anchor is this one.
    /// </summary>
    List<GUIAnchor> AnchoredChildren()
    {
        var ret = new List<GUIAnchor>();
        foreach (GUIAnchor a in GetComponentsInChildren<GUIAnchor>(true))
        {
            if (a != this && a.parentAnchor == this)
                ret.Add(a);
        }
        return ret;
    }

    /// <summary>
    /// Moves the transform so that its own point selfPoint lands on parentPoint of the parent.
    /// </summary>
    void Place(GUIAnchor parent, Vector2 parentPoint, Vector2 selfPoint)
    {
        if (!adaptPosition)
            return;
        Vector3 local = new Vector3(parentPoint.x - selfPoint.x, parentPoint.y - selfPoint.y, 0f);
        Transform t = transform;
        if (parent.transform != t.parent)
        {
            Vector3 world = parent.transform.TransformPoint(local);
            local = t.parent != null ? t.parent.InverseTransformPoint(world) : world;
        }
        t.localPosition = new Vector3(local.x, local.y, t.localPosition.z);
    }

    static Vector2 AnchorPoint(AnchorType type, Vector2 size)
    {
        switch (type)
        {
            case AnchorType.Top: return new Vector2(size.x / 2f, 0f);
            case AnchorType.RightTop: return new Vector2(size.x, 0f);
            case AnchorType.Left: return new Vector2(0f, -size.y / 2f);
            case AnchorType.Right: return new Vector2(size.x, -size.y / 2f);
            case AnchorType.LeftBottom: return new Vector2(0f, -size.y);
            case AnchorType.Bottom: return new Vector2(size.x / 2f, -size.y);
            case AnchorType.RightBottom: return new Vector2(size.x, -size.y);
            default: return Vector2.zero;
        }
    }
}
