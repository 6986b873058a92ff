using UnityEngine;

/// <summary>
/// If we compare it with shading, it's about how to combine a texture's grayscale with different colors
/// Basically it's a customized fast shader with a gradient coloring approach
/// </summary>
[ExecuteInEditMode]
public class GradientSprite : UISprite {

    [SerializeField] [HideInInspector] private Color mGradientTop;
    [SerializeField] [HideInInspector] private Color mGradientBottom;

    public Color gradientTop {
        get {
            return mGradientTop;
        }
        set {
            mGradientTop = value;
            MarkAsChanged();
        }
    }

    public Color gradientBottom {
        get {
            return mGradientBottom;
        }
        set {
            mGradientBottom = value;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// Multiplies each vertex colour by a blend of top and bottom colours by its height in the
    /// mesh, after the normal sprite fill.
    /// </summary>
    public override void OnFill(BetterList<Vector3> verts,
                                BetterList<Vector2> uvs,
                                BetterList<Color32> cols) {
        base.OnFill(verts, uvs, cols);

        int count = verts.size;

        float ymin = float.MaxValue;
        float ymax = float.MinValue;

        for (int i = 0; i < count; i++) {
            ymin = System.Math.Min(ymin, verts[i].y);
            ymax = System.Math.Max(ymax, verts[i].y);
        }

        float height = ymax - ymin;
        // A mesh with no height gives an infinite factor here.
        float heightReverse = 1 / height;

        for (int i = 0; i < count; i++)
        {
            float prec = (verts[i].y - ymin) * heightReverse;
            // prec is 0 at the lowest vertex and 1 at the highest, e.g. halfway gives an even mix
            // of both colours.
            cols[i] = (Color32)((Color)cols[i] * (mGradientTop * prec + mGradientBottom * (1 - prec)));
        }

    }

}
