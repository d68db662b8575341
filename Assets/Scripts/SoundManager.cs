/*
 * Keeps one looping AudioSource for music, and makes a short-lived child object with its own
 * AudioSource for each sound effect. Clips are loaded once and cached by path. playingSFX maps
 * each effect name to its latest source so it can be stopped or queried. InitializeBGM reads the
 * saved switches; until it runs, both switches start on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Background music and named effects, with clips loaded from Resources/Sounds. Music and effects
/// follow the saved SettingBGM and SettingSFX switches and SetEnableBGM/SetEnableSFX.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                // AddComponent runs Awake at once, so bgmSource already exists when Instance
                // returns.
                _instance = go.AddComponent<SoundManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    private AudioSource bgmSource;
    private bool isEnableBGM = true;
    private bool isEnableSFX = true;
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    private Dictionary<string, AudioSource> playingSFX = new Dictionary<string, AudioSource>();

    void Awake()
    {
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.loop = true;
    }

    public void InitializeBGM()
    {
        isEnableBGM = Prefs.GetBoolean(PrefsKeys.SettingBGM, true);
        isEnableSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);
    }

    private AudioClip LoadClip(string path)
    {
        if (!clips.ContainsKey(path))
            clips[path] = Resources.Load("Sounds/" + path) as AudioClip;
        return clips[path];
    }

    public void PlayBGM(BGMSound sound)
    {
        // The clip is set even while music is off, so a later SetEnableBGM(true) can play it. For
        // example, bgm_mainlobby loads Sounds/BGM/bgm_mainlobby.
        bgmSource.clip = LoadClip("BGM/" + sound.ToString());
        if (isEnableBGM)
            bgmSource.Play();
    }

    public void StopBGM()
    {
        bgmSource.Stop();
    }

    public bool IsPlayBGM()
    {
        return bgmSource.isPlaying;
    }

    /// <summary>
    /// Turning music off stops it; turning it on plays the last music again.
    /// </summary>
    public void SetEnableBGM(bool enable)
    {
        isEnableBGM = enable;
        if (!enable)
            bgmSource.Stop();
        else if (bgmSource.clip != null && !bgmSource.isPlaying)
            bgmSource.Play();
    }

    public void SetEnableSFX(bool enable)
    {
        isEnableSFX = enable;
        if (!enable)
        {
            // The keys are copied first because StopSFX removes entries from playingSFX while the
            // loop runs.
            foreach (string name in new List<string>(playingSFX.Keys))
                StopSFX(name);
        }
    }

    public bool IsEnableSFX()
    {
        return isEnableSFX;
    }

    public void PreloadSFX(string name)
    {
        LoadClip("SFX/" + name);
    }

    /// <summary>
    /// Plays the named effect after delay seconds; a looping one plays until StopSFX. With
    /// exclusive set, the same effect already playing is stopped first.
    /// </summary>
    public void PlaySFX(string name, float delay = 0f, bool loop = false, bool exclusive = false)
    {
        if (!isEnableSFX)
            return;
        // The stop happens at call time, before any delay has passed.
        if (exclusive)
            StopSFX(name);
        StartCoroutine(StartSFX(name, delay, loop));
    }

    private IEnumerator StartSFX(string name, float delay, bool loop)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        GameObject sfxObject = new GameObject("SFX_" + name);
        sfxObject.transform.parent = transform;
        AudioSource source = sfxObject.AddComponent<AudioSource>();
        source.clip = LoadClip("SFX/" + name);
        source.loop = loop;
        source.Play();
        // A second play of the same name replaces the entry, so StopSFX then reaches only the
        // newest source. The older source still ends on its own.
        playingSFX[name] = source;

        if (!loop)
        {
            // Each effect object lives at least 0.5 seconds, so a 0.2-second clip is freed after
            // 0.5. The entry is removed only if it still points at this source, so a newer play of
            // the same name stays tracked.
            yield return new WaitForSeconds(Mathf.Max(source.clip.length, 0.5f));
            if (playingSFX.ContainsKey(name) && playingSFX[name] == source)
                playingSFX.Remove(name);
            Destroy(sfxObject);
        }
    }

    public bool IsPlaySFX(string name)
    {
        return playingSFX.ContainsKey(name);
    }

    public void StopSFX(string name)
    {
        if (!playingSFX.ContainsKey(name))
            return;
        if (playingSFX[name] != null)
            Destroy(playingSFX[name].gameObject);
        playingSFX.Remove(name);
    }
}
