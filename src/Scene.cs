/// <summary>
/// One game scene. SceneMgr creates a fresh instance on every switch: OnBeginLoadPrefab runs before
/// the Unity scene loads, OnEntered once it has loaded, OnWillExit before the next switch.
/// </summary>
public abstract class Scene
{
    public abstract SceneId Id { get; }

    public virtual void OnBeginLoadPrefab() { }

    public virtual void OnEntered(object param) { }

    public virtual void OnWillExit() { }
}
