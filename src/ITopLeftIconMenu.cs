using UnityEngine;

/// <summary>
/// An icon menu laid out in the top-left row by TopLeftMenuLayout; only shown ones take room.
/// </summary>
public interface ITopLeftIconMenu
{
    bool isShown { get; }
    GameObject go { get; }
}
