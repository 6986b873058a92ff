using UnityEngine;

/// <summary>
/// The drawn line of a march: the mesh filter holding its mesh and the renderer that colours it.
/// </summary>
public class MarchLineMeshBase
{
	public MeshFilter line;
	public MeshRenderer lineRender;

	public virtual void SetColor(Color color)
	{
		if (lineRender != null)
		{
			lineRender.material.color = color;
		}
	}
}

// the whole route, for the player's own marches
public class MarchLineMeshLong : MarchLineMeshBase
{
}

// the last stretch before the target only
public class MarchLineMeshShort : MarchLineMeshBase
{
}
