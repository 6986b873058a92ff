using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches between the registered scenes. Before the switch the current scene gets OnWillExit and
/// SceneWillExit is posted; the Unity scene of the same name is then loaded, and once its objects
/// have woken the new scene gets OnEntered and SceneSwitched is posted with (id, param).
/// </summary>
public class SceneMgr : MonoBehaviour
{
    private Dictionary<SceneId, Type> _sceneTypes = new Dictionary<SceneId, Type>();
    private Scene _currentScene = null;
    private object _param = null;

    public SceneId CurrentSceneId
    {
        get { return _currentScene != null ? _currentScene.Id : SceneId.scn_loading; }
    }

    /// <summary>
    /// The param given to the last SwitchToScene.
    /// </summary>
    public object Param { get { return _param; } }

    public bool IsInCityScene { get { return CurrentSceneId == SceneId.scn_city; } }
    public bool IsInMapScene { get { return CurrentSceneId == SceneId.scn_map; } }
    public bool IsInOuterCityScene { get { return CurrentSceneId == SceneId.scn_outer_city; } }
    public bool IsInCityBattleScene { get { return CurrentSceneId == SceneId.scn_pvp_city; } }
    public bool IsInPveWildScene { get { return CurrentSceneId == SceneId.scn_pve_wild; } }
    public bool IsInPvpWildScene { get { return CurrentSceneId == SceneId.scn_pvp_wild; } }

    public bool IsInBattleScene
    {
        get { return IsInCityBattleScene || IsInPveWildScene || IsInPvpWildScene; }
    }

    public void RegisterScene(SceneId sceneId, Type sceneType)
    {
        _sceneTypes[sceneId] = sceneType;
    }

    public void SwitchToScene(SceneId sceneId, object param = null)
    {
        if (_currentScene != null)
        {
            App.EventMgr.Post(EventId.SceneWillExit, _currentScene.Id);
            _currentScene.OnWillExit();
        }

        Scene scene = Activator.CreateInstance(_sceneTypes[sceneId]) as Scene;
        _currentScene = scene;
        _param = param;

        scene.OnBeginLoadPrefab();
        Application.LoadLevel(sceneId.ToString());
        _loading = scene;
    }

    private Scene _loading = null;

    /// <summary>
    /// Unity sends this once the loaded scene's objects have woken, before their Start and before
    /// any coroutine waiting for them resumes.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        Scene scene = _loading;
        _loading = null;
        // A later switch made while this one was loading wins; a restart drops it.
        if (scene == null || scene != _currentScene)
            return;
        scene.OnEntered(_param);
        App.EventMgr.Post(EventId.SceneSwitched, new Tupple<SceneId, object>(scene.Id, _param));
    }

    /// <summary>
    /// Forgets the current scene without calling it; the restart reloads the loading scene itself.
    /// </summary>
    public void OnRestart()
    {
        _currentScene = null;
        _param = null;
    }
}
