using UnityEngine;
using game;

/// <summary>
/// Plays a unit's move, fire and die sounds, loaded as "Sounds/<UID>_<TYPE>", unless the effect
/// option is off. A given source plays the sound so the caller can stop it; otherwise the main
/// camera's source plays it once.
/// </summary>
public static class SoundManager
{
    public enum TYPE
    {
        MOVE,
        FIRE,
        DIE,
    }

    public static void Play(UID uid, TYPE type, AudioSource source = null)
    {
        if (PlayerPrefs.GetInt("OPTION_EFFECT", 1) == 0)
        {
            return;
        }

        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + uid + "_" + type);
        if (source != null)
        {
            source.clip = clip;
            source.Play();
        }
        else
        {
            Camera.main.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }
}
