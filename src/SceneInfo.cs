/*
 * Plain data for a scene: its name and the prefabs placed in it, each with pos, eularAngles and
 * scale values.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenePrefabInfo
{
    public string prefabName;
    public Vector3 pos;
    public Vector3 eularAngles;
    public Vector3 scale;
}

public class SceneInfo
{
    public string sceneName;
    public List<ScenePrefabInfo> prefabList = new List<ScenePrefabInfo>();
}
