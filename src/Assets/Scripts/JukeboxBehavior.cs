/*
 * Keeps the music and sound effect on/off settings in PlayerPrefs. Awake applies any stored off
 * flags, music is muted by zeroing this AudioSource's volume, and effects are muted by zeroing the
 * global AudioListener volume.
 */
using UnityEngine;

/// <summary>
/// Controls the background music and sound effect volumes and remembers them between sessions.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class JukeboxBehavior : MonoBehaviour
{
    const string BGM_KEY = "BGM";
    const string SFX_KEY = "SFX";

    float origVolume;

    void Awake()
    {
        // Keeps the music audible when effects are muted through AudioListener.volume.
        audio.ignoreListenerVolume = true;
        // Saved so that turning music back on restores the starting volume.
        origVolume = audio.volume;
        if (PlayerPrefs.HasKey(BGM_KEY) && PlayerPrefs.GetInt(BGM_KEY) == 0)
        {
            audio.volume = 0;
        }

        if (PlayerPrefs.HasKey(SFX_KEY) && PlayerPrefs.GetInt(SFX_KEY) == 0)
        {
            AudioListener.volume = 0;
        }
    }

    public void EnableMusic(bool enable)
    {
        if (enable)
        {
            audio.volume = origVolume;
            PlayerPrefs.SetInt(BGM_KEY, 1);
        }
        else
        {
            audio.volume = 0;
            PlayerPrefs.SetInt(BGM_KEY, 0);
        }       
    }

    public bool isBgmEnabled()
    {
        return audio.volume != 0;
    }

    public static bool isSfxEnabled()
    {
        return AudioListener.volume != 0;
    }
	
    public void ToggleMusic()
    {
        // Any nonzero volume counts as on, so this mutes it, while zero turns it back on.
        EnableMusic(audio.volume == 0);
    }

    public static void ToggleSfx()
    {
        if (AudioListener.volume == 0)
        {
            AudioListener.volume = 1;
            PlayerPrefs.SetInt(SFX_KEY, 1);
        }
        else
        {
            AudioListener.volume = 0;
            PlayerPrefs.SetInt(SFX_KEY, 0);
        }
    }
}
