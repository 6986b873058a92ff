/*
 * Loads Unity assets out of asset bundles, counting references for both assets and bundles. On
 * Awake and on OnResourceUpdated, three JSON tables are read from a separate usage-info bundle:
 * asset key to full path, full path to bundle name, and bundle name to its direct dependencies. A
 * load maps the relative name and type to a full path, then either reuses a live asset or loads it
 * from its bundle. Opening a bundle first references each of its dependencies recursively.
 * Unloading lowers the asset count and, at zero, releases the bundle reference, which cascades
 * through dependencies whenever a bundle itself reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using System;
using Object = UnityEngine.Object;

public class AssetBundleResourceProvider : MonoBehaviour, IResourceProvider
{
    private Dictionary<string, string> bundleNameLookupTable;
    private Dictionary<string, List<string>> bundleDependency;
    private Dictionary<string, List<string>> assetDependency;
    /// <summary>
    /// Keyed by the Resources-rooted relative path, then ':', then the type name, as built in
    /// GetAssetFullPath; the values are the full asset paths used as keys in the other tables.
    /// </summary>
    private Dictionary<string, string> assetNameMapping = new Dictionary<string, string>();

    /// <summary>
    /// One entry per distinct live asset path; repeat loads raise its count and unloads lower it.
    /// </summary>
    private Dictionary<string, Utils.RefCountWrapper<UnityEngine.Object>> aliveAssets = new Dictionary<string, Utils.RefCountWrapper<UnityEngine.Object>>();
    /// <summary>
    /// A bundle stays open while its count is positive. The count grows once for each distinct
    /// asset loaded from the bundle and once for each opened bundle that depends on it.
    /// </summary>
    private Dictionary<string, Utils.RefCountWrapper<UnityEngine.AssetBundle>> aliveBundles = new Dictionary<string, Utils.RefCountWrapper<UnityEngine.AssetBundle>>();

    /// <summary>
    /// The lookup tables are read in Awake, so the usage-info bundle must already be on disk when this
    /// component is created.
    /// </summary>
    public AssetBundleResourceProvider()
    {
    }

    void Awake()
    {
        InitBundleUsageInfo();
    }

    static string ASSET_ROOT_PATH = Path.Combine("Assets", "Resources");
    static string DEPENDENCY_STANDALONE_BUNDLE_NAME = "asset_bundle_usage_info";
    static string BUNDLE_DEPENDENCY_FILE = Path.Combine(ASSET_ROOT_PATH, "asset_bundle_deps.txt");
    static string BUNDLE_LOOKUP_TABLE_FILE = Path.Combine(ASSET_ROOT_PATH, "asset_bundle_lookup.txt");
    static string ASSET_NAME_MAPPING_FILE = Path.Combine(ASSET_ROOT_PATH, "asset_name_mapping.txt");

    public Object LoadResourceSync(string assetPathRelative, System.Type type)
    {
        return LoadResourceImp(assetPathRelative, type);
    }

    /// <summary>
    /// Completes synchronously: sc or fc runs before this method returns, and fc runs only when the
    /// loaded object is null. A name missing from the mapping table throws from the dictionary
    /// lookup instead of reaching fc.
    /// </summary>
    public void LoadResourceAsync(string relativeName, System.Type type, System.Action<Object> sc, System.Action fc)
    {
        var ret = LoadResourceImp(relativeName, type);
        if (ret != null)
        {
            sc(ret);
        }
        else
        {
            fc();
        }
    }

    public void UnloadResource(string assetPathRelative, System.Type type)
    {
        UnloadResourceImp(assetPathRelative, type);
    }

    public void UnloadAll()
    {
        UnloadAllImp();
    }

    public void OnResourceUpdated()
    {
        InitBundleUsageInfo();
    }

    string GetAssetFullPath(string relativeName, System.Type type)
    {
        // Example: "ui/icon" with typeof(Sprite) looks up the key
        // Assets/Resources/ui/icon:UnityEngine.Sprite, with the platform's path separator. A
        // missing key throws KeyNotFoundException.
        return assetNameMapping[Path.Combine(ASSET_ROOT_PATH, relativeName) + ":" + type.ToString()];
    }

    Object LoadResourceImp(string relativeName, System.Type type)
    {
        string assetPath = GetAssetFullPath(relativeName, type);
        // A live asset only gains a reference and its bundle count is left alone, so exactly one
        // bundle reference is held per distinct live asset.
        if (aliveAssets.ContainsKey(assetPath))
        {
            var refWrapper = aliveAssets[assetPath];
            refWrapper.AddRef();
            return refWrapper.Substance;
        }

        string bundleName = bundleNameLookupTable[assetPath];
        AssetBundle bundle = RefAssetBundle(bundleName);

        // The full path from the mapping table is the name looked up inside the bundle.
        var assetObj = bundle.LoadAsset(assetPath, type);
        Utils.AssertNotNull(assetObj);

        var wrapper = new Utils.RefCountWrapper<Object>(assetObj);
        aliveAssets.Add(assetPath, wrapper);

        return assetObj;
    }

    AssetBundle RefAssetBundle(string bundleName)
    {
        if (aliveBundles.ContainsKey(bundleName))
        {
            var refWrapper = aliveBundles[bundleName];
            refWrapper.AddRef();
            return refWrapper.Substance;
        }

        // On first open, LoadAssetBundle references every dependency before reading this bundle's
        // file, so the dependencies are already open when it loads.
        AssetBundle bundle = LoadAssetBundle(bundleName);
        var wrapper = new Utils.RefCountWrapper<AssetBundle>(bundle);
        aliveBundles.Add(bundleName, wrapper);
        return bundle;
    }

    AssetBundle LoadAssetBundle(string bundleName)
    {
        // Every bundle that gets opened needs an entry in the dependency table, even an empty
        // list; a missing entry throws.
        var deps = bundleDependency[bundleName];
        foreach (var depName in deps)
        {
            RefAssetBundle(depName);
        }
        AssetBundle ret = LoadAssetBundleIO(bundleName);
        ret.name = bundleName;
        return ret;
    }

    void UnloadResourceImp(string relativeName, System.Type type)
    {
        string assetPath = GetAssetFullPath(relativeName, type);
        // Unloading an asset that is not live is ignored, so extra unload calls do nothing.
        if (!aliveAssets.ContainsKey(assetPath))
        {
            return;
        }

        var wrapper = aliveAssets[assetPath];
        wrapper.SubRef();
        if (wrapper.RefCount <= 0)
        {
            aliveAssets.Remove(assetPath);
            string bundleName = bundleNameLookupTable[assetPath];
            // Only the asset's last reference releases the bundle reference, which matches the
            // single one taken on its first load.
            DerefAssetBundle(bundleName);
        }
    }

    /// <summary>
    /// Releases one reference. At zero it unloads the bundle with Unload(true), which also destroys
    /// objects loaded from it, and then releases one reference on each direct dependency, which may
    /// cascade further. Passing checkDependency as false stops the cascade at this bundle.
    /// </summary>
    void DerefAssetBundle(string bundleName, bool checkDependency = true)
    {
        Utils.Assert(aliveBundles.ContainsKey(bundleName));

        var wrapper = aliveBundles[bundleName];
        wrapper.SubRef();
        if (wrapper.RefCount > 0)
        {
            return;
        }
        wrapper.Substance.Unload(true);
        aliveBundles.Remove(bundleName);

        if (!checkDependency)
        {
            return;
        }
        var deps = bundleDependency[bundleName];
        foreach (var depName in deps)
        {
            DerefAssetBundle(depName, checkDependency);
        }
    }

    void UnloadAllImp()
    {
        // Unload(false) drops the bundles but keeps objects already loaded. Because the asset
        // table is emptied, later unload calls for those paths are ignored.
        aliveAssets.Clear();
        foreach (var wrapper in aliveBundles)
        {
            wrapper.Value.Substance.Unload(false);
        }
        aliveBundles.Clear();

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    void InitBundleUsageInfo()
    {
        // Everything is released before the tables are replaced, because live entries are keyed by
        // paths from the old tables.
        UnloadAllImp();

        if (bundleDependency != null)
        {
            bundleDependency = null;
        }

        if (assetDependency != null)
        {
            assetDependency = null;
        }

        if (bundleNameLookupTable != null)
        {
            bundleNameLookupTable = null;
        }

        if (assetNameMapping != null)
        {
            assetNameMapping = null;
        }

        // The usage-info bundle is opened directly, outside reference counting, and fully unloaded
        // once the three texts are parsed.
        AssetBundle dependencyAB = LoadAssetBundleIO(DEPENDENCY_STANDALONE_BUNDLE_NAME);

        string bundleDepJson = dependencyAB.LoadAsset<TextAsset>(BUNDLE_DEPENDENCY_FILE).text;
        bundleDependency = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(bundleDepJson);

        string bundleLookupJson = dependencyAB.LoadAsset<TextAsset>(BUNDLE_LOOKUP_TABLE_FILE).text;
        bundleNameLookupTable = JsonConvert.DeserializeObject<Dictionary<string, string>>(bundleLookupJson);

        string assetNameMappingJson = dependencyAB.LoadAsset<TextAsset>(ASSET_NAME_MAPPING_FILE).text;
        assetNameMapping = JsonConvert.DeserializeObject<Dictionary<string, string>>(assetNameMappingJson);

        dependencyAB.Unload(true);
    }

    /// <summary>
    /// Collects dependencies depth-first, adding each one after its own dependencies, so the list
    /// comes out in load order. A bundle reachable by two paths is added twice.
    /// </summary>
    void GetDepBundleList(string bundleName, List<string> depList)
    {
        var deps = bundleDependency[bundleName];
        foreach (var depName in deps)
        {
            GetDepBundleList(depName, depList);
            depList.Add(depName);
        }
    }

    string GetAssetBundlePath(string bundleName)
    {
        return App.FileMirror.GetAssetBundleFilePath(bundleName);
    }

    AssetBundle LoadAssetBundleIO(string bundleName)
    {
        string bundlePath = GetAssetBundlePath(bundleName);        
        return AssetBundle.LoadFromFile(bundlePath);
    }

    void Debug_DumpBundleAssetNames(AssetBundle bundle)
    {
        var names = bundle.GetAllAssetNames();
        foreach (var name in names)
        {
        }
    }
}
