// A plain stand-in for the Unity engine, not the engine: audio, video and 2D bodies. Clips are
// blank placeholders with a name and a length; the loudspeaker prints a line for each sound.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>
    /// Plays from Play until the clip's length has passed in unscaled time, unless it loops or is
    /// paused.
    /// </summary>
    public class AudioSource : Component
    {
        bool playing, paused;
        float startTime, pauseTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }

        public bool isPlaying => playing && !paused && (loop || Time.unscaledTime - startTime < clip.length);

        public void Play()
        {
            playing = true;
            paused = false;
            startTime = Time.unscaledTime;
            Console.WriteLine($"sound: {clip.name} at volume {volume * AudioListener.volume:0.##}");
        }

        public void Stop() => playing = paused = false;

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
                pauseTime = Time.unscaledTime;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startTime += Time.unscaledTime - pauseTime;
            }
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    /// <summary>
    /// No gravity and a mass of 1. A force acts for one fixed step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collision2D
    {
        internal Collision2D(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Unused by the game; it only makes the namespace exist.
    /// </summary>
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; }
        public double frameRate => 30;
    }

    /// <summary>
    /// Plays its clip from the start once the scene starts, in real time as Unity's free-running
    /// player does, and stops at the end of the clip.
    /// </summary>
    public class VideoPlayer : MonoBehaviour
    {
        public VideoClip clip { get; set; }
        public double time { get; private set; }
        public bool isPlaying { get; private set; }

        public long frame
        {
            get => (long)(time * clip.frameRate);
            set => time = value / clip.frameRate;
        }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;

        void Start() => Play();

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.unscaledDeltaTime;
            if (time >= clip.length)
            {
                time = clip.length;
                isPlaying = false;
            }
        }
    }
}
