/*
 * Caches map tile shell prefabs and tile part prefabs for several users, counted in m_usedCount.
 * BeginLoadCo reuses a finished cache, waits for a load already running, copies from the preloader
 * when it has finished, or runs TileLoaderCo into fresh dictionaries. Each of those paths ends by
 * posting MapTileLoaded. BeginClear drops the cache when the last user leaves and bumps m_loadGen
 * so a load started earlier discards its results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using proto_structs;

public class MapTileLoader : MonoBehaviour
{
    private bool m_hasFinishLoaded = false;
    /// <summary>
    /// Counts load requests not yet matched by BeginClear; the cache survives while this stays
    /// above zero.
    /// </summary>
    private uint m_usedCount = 0;
    private bool m_isLoading = false;
    /// <summary>
    /// Generation counter that a running load compares against before publishing its dictionaries.
    /// </summary>
    private uint m_loadGen = 0;

    public bool HasFinished { get { return m_hasFinishLoaded; } }

    private Dictionary<string, MapTileShellBase> m_tileTmpDict = new Dictionary<string, MapTileShellBase>();
    public Dictionary<string, MapTileShellBase> TileTmpDict { get { return m_tileTmpDict; } }

    private Dictionary<string, GameObject> m_tilePartTmpDict = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> TilePartTemDict { get { return m_tilePartTmpDict; } }

    public void BeginClear()
    {
        // With two users, the first BeginClear takes the count to 1 and returns; only the second
        // one clears the cache.
        --m_usedCount;
        if (m_usedCount > 0)
        {
            return;
        }
        m_tileTmpDict.Clear();
        m_tilePartTmpDict.Clear();
        m_hasFinishLoaded = false;
        // A load still running, or stopped by a restart, no longer fills the cache.
        m_isLoading = false;
        ++m_loadGen;
    }

    public GameObject GetMapTilePart(string key)
    {
        if (!m_tilePartTmpDict.ContainsKey(key))
        {
            return null;
        }
        return m_tilePartTmpDict[key];
    }

    public MapTileShellBase GetMapTile(string key)
    {
        if (!m_tileTmpDict.ContainsKey(key))
        {
            return null;
        }
        return m_tileTmpDict[key];
    }

    public void BeginLoad()
    {
        // Runs the coroutine on the app task manager; callers learn of completion only through the
        // MapTileLoaded event.
        App.TaskMgr.Exec(BeginLoadCo());
    }

    public IEnumerator BeginLoadCo()
    {
        ++m_usedCount;
        if (m_hasFinishLoaded)
        {
            App.EventMgr.Post(EventId.MapTileLoaded, null);
            yield break;
        }
        // A request that arrives during a load polls once per frame until the flag drops, then
        // posts its own MapTileLoaded.
        if (m_isLoading)
        {
            while (m_isLoading)
            {
                yield return null;
            }
            App.EventMgr.Post(EventId.MapTileLoaded, null);
            yield break;
        }
        m_isLoading = true;
        // If BeginClear runs while TileLoaderCo is yielding, m_loadGen moves on and the results
        // below are dropped without posting the event.
        uint gen = m_loadGen;
        if (App.preloader==null || !App.preloader.MapTileLoadFinish)
        { 
            // Loading into local dictionaries leaves the shared ones untouched until the load is
            // known to be current.
            var tiles = new Dictionary<string, MapTileShellBase>();
            var parts = new Dictionary<string, GameObject>();
            yield return TileLoaderCo(tiles, parts);
            if (gen != m_loadGen)
            {
                yield break;
            }
            m_tileTmpDict = tiles;
            m_tilePartTmpDict = parts;
        }
        else
        {
            // When the preloader already has the prefabs, they are copied within the same frame
            // with no asset loads.
            foreach (KeyValuePair<string, MapTileShellBase> kvp in App.preloader.tilePrefabs)
            {
                m_tileTmpDict.Add(kvp.Key, kvp.Value);
            }
            foreach (KeyValuePair<string, GameObject> kvp in App.preloader.tilePartTmpDict)
            {
                m_tilePartTmpDict.Add(kvp.Key, kvp.Value);
            }
        }        
        m_hasFinishLoaded = true;
        m_isLoading = false;
        App.EventMgr.Post(EventId.MapTileLoaded, null);
        yield break;
    }

    public static IEnumerator TileLoaderCo(Dictionary<string, MapTileShellBase> tileTmpDict, Dictionary<string, GameObject> tilePartTmpDict)
    {
        {
            // Each shell prefab loads in turn and is stored under its prefab name as its
            // MapTileShellBase component.
            GoLoader tileLoader = new GoLoader("MapTileCityShell");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTileCityShell", tileLoader.go.GetComponent<MapTileShellBase>());
        }
        {
            GoLoader tileLoader = new GoLoader("MapTilePveShell");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTilePveShell", tileLoader.go.GetComponent<MapTileShellBase>());
        }
        {
            GoLoader tileLoader = new GoLoader("MapTilePveShell_1");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTilePveShell_1", tileLoader.go.GetComponent<MapTileShellBase>());
        }
        {
            GoLoader tileLoader = new GoLoader("MapTilePveShell_2");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTilePveShell_2", tileLoader.go.GetComponent<MapTileShellBase>());
        }
        {
            GoLoader tileLoader = new GoLoader("MapTileStrongholdShell");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTileStrongholdShell", tileLoader.go.GetComponent<MapTileShellBase>());
        }

        {
            GoLoader tileLoader = new GoLoader("MapTileResourceShell");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTileResourceShell", tileLoader.go.GetComponent<MapTileShellBase>());
        }

        {
            GoLoader tileLoader = new GoLoader("MapTileBuffShell");
            yield return tileLoader.Load();
            tileTmpDict.Add("MapTileBuffShell", tileLoader.go.GetComponent<MapTileShellBase>());
        }

        {
            GoLoader partLoader = new GoLoader(MapPrefabDef.GetMapTileBuffPfbName());
            yield return partLoader.Load();
            tilePartTmpDict.Add(MapPrefabDef.GetMapTileBuffPfbName(), partLoader.go);
        }

        // Resource part prefabs cover every resource type, camp and level index; names already
        // present are skipped, so camps sharing a prefab name load it only once.
        foreach (ResourceType resourceType in MapPrefabDef.MapTileResourceTy)
        {
            foreach (CampType campType in Enum.GetValues(typeof(CampType)))
            {
                for (uint i = 0; i < MapPrefabDef.MapTileResourceLvCount; ++i)
                {
                    string prefabName = MapPrefabDef.GetMapTileResourcePfbNameByIndex(campType, resourceType, i);
                    if (tilePartTmpDict.ContainsKey(prefabName))
                    {
                        continue;
                    }
                    GoLoader partLoader = new GoLoader(prefabName);
                    yield return partLoader.Load();
                    tilePartTmpDict.Add(prefabName, partLoader.go);
                }
            }
        }

        foreach (CampType campType in Enum.GetValues(typeof(CampType)))
        {
            if (campType == CampType.CAMP_TYPE_NEUTRAL)
            {
                continue;
            }
            // City part prefabs for levels 1 to 25 are loaded for every camp except neutral.
            for (uint i = 1; i <= 25; ++i)
            {
                string prefabName = MapPrefabDef.GetMapTileCityPfbName(campType, i);
                if (tilePartTmpDict.ContainsKey(prefabName))
                {
                    continue;
                }
                GoLoader partLoader = new GoLoader(prefabName);
                yield return partLoader.Load();
                tilePartTmpDict.Add(prefabName, partLoader.go);
            }
        }
    }
}
