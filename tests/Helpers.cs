using System;
using UnityEngine;
using Xunit;

// The engine stand-in is static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Helpers
{
    /// <summary>
    /// A fresh engine with nothing saved.
    /// </summary>
    public static void Fresh()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        AudioListener.volume = 1;
        UnityEngine.Random.InitState(7);
    }

    /// <summary>
    /// A fresh engine with the host's scenes, started at the menu.
    /// </summary>
    public static void Start()
    {
        Fresh();
        Player.Start();
    }

    /// <summary>
    /// Runs the host's command and fails if it was refused.
    /// </summary>
    public static string Run(string command)
    {
        string screen = Player.Run(command);
        Assert.StartsWith("--", screen);
        return screen;
    }

    public static T Find<T>(string name, int n = 1) => Player.Find(name, n.ToString()).GetComponent<T>();

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>
    /// Adds the component to an inactive object, sets its fields, then activates it, so Awake
    /// sees the fields as a scene would set them.
    /// </summary>
    public static T Make<T>(Action<T> set = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        var component = go.AddComponent<T>();
        set?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    public static Sound Sound(string name, float seconds = 1, bool voice = false, bool mothName = false) =>
        new Sound { name = name, clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false), isVoice = voice, isMothName = mothName };

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.Frame();
        }
    }
}
