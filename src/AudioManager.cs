/*
 * Plays Sound objects through a pool of AudioSource components kept by one persistent singleton.
 * play takes a source from getAudioSource, copies the clip settings onto it and records the sound
 * in activeSounds, and stop hands the source back to cachedAudioSources. Finished sounds are
 * reclaimed lazily, only when a new source is needed and the cache is empty. resumeAll and
 * stopAllPaused act only on the sounds that pauseAll gathered into the paused list. The volume
 * setting is saved in PlayerPrefs and applied to the global AudioListener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    List<Sound> activeSounds = new List<Sound>();
    List<AudioSource> cachedAudioSources = new List<AudioSource>();
    /// <summary>
    /// Sounds paused by pauseAll, waiting for resumeAll or stopAllPaused.
    /// </summary>
    List<Sound> paused = new List<Sound>();

    public static AudioManager instance { get; private set; }

    private bool LOG_AUDIO = false;
    private bool LOG_CACHING = false;

    private const string VolumeKey = "Volume";
    private float _vol;
    public float volume 
    {  
        get
        {
            return _vol;
        }
        set
        {
            // Setting the property also sets the listener volume for the whole game and saves it,
            // so the value read in Awake is applied on the next run.
            _vol = value;
			AudioListener.volume = _vol;
			PlayerPrefs.SetFloat(VolumeKey, _vol);
        }
    }

    private void Awake()
    {
        // Only the first instance survives and later copies are destroyed. That first instance
        // applies the saved volume once, or 1 when none is saved.
        if (instance == null)
        {
            //If not, set instance to this
            instance = this;

            //And prevent it from being destroyed when moving between scenes
            DontDestroyOnLoad(gameObject.transform);
            if (PlayerPrefs.HasKey(VolumeKey))
            {
                volume = PlayerPrefs.GetFloat(VolumeKey);
            } 
            else 
            {
                volume = 1;
            }
        }
        else
        {
            //Destroy this, this enforces our singleton pattern so there can only be one AudioMaster
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns a free source in three steps. First it pops the most recently cached one. Failing
    /// that, it sweeps activeSounds from the end, drops entries whose source was destroyed, moves
    /// finished ones into the cache and pops again. Failing that, it creates a new child object
    /// with a fresh AudioSource, which persists across scenes with this object.
    /// </summary>
    private AudioSource getAudioSource()
    {
        AudioSource activeSource = null;

        if (LOG_CACHING)
        {
            Debug.Log(Time.frameCount + " cached:" + cachedAudioSources.Count + " active:" + activeSounds.Count);
        }

        if (cachedAudioSources.Count > 0)
        {
            if (LOG_CACHING)
            {
                Debug.Log(Time.frameCount + " got cached audio");
            }
            activeSource = cachedAudioSources[cachedAudioSources.Count - 1];
            cachedAudioSources.RemoveAt(cachedAudioSources.Count - 1);
        }
        else
        {
            for (int i = (activeSounds.Count - 1); i >= 0; i--)
            {
                Sound snd = activeSounds[i];
                if (snd.audioSource == null)
                {
                    activeSounds.RemoveAt(i);
                    continue;
                }
                if (snd.audioSource.isPlaying)
                {
                    continue;
                }
                cachedAudioSources.Add(snd.audioSource);
                snd.audioSource = null;
				activeSounds.RemoveAt(i);
                if (LOG_CACHING)
                {
                    Debug.Log(Time.frameCount + " freed active audio");
                }
            }
        }

        if (activeSource == null)
        {
            if (cachedAudioSources.Count > 0)
            {
                activeSource = cachedAudioSources[cachedAudioSources.Count - 1];
                cachedAudioSources.RemoveAt(cachedAudioSources.Count - 1);
                if (LOG_CACHING)
                {
                    Debug.Log(Time.frameCount + " got cached audio on second try");
                }
            }
            else
            {
                GameObject gameObj = new GameObject
                {
                    transform = { parent = gameObject.transform },
                    name = "audioSource"
                };
                activeSource = gameObj.AddComponent<AudioSource>();
                if (LOG_CACHING)
                {
                    Debug.Log(Time.frameCount + " created audio source");
                }
            }
        }

        return activeSource;
    }

    /// <summary>
    /// Returns true when s is a voice and another voice is already playing, so voices do not
    /// overlap. Two moth-name voices may play together, and non-voice sounds always pass.
    /// </summary>
    private bool failVoiceCheck(Sound s)
    {
        if (!s.isVoice)
        {
            return false;
        }

        foreach (Sound snd in activeSounds)
        {
            if (snd.isPlaying() && snd.isVoice)
            {
                if (s.isMothName && snd.isMothName)
                {
                    continue;
                }

                if (LOG_AUDIO)
                {
                    Debug.Log("not going to play sound " + s.name + " because another voice " + snd.name + " is already playing at " + Time.time);
                }
                return true;
            }
        }

        return false;
    }

    public void play(Sound sound)
    {
        if (failVoiceCheck(sound)) {
            return;
        }
        // A rejected voice returns before a source is taken, so the pool is untouched. A sound
        // still holding a source from an earlier play gives it back first.
        stop(sound);
        AudioSource source = getAudioSource();
        
        source.clip = sound.clip;
        source.volume = sound.volume;
        source.pitch = sound.pitch;
        source.loop = sound.loop;

        sound.audioSource = source;
        activeSounds.Add(sound);
        
        source.Play();

        if (LOG_AUDIO)
        {
            Debug.Log("AudioManager playing sound " + sound.name + " at " + Time.time);
        }
    }

    /// <summary>
    /// Same as play(Sound), but the given volume and pitch replace the sound's own values for this
    /// playback only.
    /// </summary>
    public void play(Sound sound, float vol, float pitch)
    {
        if (failVoiceCheck(sound))
        {
            return;
        }
        stop(sound);
        AudioSource source = getAudioSource();

        source.clip = sound.clip;
        source.volume = vol;
        source.pitch = pitch;
        source.loop = sound.loop;

        sound.audioSource = source;
        activeSounds.Add(sound);

        source.Play();

        if (LOG_AUDIO)
        {
            Debug.Log("AudioManager playing sound " + sound.name + " at " + Time.time);
        }
    }

    /// <summary>
    /// On a sound with no source the Remove does nothing and nothing is cached. Stopping before
    /// caching keeps a returned source silent.
    /// </summary>
    public void stop(Sound sound)
    {
        if (sound.audioSource != null)
        {
            sound.audioSource.Stop();
        }

        activeSounds.Remove(sound);
        if (sound.audioSource != null)
        {
            cachedAudioSources.Add(sound.audioSource);
        }
        sound.audioSource = null;
    }

    /// <summary>
    /// The delay runs as a coroutine on owner, so it ends if owner is destroyed or disabled first.
    /// WaitForSeconds counts scaled time, so a timeScale of 0 holds it.
    /// </summary>
    public void playSoundInNSeconds(MonoBehaviour owner, Sound s, float delay)
    {
        owner.StartCoroutine(playSoundInNSeconds_AUX(s, delay));
    }

    private IEnumerator playSoundInNSeconds_AUX(Sound s, float n)
    {
        yield return new WaitForSeconds(n);
        s.play();
    }

    public void pauseAll()
    {
        // In this backward pass, playing sounds are paused and remembered, while sounds that
        // already finished give their source back now, so resumeAll touches only the paused ones.
        for (int i = (activeSounds.Count - 1); i >= 0; i--)
        {
            Sound snd = activeSounds[i];
            if (snd.audioSource.isPlaying)
            {
                snd.audioSource.Pause();
                paused.Add(snd);
            }
            else
            {
                cachedAudioSources.Add(activeSounds[i].audioSource);
                snd.audioSource = null;
                activeSounds.RemoveAt(i);
            }
        }
    }

    public void resumeAll()
    {
        foreach (Sound snd in paused)
        {
            snd.audioSource.UnPause();
        }
        paused.Clear();
    }

    public void stopAllPaused()
    {
        // Each sound goes through stop, which returns its source to the cache; the list is cleared
        // afterwards because stop does not touch it.
        foreach (Sound snd in paused)
        {
            stop(snd);
        }
        paused.Clear();
    }
}
