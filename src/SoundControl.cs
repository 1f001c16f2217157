/*
 * Plays all game audio by adding AudioSource components to the object this script sits on, except
 * PlaySoundGO, which plays on the given object. Clips load synchronously from the Sounds folder,
 * so each callback runs before the Play method returns, and a missing clip plays nothing. One-shot
 * effects go into audioSources, and Update destroys them once they stop. Music and weather loops
 * are kept in BG and WeatherBG, and each is replaced when a new loop starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundControl : MonoBehaviour
{
    private static SoundControl _instance;

    /// <summary>
    /// Found lazily on the object named Scripts, so the first access fails if that object or
    /// component is absent.
    /// </summary>
    public static SoundControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("Scripts").GetComponent<SoundControl>();
            }

            return _instance;
        }
    }

    //播放物体发生的声音
    public void PlaySoundGO(GameObject _gameobject, string s, float _pitch = 1)
    {
        if (GameData.SoundOpen == (int)GameData.OpenOrClose.Close)
        {
            return;
        }
        ResourceManager.LoadRes(UtilTools.StringBuilder(ResourceDefine.Sounds, s), (args) =>
        {
            var audioClip = args[0] as AudioClip;
            AudioSource audioSource = _gameobject.GetOrAddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.clip = audioClip;
            audioSource.volume = 1f;
            audioSource.pitch = _pitch;
            // The sound is fully 3D, with attenuation set between 5 and 20 units. This source is
            // not added to audioSources, so Update never removes it.
            audioSource.spatialBlend = 1;
            audioSource.minDistance = 5;
            audioSource.maxDistance = 20;
            audioSource.Play();



        });
    }

    //播放音效
    public void PlaySound(string s, float _pitch = 1)
    {
        if (GameData.SoundOpen == (int)GameData.OpenOrClose.Close)
        {
            return;
        }
        ResourceManager.LoadRes(UtilTools.StringBuilder(ResourceDefine.Sounds, s), (args) =>
        {
            var audioClip = args[0] as AudioClip;
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSources.Add(audioSource);
            audioSource.clip = audioClip;
            audioSource.volume = 0.5f;
            audioSource.pitch = _pitch;
            audioSource.Play();
        });
    }

    //播放UI声音
    public void PlaySoundUI(string s, float _pitch = 1)
    {
        if (GameData.SoundOpen == (int)GameData.OpenOrClose.Close)
        {
            return;
        }
        // UI sounds are dropped while the main panel's canvas group is fully transparent.
        if (((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).mainCG.alpha == 0)
        {
            return;
        }

        ResourceManager.LoadRes(UtilTools.StringBuilder(ResourceDefine.Sounds, s), (args) =>
        {
            var audioClip = args[0] as AudioClip;
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSources.Add(audioSource);
            audioSource.clip = audioClip;
            audioSource.volume = 0.5f;
            audioSource.pitch = _pitch;
            audioSource.Play();
        });
    }

    //停止音效
    public void StopSound(string s)
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            // Matches by clip asset name, and the next Update pass destroys the stopped sources.
            if (audioSources[i].clip.name.Equals(s))
            {
                audioSources[i].Stop();
            }
        }

    }

    //播放背景音乐
    public void PlaySoundBG(string s, float _pitch = 1)
    {
        // Gated by the music setting, unlike the effects, which use the sound setting.
        if (GameData.MusicOpen == (int)GameData.OpenOrClose.Close)
        {
            return;
        }

        if (BG != null)
        {
            StopBG();
        }
        ResourceManager.LoadRes(UtilTools.StringBuilder(ResourceDefine.Sounds, s), (args) =>
        {
            var audioClip = args[0] as AudioClip;
            BG = gameObject.AddComponent<AudioSource>();
            BG.loop = true;
            BG.clip = audioClip;
            BG.pitch = _pitch;
            BG.Play();
        });
    }

    /// <summary>
    /// Calling with no argument sets the pitch to 0.
    /// </summary>
    public void SetBGPitch(float _pitch = 0)
    {
        if (BG == null)
        {
            return;
        }
        BG.pitch = _pitch;
    }

    public bool IsBGPlaying()
    {
        if (BG == null)
        {
            return false;
        }
        return BG.isPlaying;
    }

    public void StopBG()
    {
        // Destroy takes effect at frame end, after which BG compares equal to null, as IsBGPlaying
        // and SetBGPitch expect.
        Destroy(BG);
    }

    void Update()
    {
        for (int i = audioSources.Count - 1; i >= 0; i--)
        {
            needToDestroy = audioSources[i];

            if (!needToDestroy.isPlaying)
            {
                audioSources.Remove(needToDestroy);
                Destroy(needToDestroy);
            }
        }
    }


    private AudioSource BG;

    List<AudioSource> audioSources = new List<AudioSource>();

    AudioSource needToDestroy;

    AudioSource WeatherBG;
    //播放天气音效
    public void PlaySoundWeatherBG(string s, float _pitch = 1)
    {
        if (GameData.SoundOpen == (int)GameData.OpenOrClose.Close)
        {
            return;
        }

        // Only one weather loop exists at a time, so the old source is destroyed before the new
        // one is added.
        StopWeatherBG();
        ResourceManager.LoadRes(UtilTools.StringBuilder(ResourceDefine.Sounds, s), (args) =>
        {
            var audioClip = args[0] as AudioClip;
            WeatherBG = gameObject.AddComponent<AudioSource>();
            WeatherBG.loop = true;
            WeatherBG.clip = audioClip;
            WeatherBG.pitch = _pitch;
            WeatherBG.Play();
        });
    }
    //停止天气音乐
    public void StopWeatherBG()
    {
        if (WeatherBG != null)
        {
            Destroy(WeatherBG);
        }
    }

}
