using UnityEngine;

/// <summary>
/// A UITexture that shows the texture of the given name, loaded through App.ResMgr. Setting
/// spriteName releases the texture shown before.
/// </summary>
public class LoadTexture : UITexture
{
    [SerializeField]
    private string _spriteName;
    private string _loadedName;

    public string spriteName
    {
        get { return _spriteName; }
        set
        {
            if (_spriteName == value && _loadedName == value)
                return;
            _spriteName = value;
            Reload();
        }
    }

    void Reload()
    {
        Release();
        if (string.IsNullOrEmpty(_spriteName) || App.ResMgr == null)
        {
            mainTexture = null;
            return;
        }
        Texture tex = App.ResMgr.LoadSync<Texture>(_spriteName);
        mainTexture = tex;
        if (tex != null)
            _loadedName = _spriteName;
    }

    void Release()
    {
        if (_loadedName != null && App.ResMgr != null)
            App.ResMgr.Unload(_loadedName, typeof(Texture));
        _loadedName = null;
    }

    void OnDestroy()
    {
        Release();
    }
}
