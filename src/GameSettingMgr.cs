/*
 * Holds audio and graphics settings, applies each change to sound or views as soon as a property
 * is set, and persists the values with PlayerPrefs. LoadFromPref writes the fields directly, so
 * loading triggers none of the setter side effects, and SaveToPref writes all six values back. The
 * official info block is read lazily from a JSON text resource and cached.
 */
using System;
using UnityEngine;
using proto_structs;

public class GameSettingMgr {
    public class GameSettingInfo {
        public bool isRadio;
        public int group;
        public String name;
        public String desc;
        public bool isChecked;
        public bool needRefresh = true;

        public float orgPbVal;
        public bool isRecommended;
        public Action<float> valueSetHandler;
        public Action<bool> selectHandler;
        public System.Func<string> getDescHandler;
        
        public Locale localeInfo;
    }

    public class AccountInfo {
        public String desc;
        public String btnDesc;
        public Action onClickHandler;
    }

    public class OfficalInfo {
        public string website;
        public string facebook;
        public string twitter;
        public string forum;
    }

    public const string KEY_BGM_VOLUME_OPENED = "BgmVolumeOpened";
    public const string KEY_SOUND_EFFECT_OPENED = "SoundEffectOpened";

    public const string KEY_BGM_VOLUME = "BgmVolume";
    public const string KEY_SOUND_EFFECT_VOLUME = "SoundEffectVolume";

    public const string KEY_BATTLE_DETAIL_LEVEL = "BattleDetailLevel";
    public const string KEY_SCENE_DETAIL_LEVEL = "SceneDetailLevel";

    private OfficalInfo _officalInfo;

    private bool _bgmOpened = true;
    private bool _soundEffectOpened = true;

    /// <summary>
    /// These field defaults hold only until LoadFromPref runs, which falls back to 100 for volumes
    /// that were never saved.
    /// </summary>
    private int _bgmVolume = 45;        // 0 - 100
    private int _soundEffectVolume = 45;    // 0 - 100

    private int _battleDetailLevel = 3;
    private int _sceneDetailLevel = 1;

    public GameSettingMgr() {
    }

    // 背景音乐 是非开启
    public bool BgmOpened {
        get { return _bgmOpened; }
        set {
            _bgmOpened = value;
            // Turning music on picks a track by the current scene. Battle music plays in the city
            // while the player's own city is in battle, and in the battle scene. Otherwise city or
            // map music plays, and no matching scene plays nothing.
            if (_bgmOpened) {
                if (App.SceneMgr.IsInCityScene) {
                    if (App.ProxyMgr.BattleProxy.IsSelfCityInBattle()) // 正在攻城/或者保卫都返回true
                    {
                        App.SoundMgr.PlayBattleBgm();
                    }else {
                        App.SoundMgr.PlayCityBgmAndRandomList();
                    }
                }else if (App.SceneMgr.IsInMapScene) {
                    App.SoundMgr.PlayMapBgmAndRandomList();
                }else if (App.SceneMgr.IsInBattleScene) {
                    App.SoundMgr.PlayBattleBgm();
                }

            }else {
                App.SoundMgr.StopAllBgmAndRandomList();
            }
        }
    }

    // 音效 是非开启
    public bool SoundEffectOpened {
        get { return _soundEffectOpened; }
        set { 
            _soundEffectOpened = value;
            // Turning effects off stops the ones playing; turning them on starts nothing.
            if (!_soundEffectOpened)
                App.SoundMgr.StopAllSoundEffect();
        }
    }

    // 背景音乐 音量
    public int BgmVolume {
        get { return _bgmVolume; }
        set {
            _bgmVolume = value;
            // The 0 to 100 value is scaled to 0 to 1 for the sound manager, so 45 becomes 0.45.
            App.SoundMgr.UpdateAllBgm(_bgmVolume / 100f);
        }
    }

    // 音效 音量
    public int SoundEffectVolume {
        get { return _soundEffectVolume; }
        // The value is only stored; this setter makes no sound manager call.
        set { _soundEffectVolume = value; }
    }

    public int RecommendedBattleDetailLevel {
        get {
            return 3;
        }
    }
    
    // 战斗画面详细程度
    public int BattleDetailLevel {
        get {
            return _battleDetailLevel;
        }
        set {
            _battleDetailLevel = value;
            // Only an existing battle view is refreshed; with none, the new level is just stored.
            if (null != BattleView.Current) {
                BattleView.Current.RefreshPerformanceConfig();
            }
        }
    }

    // 最好的场景细节
    public int RecommendedSceneDetailLevel {
        // Recomputed from the device on every read.
        get { return DeviceCapability.GetDeviceCapability(); }

    }

    // 场景画面详细程度
    public int SceneDetailLevel {
        get {
            return _sceneDetailLevel;
        }
        set {
            _sceneDetailLevel = value;
            if (CityView.Current != null) {
                CityView.Current.UpdateDetailLevel();
            }

            if (CityDecorationMgr.Current != null) {
                CityDecorationMgr.Current.UpdateDetialLevel();
            }
        }
    }

    public void SaveToPref() {
        // Booleans are saved as 1 or 0, and LoadFromPref treats only 1 as true.
        PlayerPrefs.SetInt(KEY_BGM_VOLUME_OPENED, _bgmOpened ? 1 : 0);
        PlayerPrefs.SetInt(KEY_SOUND_EFFECT_OPENED, _soundEffectOpened ? 1 : 0);

        PlayerPrefs.SetInt(KEY_BGM_VOLUME, _bgmVolume);
        PlayerPrefs.SetInt(KEY_SOUND_EFFECT_VOLUME, _soundEffectVolume);

        PlayerPrefs.SetInt(KEY_BATTLE_DETAIL_LEVEL, _battleDetailLevel);
        PlayerPrefs.SetInt(KEY_SCENE_DETAIL_LEVEL, _sceneDetailLevel);
    }

    public void LoadFromPref() {
        _bgmOpened = PlayerPrefs.GetInt(KEY_BGM_VOLUME_OPENED, 1) == 1;
        _soundEffectOpened = PlayerPrefs.GetInt(KEY_SOUND_EFFECT_OPENED, 1) == 1;

        _bgmVolume = PlayerPrefs.GetInt(KEY_BGM_VOLUME, 100);
        _soundEffectVolume = PlayerPrefs.GetInt(KEY_SOUND_EFFECT_VOLUME, 100);

        int deviceCapability = DeviceCapability.GetDeviceCapability();

        // Detail levels that were never saved default to the device capability value.
        _battleDetailLevel = PlayerPrefs.GetInt(KEY_BATTLE_DETAIL_LEVEL, deviceCapability);
        _sceneDetailLevel = PlayerPrefs.GetInt(KEY_SCENE_DETAIL_LEVEL, deviceCapability);

    }

    public OfficalInfo officalInfo {
        get {
            // Loaded on first access and cached in _officalInfo.
            if (_officalInfo == null) {
                LoadOfficalInfo();
            }

            return _officalInfo;
        }
    }

    private void LoadOfficalInfo() {
        // The "OfficalInfo" text asset is deserialized with Json.NET into the four string fields.
        TextAsset ta = App.ResMgr.LoadSync<TextAsset>("OfficalInfo");
        _officalInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<OfficalInfo>(ta.text);
    }

}
