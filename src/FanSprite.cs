using UnityEngine;

/// <summary>
/// 扇形的sprite
/// </summary>
[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
[ExecuteInEditMode]
public class FanSprite : MonoBehaviour 
{
    /// <summary>
    /// 扇形的用的sprite
    /// </summary>
    public Sprite sprite;
    /// <summary>
    /// 填充率
    /// </summary>
    public float fillRate = 0.01f;
    /// <summary>
    /// 上次扇形的sprite
    /// </summary>
    private Sprite preSprite;
    /// <summary>
    /// 上次填充率
    /// </summary>
    private float preRate;
    /// <summary>
    /// uv中心
    /// </summary>
    private Vector2 uvCenter;
    /// <summary>
    /// uv宽度
    /// </summary>
    private float uvWidth;
    /// <summary>
    /// 设置颜色
    /// </summary>
    public Color setColor = Color.white;
    /// <summary>
    /// 上次颜色
    /// </summary>
    private Color preColor = Color.black;

    void Start ()
    {
    }

    void Update () 
    {
        if (sprite != null)
        {
            //改变sprite
            bool spriteChanged = sprite != preSprite;
            if (spriteChanged)
            {
                // Refreshes the UV centre and width from the new sprite.
                GetSpriteInfo();
                preSprite = sprite;
            }
            if (spriteChanged || fillRate != preRate || preColor != setColor)
            {
                // The cached values are updated first, so the mesh is rebuilt only when the sprite,
                // fill rate or colour changes.
                preRate = fillRate;
                preColor = setColor;
                RecalcMesh(fillRate, preColor);
            }
        }
    }

    /// <summary>
    /// 获得uv中心和宽度
    /// </summary>
    private void GetSpriteInfo()
    {
        if (sprite != null)
        {
            uvCenter = new Vector2(sprite.rect.center.x, sprite.rect.center.y);
            // Pixel centre converted to 0..1 UV, so 64 in a 256 texture gives 0.25.
            uvCenter.x = uvCenter.x / sprite.texture.width;
            uvCenter.y = uvCenter.y / sprite.texture.height;
            // The larger of the two UV extents is used, so a non-square sprite gets a square UV
            // span.
            uvWidth = Mathf.Max(sprite.rect.width / sprite.texture.width, sprite.rect.height / sprite.texture.height);
        }
    }

    /// <summary>
    /// 重新计算扇形网格
    /// </summary>
    /// <param name="fillRate">扇形填充率</param>
    /// <param name="color">填充颜色</param>
    private void RecalcMesh(float fillRate, Color color)
    {
        Vector3[] verts;
        Color[] colors;
        Vector2[] uvs;
        int[] triangles;
        MeshHelper.CreateFan(1, fillRate, uvCenter, uvWidth, out verts, out uvs, out triangles);
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        Mesh newMesh = null;
        // In play mode, .mesh gives a per-instance copy. In the editor the shared mesh is edited
        // instead, since .mesh would leak a copy there.
        if (Application.isPlaying)
        {
            newMesh = meshFilter.mesh;
        }
        else
        {
            newMesh = meshFilter.sharedMesh;
        }
        
        if (newMesh == null)
        {
            newMesh = new Mesh();
        }
        // Clear comes before the new arrays are assigned. This avoids triangle indices being
        // checked against an older, shorter vertex array.
        newMesh.Clear();
        newMesh.vertices = verts;
        newMesh.uv = uvs;
        newMesh.triangles = triangles;
        // Every vertex gets the same colour, one entry per vertex.
        colors = new Color[verts.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
        }
        newMesh.colors = colors;
        if (Application.isPlaying)
        {
            meshFilter.mesh = newMesh;
        }
        else
        {
            meshFilter.sharedMesh = newMesh;
        }
        newMesh.RecalculateBounds();
    }
}
