/*
 * Holds one clip's playback settings and forwards play and stop to AudioManager, which sets
 * audioSource while the sound holds a pooled source; isPlaying is false without one.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(0.1f, 3f)]
    public float pitch = 1f;
    [HideInInspector]
    public AudioSource audioSource;
    public bool loop;
    public bool isVoice;
    public bool isMothName;

    public void play()
    {
        AudioManager.instance.play(this);
    }

    public void stop()
    {
        AudioManager.instance.stop(this);
    }

    public bool isPlaying()
    {
        if (audioSource == null)
        {
            return false;
        }
        return audioSource.isPlaying;
        
    }
}
