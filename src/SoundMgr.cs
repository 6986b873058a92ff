/*
 * Plays named clips by adding one AudioSource per play to this game object and tracking each play
 * in a Sound entry. Names that start with "bgm_" or end with "_ambient" count as background
 * tracks, and all other names count as effects. Playback runs as coroutines on App.TaskMgr, which
 * take the clip from the preloader cache or load it on demand. Update destroys sources that have
 * stopped and then drops entries whose source compares equal to null. A random-list coroutine
 * plays a random name after each interval, measured in server time, until StopRandomListCo raises
 * the stop flag and waits for the loop to exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundMgr : MonoBehaviour
{
    public class Sound
    {
        public string name;
        public AudioSource audioSource;
        public object param;
    }

    List<Sound> _sounds = new List<Sound>();
    bool _randomPlaying;
    bool _randomStoping;
    List<string> _randomList = new List<string>();
    /// <summary>
    /// The bounds of the random interval, in the units of CurrentServerTime.
    /// </summary>
    int _maxRandomInterval = 15;
    int _minRandomInterval = 8;
    /// <summary>
    /// The name of the voice started by PlayVoice. DestroyAudioSource clears it when that voice's
    /// source goes away.
    /// </summary>
    string mCurVoiceName = string.Empty;

    private void Start()
    {
        // Unity needs an AudioListener in the scene before any AudioSource can be heard.
        this.gameObject.AddComponent<AudioListener>();
    }

    private void Update()
    {
        foreach (Sound sound in _sounds)
        {
            if (sound.audioSource != null && sound.audioSource.isPlaying == false)
            {
                DestroyAudioSource(sound);
            }
        }

        // Entries are removed after the loop, because removing them inside the foreach would
        // throw.
        _sounds.RemoveAll(obj => obj.audioSource == null);
    }

    void DestroyAudioSource(Sound sound)
    {
        // Clearing the name here stops PlayVoice and StopVoice from acting on a voice that is
        // already gone.
        if (sound.name == mCurVoiceName)
        {
            mCurVoiceName = string.Empty;
        }

        Go.killAllTweensWithTarget(sound.audioSource);
        NGUITools.Destroy(sound.audioSource);
        // Unload is called once for each destroyed entry, so several plays of the same name unload
        // it several times.
        App.ResMgr.Unload(sound.name, typeof(AudioClip));
    }

    public void PlayRandomList(List<string> soundNames)
    {
        App.TaskMgr.Exec(PlayRandomListCo(soundNames));
    }

    public IEnumerator PlayRandomListCo(List<string> soundNames)
    {
        // Any running loop is stopped first, so only one loop runs and it starts from an empty
        // list.
        yield return StopRandomListCo();

        _randomList.AddRange(soundNames);
        _randomPlaying = true;
        System.Random rand = new System.Random();
        ulong lastPlayTime = 0;
        int nextInterval = 0;
        while (!_randomStoping)
        {
            lastPlayTime = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            // NextDouble is below 1, so the result lies between 8 and 14. For example, 0.5 gives 8
            // + (int)(0.5 * 7) = 8 + 3 = 11.
            nextInterval = _minRandomInterval + (int)(rand.NextDouble() * (_maxRandomInterval - _minRandomInterval));
            // The coroutine waits one frame at a time until server time passes lastPlayTime plus
            // the interval.
            while (App.ProxyMgr.ApplicationProxy.CurrentServerTime < lastPlayTime + (ulong)nextInterval)
            {
                yield return null;
            }
            string soundName = _randomList[rand.Next(_randomList.Count)];
            Play(soundName, null);
        }

        // Clearing this flag is what lets StopRandomListCo finish waiting.
        _randomPlaying = false;
    }

    public IEnumerator StopRandomListCo()
    {
        // When no loop is running, _randomPlaying is false and this returns at once. A running
        // loop checks the flag only after each play, so stopping can take up to one full interval.
        _randomStoping = true;
        while (_randomPlaying)
        {
            yield return null;
        }
        _randomStoping = false;
        _randomList.Clear();
    }


    public void Play(string soundName, bool loop, bool singleInstance, object param = null, float delay = -1f)
    {
        if (!App.GameSettingMgr.SoundEffectOpened)
            return;

        // The setting is a percentage from 0 to 100; for example, 50 gives a volume of 0.5.
        float volume = App.GameSettingMgr.SoundEffectVolume / 100.0f;

        // A delay of zero or below, including the default of -1, starts the play at once.
        if (delay <= 0)
        {
            App.TaskMgr.Exec(PlayCor(soundName, loop, singleInstance, volume, param));
        }
        else
        {
            App.TaskMgr.Exec(new DelayTask(PlayCor(soundName, loop, singleInstance, volume, param), delay));
        }
    }

    public void Play(string soundName, object param = null, float delay = -1f)
    {
        Play(soundName, false, false, param, delay);
    }

    IEnumerator PlayCor(string soundName, bool loop, bool singleInstance, float volume, object param)
    {
        if (singleInstance)
        {
            // Any tracked entry with this name blocks a new play, including one that has stopped
            // but that Update has not yet removed.
            foreach (Sound sound in _sounds)
            {
                if (sound.name == soundName)
                {
                    yield break;
                }
            }
        }

        AudioClip clip = null;
        // The preloader cache is checked first. AssetLoader is used only when there is no
        // preloader or the clip is not cached.
        if (App.preloader == null || !App.preloader.sounds.TryGetValue(soundName, out clip))
        {
            AssetLoader<AudioClip> acloader = new AssetLoader<AudioClip>(soundName);
            yield return acloader.Load();
            clip = acloader.asset;
        }

        // When no clip was found, nothing is played and nothing is tracked.
        if (clip != null)
        {
            if (soundName.StartsWith("bgm_"))
            {
                // The new track is not in _sounds yet, so it survives this call. All "_ambient"
                // tracks are stopped along with the "bgm_" ones.
                StopAllBgm();
            }
            AudioSource audioSouce = this.gameObject.AddComponent<AudioSource>();
            audioSouce.clip = clip;
            audioSouce.loop = loop;
            audioSouce.Play();
            audioSouce.volume = volume;

            Sound s = new Sound();
            s.audioSource = audioSouce;
            s.name = soundName;
            s.param = param;

            _sounds.Add(s);
        }
    }

    public void FadeOut(string soundName)
    {        
        FloatPropertyUpdateAnimation anim = null;
        foreach (Sound sound in _sounds)
        {
            if (null == sound.audioSource)
                continue;

            if (sound.name == soundName)
            {                
                // Only the first live entry with this name is faded. When the fade completes, Stop
                // destroys every entry with that name.
                anim = new FloatPropertyUpdateAnimation(sound.audioSource, 1.0f, 0.0f, "volume", 2.0f);
                anim.completeHandler = () => { Stop(soundName); };
                break;
            }
        }

        if (anim != null)
        {
            App.TaskMgr.Exec(anim.DoAnimation());
        }
    }

    public void Stop(string soundName)
    {
        foreach (Sound sound in _sounds)
        {
            if (null == sound.audioSource)
                continue;

            if (sound.name == soundName)
            {
                // The source is destroyed here, but the entry stays in _sounds until Update
                // removes it.
                DestroyAudioSource(sound);
            }
        }
    }

    public void Stop(Predicate<Sound> pre)
    {
        foreach (Sound sound in _sounds)
        {
            if (null == sound.audioSource)
                continue;

            if (pre(sound))
            {
                DestroyAudioSource(sound);
            }
        }
    }

    public void GetAllSoundsByName(string soundName, List<Sound> list)
    {
        // The caller must pass an empty list, because results are appended to it.
        Utils.Assert(0 == list.Count, string.Empty);

        foreach (Sound sound in _sounds)
        {
            if (null == sound.audioSource)
                continue;

            if (sound.name == soundName)
            {
                list.Add(sound);
            }
        }
    }

    public string CurrentBgm()
    {
        foreach (Sound sound in _sounds)
        {
            // Returns the first background entry in play order. Names ending in "_ambient" do not
            // count here.
            if (sound.name.StartsWith("bgm_"))
                return sound.name;
        }

        return null;
    }

    public bool IsSoundPlaying(string sound_name)
    {
        int cnt = _sounds.Count;
        for (int i = 0; i < cnt; ++i)
        {
            var s = _sounds[i];
            if (s.name == sound_name && s.audioSource != null) return true;
        }
        return false;

    }

    public void StopAllSoundEffect()
    {
        foreach (Sound sound in _sounds)
        {
            // An effect is any name that is neither a "bgm_" track nor an "_ambient" track.
            if (!sound.name.StartsWith("bgm_") &&
                !sound.name.EndsWith("_ambient"))
            {
                DestroyAudioSource(sound);
            }
        }
    }

    public void StopAllBgm()
    {
        foreach (Sound sound in _sounds)
        {
            if (sound.name.StartsWith("bgm_") ||
                sound.name.EndsWith("_ambient"))
            {
                DestroyAudioSource(sound);
            }
        }
    }

    public void UpdateAllBgm(float vol)
    {
        foreach (Sound sound in _sounds)
        {
            if (sound.name.StartsWith("bgm_") ||
                sound.name.EndsWith("_ambient"))
            {
                // The volume is set as passed in, with none of the percentage scaling that Play
                // applies.
                sound.audioSource.volume = vol;
            }
        }
    }

    public void PlayBgm(string bgm)
    {
        if (App.GameSettingMgr.BgmOpened)
            App.TaskMgr.Exec(PlayCor(bgm, true, true, App.GameSettingMgr.BgmVolume / 100.0f, null));
    }

    public void PlayCityBgmAndRandomList()
    {
        PlayBgm("bgm_city");
        PlayBgm("se_city_ambient");
    }

    public void PlayMapBgmAndRandomList()
    {
        PlayBgm("bgm_map");
        PlayBgm("se_map_ambient");
    }

    public void PlayBattleBgm()
    {
        PlayBgm("bgm_battle");
    }

    public void StopAllBgmAndRandomList()
    {
        App.SoundMgr.StopAllBgm();
        App.TaskMgr.Exec(StopRandomListCo());
    }

    public void PlayVoice(string voiceName)
    {
        if (string.IsNullOrEmpty(voiceName))
            return;
        // Only one voice plays at a time, so the previous voice is stopped before the new one
        // starts.
        if (!string.IsNullOrEmpty(mCurVoiceName))
        {
            Stop(mCurVoiceName);
        }
        mCurVoiceName = voiceName;
        // The voice goes through Play, so it is skipped when sound effects are off, even though
        // mCurVoiceName is still set.
        Play(voiceName);
    }

    public void StopVoice()
    {
        if (!string.IsNullOrEmpty(mCurVoiceName))
        {
            Stop(mCurVoiceName);
        }
    }
}
