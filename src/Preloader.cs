using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads once, after the download, what the map and the sound manager would otherwise load on
/// first use: the map tile prefabs (MapTileLoader copies them once MapTileLoadFinish is set) and the
/// background tracks SoundMgr plays. Everything stays loaded for the rest of the run.
/// </summary>
public class Preloader
{
    private static readonly string[] SOUND_NAMES =
    {
        "bgm_city", "se_city_ambient", "bgm_map", "se_map_ambient", "bgm_battle",
    };

    public Dictionary<string, MapTileShellBase> tilePrefabs = new Dictionary<string, MapTileShellBase>();
    public Dictionary<string, GameObject> tilePartTmpDict = new Dictionary<string, GameObject>();
    public Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();

    public bool MapTileLoadFinish { get; private set; }

    public IEnumerator Preload()
    {
        yield return MapTileLoader.TileLoaderCo(tilePrefabs, tilePartTmpDict);
        MapTileLoadFinish = true;

        foreach (string name in SOUND_NAMES)
        {
            if (sounds.ContainsKey(name))
                continue;
            var loader = new AssetLoader<AudioClip>(name);
            yield return loader.Load();
            if (loader.state == AssetLoader<AudioClip>.State.LoadSuccess)
                sounds.Add(name, loader.asset);
            yield return null;
        }
    }
}
