// Does the Unity player's part: turns typed commands into mouse and key input for the engine
// stand-in, runs its frames and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Player
{
    static bool loaded;

    public static void Start()
    {
        Scenes.Register();
        SceneManager.sceneLoaded += (scene, mode) => loaded = true;
        Engine.LoadScene("MenuScene");
        Engine.Frame();
    }

    /// <summary>
    /// Runs one command and returns the screen after it, or one line in its place: what was typed,
    /// or why nothing was done.
    /// </summary>
    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        try
        {
            loaded = false;
            string instead = Act(words[0], words.Skip(1).ToArray());
            if (loaded)
            {
                // A new scene is shown once its objects have started, as in Unity's first frame.
                Engine.Frame();
            }
            return instead == null ? Screen() : instead + "\n";
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return $"can't read: {line}\n";
        }
    }

    static string Act(string command, string[] args)
    {
        switch (command)
        {
            case "show":
                return null;
            case "type":
                return Type(args[0], string.Join(" ", args.Skip(1)));
            case "quit":
                Application.Quit();
                return "";
            case "key":
                if (args[0] != "space")
                {
                    return $"unknown key: {args[0]}";
                }
                Engine.PressKey(KeyCode.Space);
                break;
            case "mouse":
                Engine.mousePosition = new Vector3(Number(args[0]), Number(args[1]));
                break;
            case "wait":
                for (int i = 0; i < Math.Round(Number(args[0]) * 60) && !Engine.quitRequested; i++)
                {
                    Engine.Frame();
                }
                return null;
            case "click":
            case "hover":
            case "leave":
            case "slide":
            case "drag":
                var target = Find(args[0], command == "click" || command == "hover" || command == "leave" ? args.ElementAtOrDefault(1) : null);
                if (target == null)
                {
                    return $"no active object named {args[0]}";
                }
                if (!Use(command, target, args))
                {
                    return $"{args[0]} can't take {command}";
                }
                break;
            default:
                return $"unknown command: {command}";
        }
        Engine.Frame();
        return null;
    }

    static bool Use(string command, GameObject target, string[] args)
    {
        var pointer = new PointerEventData { position = Engine.mousePosition };
        switch (command)
        {
            case "click" when target.GetComponent<Button>() is Button button:
                button.onClick.Invoke();
                return true;
            case "click" when target.GetComponent<Toggle>() is Toggle toggle:
                toggle.isOn = !toggle.isOn;
                return true;
            case "click" when target.GetComponent<IPointerClickHandler>() is IPointerClickHandler clicked:
                clicked.OnPointerClick(pointer);
                return true;
            case "hover" when target.GetComponent<PointerTrigger>() is PointerTrigger trigger:
                trigger.pointerEnter.Invoke();
                return true;
            case "leave" when target.GetComponent<PointerTrigger>() is PointerTrigger trigger:
                trigger.pointerExit.Invoke();
                return true;
            case "slide" when target.GetComponent<Slider>() is Slider slider:
                slider.value = Number(args[1]);
                return true;
            case "drag" when target.GetComponent<IDragHandler>() is IDragHandler dragged:
                pointer.delta = new Vector2(Number(args[1]), Number(args[2]));
                target.GetComponent<IBeginDragHandler>()?.OnBeginDrag(pointer);
                dragged.OnDrag(pointer);
                // Releasing the button sends the click before the end of the drag, as Unity's
                // input module does when one object takes both.
                target.GetComponent<IPointerClickHandler>()?.OnPointerClick(pointer);
                target.GetComponent<IEndDragHandler>()?.OnEndDrag(pointer);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Hands each character to the validator as an input field would: the text so far, with the
    /// caret at its end. The validator edits the text itself.
    /// </summary>
    static string Type(string kind, string typed)
    {
        TMP_InputValidator validator = kind == "digits" ? new TMP_DigitValidator() : kind == "phone" ? new TMP_PhoneNumberValidator() : null;
        if (validator == null)
        {
            return $"unknown validator: {kind}";
        }
        string text = "";
        foreach (char ch in typed)
        {
            int pos = text.Length;
            validator.Validate(ref text, ref pos, ch);
        }
        return $"typed: \"{text}\"";
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// The n-th active object of that name, in hierarchy order; a clone answers to its
    /// original's name too.
    /// </summary>
    public static GameObject Find(string name, string n = null) =>
        Engine.Hierarchy().Where(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)"))
            .Skip((n == null ? 1 : int.Parse(n)) - 1).FirstOrDefault();

    /// <summary>
    /// The scene's name, then each active object that shows something, in hierarchy order.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder($"-- {SceneManager.GetActiveScene().name} --\n");
        foreach (var root in Engine.Hierarchy().Where(g => g.transform.parent == null).ToList())
        {
            Print(root, 0, screen);
        }
        return screen.ToString();
    }

    static void Print(GameObject go, int depth, StringBuilder screen)
    {
        if (!go.activeSelf)
        {
            return;
        }
        var shown = new List<string>();
        if (go.GetComponent<Button>() != null)
        {
            shown.Add("[button]");
        }
        if (go.GetComponent<Toggle>() is Toggle toggle)
        {
            shown.Add(toggle.isOn ? "[x]" : "[ ]");
        }
        if (go.GetComponent<Slider>() is Slider slider)
        {
            shown.Add(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        if (go.GetComponent<Image>() is Image image && (image.sprite != null || image.color.a == 0))
        {
            shown.Add(image.color.a == 0 ? "hidden" : image.sprite.name);
        }
        if (go.GetComponent<TMP_Text>() is TMP_Text text)
        {
            shown.Add("\"" + text.text.Replace("\n", "\n" + new string(' ', depth * 2 + 4)) + "\"");
        }
        // Where the mouse has to go: moving bodies, what can be dragged and what a layout places.
        if (go.GetComponent<Rigidbody2D>() != null || go.GetComponent<IDragHandler>() != null || go.transform.parent?.GetComponent<LayoutGroup>() != null)
        {
            shown.Add("at " + go.transform.position);
        }
        if (go.GetComponent<VideoPlayer>() is VideoPlayer video)
        {
            shown.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.0} of {2:0} s {3}", video.clip.name, video.time, video.clip.length, video.isPlaying ? "playing" : "paused"));
        }
        if (shown.Count > 0)
        {
            screen.Append(' ', depth * 2).Append(go.name).Append(": ").Append(string.Join(" ", shown)).Append('\n');
            depth++;
        }
        foreach (Transform child in go.transform)
        {
            Print(child.gameObject, depth, screen);
        }
    }
}
