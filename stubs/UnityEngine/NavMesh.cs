// Stand-in for Unity's navigation mesh: no mesh is baked here (that comes with the scenes), so the
// whole plane is walkable and a path is the straight segment between its two ends.
namespace UnityEngine
{
	public sealed class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			return true;
		}
	}
}
