/*
 * Polygon mask for troop HP. Whenever the sprite is marked changed, its outline is rebuilt from
 * mFillAmount and passed to ClearAndAddPolygon. Setting ConsistentPercent marks the sprite
 * changed, so the outline is recomputed on the next update.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopHpMaskSprite : PolygonSprite
{
    private float consistentPercent = 0.9f;

    public float ConsistentPercent
    {
        get
        {
            return consistentPercent;
        }
        set
        {
            consistentPercent = value;
            MarkAsChanged();
        }
    }

    private List<Vector2> mEdges = new List<Vector2>();

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (mChanged)
        {
            ReCalculateEdges();
            ClearAndAddPolygon(mEdges);
        }
    }

    /// <summary>
    /// Points are in 0–1 space, and the mask runs from y = 1 down to 1 - fill. Up to
    /// consistentPercent it is a rectangle; above that, its bottom narrows into a hexagon. With
    /// consistentPercent 0.9 and fill 0.95, hurtSimilarity is 0.5, the sides end at y 0.1, and the
    /// bottom edge runs from x 0.25 to 0.75 at y 0.05.
    /// </summary>
    protected void ReCalculateEdges()
    {
        mEdges.Clear();
        if (mFillAmount > consistentPercent)
        {
            var deltaPercent = 1f - consistentPercent;
            var hurtSimilarity = (mFillAmount - consistentPercent) / deltaPercent;
            mEdges.Add(new Vector2(0, 1));
            mEdges.Add(new Vector2(1, 1));
            mEdges.Add(new Vector2(1, deltaPercent));
            mEdges.Add(new Vector2(Mathf.Lerp(1, 0.5f, hurtSimilarity), 1 - mFillAmount));
            mEdges.Add(new Vector2(Mathf.Lerp(0, 0.5f, hurtSimilarity), 1 - mFillAmount));
            mEdges.Add(new Vector2(0, deltaPercent));
        }
        else
        {
            mEdges.Add(new Vector2(0, 1));
            mEdges.Add(new Vector2(1, 1));
            mEdges.Add(new Vector2(1, 1 - mFillAmount));
            mEdges.Add(new Vector2(0, 1 - mFillAmount));
        }
    }
}
