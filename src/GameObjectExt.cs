using UnityEngine;

public static class GameObjectExt
{
	/// <summary>
	/// The object's component of type T, added first when it has none.
	/// </summary>
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		if (c == null)
		{
			c = go.AddComponent<T>();
		}
		return c;
	}
}
