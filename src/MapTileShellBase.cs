using UnityEngine;

/// <summary>
/// The base object of a world-map tile prefab; the tile's art (its part) is attached under it.
/// </summary>
public class MapTileShellBase : MonoBehaviour
{
	protected GameObject _part;

	/// <summary>
	/// Puts the part under the shell in place of the previous one.
	/// </summary>
	public void AttachPart(GameObject part)
	{
		if (_part != null && _part != part)
		{
			Destroy(_part);
		}
		_part = part;
		if (part != null)
		{
			Utils.AddChildAndReset(gameObject, part, false, false);
		}
	}

	/// <summary>
	/// Moves the tile with its part onto the UI layer, so a UI camera draws it (as an icon).
	/// </summary>
	public void ShowInUi()
	{
		SetLayer(transform, LayerMask.NameToLayer("UI"));
	}

	static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		for (int i = 0; i < t.childCount; ++i)
		{
			SetLayer(t.GetChild(i), layer);
		}
	}
}
