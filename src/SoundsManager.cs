/*
 * Looks sounds up by name in an inspector-set array and plays each on its own AudioSource, while
 * the music has a separate source; the two Switch methods flip the stored setting, and for music
 * also start or stop playback to match it.
 */
using UnityEngine;

/// <summary>
/// Plays named sounds and the music, each only while switched on. Both switches are kept in
/// PlayerPrefs ("MUSIC", "SOUND"); a missing key counts as on.
/// </summary>
public class SoundsManager : MonoBehaviour
{
    public static SoundsManager manager;

    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioSource source;
    }

    public Sound[] sounds;
    public AudioSource music;

    public bool isMusicON
    {
        get
        {
            return !PlayerPrefs.HasKey("MUSIC") || PlayerPrefs.GetInt("MUSIC") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("MUSIC", value ? 1 : 0);
        }
    }

    public bool isSoundON
    {
        get
        {
            return !PlayerPrefs.HasKey("SOUND") || PlayerPrefs.GetInt("SOUND") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("SOUND", value ? 1 : 0);
        }
    }

    void Awake()
    {
        if (!manager) manager = this;
    }

    Sound FindSound(string name)
    {
        foreach (Sound sound in sounds)
        {
            // The first entry whose name matches exactly, case included, wins; an unknown name
            // gives null, which PlaySound then skips.
            if (sound.name.Equals(name)) return sound;
        }
        return null;
    }

    /// <summary>
    /// Plays at the normal volume.
    /// </summary>
    public void PlaySound(string name)
    {
        PlaySound(name, 1);
    }

    public void PlaySound(string name, float volume)
    {
        Sound sound = FindSound(name);
        if (isSoundON && sound != null)
        {
            // The volume is written to the entry's source before every play, so a later
            // PlaySound(name) sets it back to 1.
            sound.source.volume = volume;
            sound.source.Play();
        }
    }

    public void PlayMusic()
    {
        if (isMusicON)
        {
            music.Play();
        }
    }

    public void StopMusic()
    {
        music.Stop();
    }

    public void SwitchMusic()
    {
        isMusicON = !isMusicON;
        // isMusicON is read again after the write, so the branch follows the value just stored.
        if (isMusicON)
        {
            PlayMusic();
        }
        else
        {
            StopMusic();
        }
    }

    public void SwitchSound()
    {
        isSoundON = !isSoundON;
    }
}
