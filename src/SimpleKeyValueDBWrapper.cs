using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A small persistent string store, one per name, player and realm, kept as a JSON file under
/// persistentDataPath/kvdb. Every change is written through at once.
/// </summary>
public class SimpleKeyValueDBWrapper
{
    private const string DIR_NAME = "kvdb";

    private string _path;
    private Dictionary<string, string> _data;

    private SimpleKeyValueDBWrapper(string path)
    {
        _path = path;
        _data = new Dictionary<string, string>();
        if (File.Exists(path))
        {
            var loaded = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
            if (loaded != null)
                _data = loaded;
        }
    }

    /// <summary>
    /// The store of that name for one player on one realm.
    /// </summary>
    public static SimpleKeyValueDBWrapper CreateSpecific(string name, string playerId, string realmId)
    {
        string dir = Path.Combine(Application.persistentDataPath, DIR_NAME);
        string file = Utils.MD5(name + "#" + realmId + "#" + playerId) + ".json";
        return new SimpleKeyValueDBWrapper(Path.Combine(dir, file));
    }

    public bool Contains(string key)
    {
        return _data.ContainsKey(key);
    }

    public bool TryGet(string key, out string value)
    {
        return _data.TryGetValue(key, out value);
    }

    /// <summary>
    /// Sets the value, replacing any earlier one.
    /// </summary>
    public void Add(string key, string value)
    {
        _data[key] = value;
        Save();
    }

    public void Clear()
    {
        _data.Clear();
        Save();
    }

    void Save()
    {
        string dir = Path.GetDirectoryName(_path);
        if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);
        File.WriteAllText(_path, JsonConvert.SerializeObject(_data));
    }
}
