/// <summary>
/// The preface part of a building info view, loaded by prefab name under the basic info view.
/// </summary>
public interface IBuildingPrefaceView
{
}
