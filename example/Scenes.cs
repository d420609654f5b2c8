// Does the Unity player's part: builds each scene's objects and sets their fields, as the scene
// files would, and makes the imported assets (blank placeholder sprites and clips, the data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// LoadScene finds builders here by name; a name missing from this table only logs an error and
    /// leaves the current scene up.
    /// </summary>
    public static void Register()
    {
        Engine.scenes["MenuScene"] = MenuScene;
        Engine.scenes["OptionsScene"] = OptionsScene;
        Engine.scenes["MothMatchingScene"] = MothMatchingScene;
        Engine.scenes["SortingScene"] = SortingScene;
        Engine.scenes["MothIndexScene"] = MothIndexScene;
        Engine.scenes["WhakapapaScene"] = WhakapapaScene;
        Engine.scenes["AcknowledgementsScene"] = AcknowledgementsScene;
    }

    static void MenuScene()
    {
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.gameMusicSound = Sound("music", 120, loop: true);
        // Data throws if the file is missing from the Data folder beside the program.
        gameManager.mothIndexCSV = new TextAsset(Data("MothIndex.csv"));
        gameManager.englishMaoriCSV = new TextAsset(Data("EnglishMaori.csv"));
        // Sprites are cached by file name, so the sorting scene's Moths list holds these same
        // Sprite objects.
        gameManager.mothSprites = Sprites("Moths");
        new GameObject("AudioManager").AddComponent<AudioManager>();

        var canvas = Canvas("MenuCanvas");
        var menu = canvas.gameObject.AddComponent<Menu>();
        Text("Title", canvas, "Moths of Aotearoa", 0, 300);
        Button("Whakapapa", canvas, "Whakapapa", 0, 200, menu.launchWhakapapa);
        Button("Sorting", canvas, "Sorting game", 0, 130, menu.launchSortingGame);
        Button("Pairs", canvas, "Pairs game", 0, 60, menu.launchMatchingGame);
        Button("Index", canvas, "Moth index", 0, -10, menu.launchIndex);
        Button("Acknowledgements", canvas, "Acknowledgements", 0, -80, menu.launchAcknowledgements);
        menu.optionsButton = Button("Options", canvas, "Options", 0, -150, menu.launchOptions);
        menu.quitButton = Button("Quit", canvas, "Quit", 0, -220, menu.quit);
    }

    static void OptionsScene()
    {
        var canvas = Canvas("OptionsCanvas");
        var options = canvas.gameObject.AddComponent<Options>();
        Text("Title", canvas, "Options", 0, 300);
        options.useTeReoToggle = Toggle("TeReo", canvas, "Te reo Māori", 150, options.useTeReo);
        Toggle("AllowQuit", canvas, "Allow quit", 80, options.allowQuit);
        Toggle("AllowOptions", canvas, "Allow options", 10, options.allowOptions);
        Text("VolumeLabel", canvas, "Volume", -250, -60);
        options.volumeSlider = Rect("Volume", canvas, 0, -60, 300, 30, typeof(Slider)).GetComponent<Slider>();
        // Set before the listener goes on, so building the scene does not call volumeChanged; the
        // slider's value is dropped, since volumeChanged takes no argument.
        options.volumeSlider.value = 1;
        options.volumeSlider.onValueChanged.AddListener(value => options.volumeChanged());
        Button("Back", canvas, "Back", 0, -200, options.launchMenu);
    }

    // The screen is 1280 by 720 pixels, which are world units; a canvas covers it.
    static RectTransform Canvas(string name) => Rect(name, null, 640, 360, 1280, 720, typeof(Canvas));

    static RectTransform Rect(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        // RectTransform is put first, so it becomes the object's transform; Engine's clone copies
        // every component after the first.
        var rect = (RectTransform)new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray()).transform;
        // False keeps the local values set below as they are; a null parent makes the object a
        // scene root.
        rect.SetParent(parent, false);
        // Positions are relative to the parent's centre: a child at 0, 300 on a canvas at 640, 360
        // sits at 640, 660 on the 1280 by 720 screen.
        rect.localPosition = new Vector3(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// An inactive holder: what is kept under it is never active itself, as a prefab.
    /// </summary>
    static RectTransform Templates(Transform parent)
    {
        // Zero-sized and inactive, so everything kept under it is inactive in the hierarchy: Awake
        // skips it, and Player neither finds nor prints it.
        var holder = Rect("Templates", parent, 0, 0, 0, 0);
        holder.gameObject.SetActive(false);
        return holder;
    }

    static TMP_Text Text(string name, Transform parent, string text, float x, float y)
    {
        // Every label is 300 by 50, centred on x, y.
        var label = Rect(name, parent, x, y, 300, 50, typeof(TMP_Text)).GetComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    static Image Image(string name, Transform parent, Sprite sprite, float x, float y, float width, float height)
    {
        var image = Rect(name, parent, x, y, width, height, typeof(Image)).GetComponent<Image>();
        // A null sprite is allowed; Player's screen lists the image only once it has a sprite or
        // is fully transparent.
        image.sprite = sprite;
        return image;
    }

    static Button Button(string name, Transform parent, string label, float x, float y, UnityAction onClick)
    {
        var button = Rect(name, parent, x, y, 200, 60, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.image = button.GetComponent<Image>();
        button.onClick.AddListener(onClick);
        // A null label leaves the button with no Label child, which is how the video controls are
        // built.
        if (label != null)
        {
            Text("Label", button.transform, label, 0, 0);
        }
        return button;
    }

    static Toggle Toggle(string name, Transform parent, string label, float y, UnityAction<bool> changed)
    {
        // Toggles are centred across the canvas at x 0 and stacked by y alone.
        var toggle = Rect(name, parent, 0, y, 300, 50, typeof(Toggle)).GetComponent<Toggle>();
        // isOn is set before the listener is added, so building a toggle does not call the options
        // method.
        toggle.isOn = true;
        toggle.onValueChanged.AddListener(changed);
        Text("Label", toggle.transform, label, 0, 0);
        return toggle;
    }

    static string Data(string file) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file));

    /// <summary>
    /// Keyed by file name alone, across folders: two PNGs of the same name in different folders
    /// share one Sprite.
    /// </summary>
    static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// One sprite for each placeholder PNG in the folder under Art, named after its file, made
    /// once as Unity imports it once.
    /// </summary>
    static Sprite[] Sprites(string folder) =>
        Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Art", folder), "*.png").OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => Path.GetFileNameWithoutExtension(f))
            .Select(name => sprites.TryGetValue(name, out var s) ? s : sprites[name] = new Sprite { name = name }).ToArray();

    /// <summary>
    /// First throws InvalidOperationException when the Art folder has no PNG of that name.
    /// </summary>
    static Sprite SpriteNamed(string name) => Sprites("").First(s => s.name == name);

    /// <summary>
    /// A Sound on a blank placeholder clip of that many seconds.
    /// </summary>
    static Sound Sound(string name, float seconds, bool voice = false, bool loop = false, bool mothName = false) =>
        new Sound { name = name, clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false), isVoice = voice, loop = loop, isMothName = mothName };

    /// <summary>
    /// Every name gets the same length and voice flag; loop and the moth-name flag stay off.
    /// </summary>
    static List<Sound> Sounds(float seconds, bool voice, params string[] names) => names.Select(n => Sound(n, seconds, voice)).ToList();

    static SoundGroup Group(string name, float seconds, bool voice, params string[] names) =>
        new SoundGroup { name = name, sounds = Sounds(seconds, voice, names) };
}

/// <summary>
/// Sends pointer enter and exit to the methods wired to it in the scene, as an event trigger would.
/// </summary>
public class PointerTrigger : MonoBehaviour
{
    /// <summary>
    /// Created with the component, so builders can add listeners straight after AddComponent, and a
    /// clone gets its own remapped copies.
    /// </summary>
    public UnityEvent pointerEnter = new UnityEvent();
    public UnityEvent pointerExit = new UnityEvent();
}
