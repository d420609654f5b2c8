/*
 * Persistent singleton that loads moth data and translations, and starts or stops the game music
 * as scenes load. Awake parses the moth CSV into allMoths, subscribes to sceneLoaded and restores
 * the saved te reo setting. translateToMaori builds its English-to-Maori table from the second CSV
 * on first use. Both CSV files go through the same small parser, which returns rows of cell
 * strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Text;

public class GameManager: MonoBehaviour
{
	public static GameManager instance {get; private set;}
	public Sound gameMusicSound;

    private bool _useTeReo;
    /// <summary>
    /// The setter saves the choice immediately, so the assignment in Awake also writes the value
    /// back.
    /// </summary>
    public bool useTeReo
    {
        get
        {
			return _useTeReo;
        }
        set 
		{
			_useTeReo = value;
			PlayerPrefs.SetInt(TeReoKey, value ? 1 : 0);
        }
    }

    public bool allowQuit {set; get;}
    public bool allowOptions {set; get;}

    private const string TeReoKey = "UseTeReo";

    [Tooltip("Spreadsheet containing all moth information")]
    public TextAsset mothIndexCSV;
    [Tooltip("Spreadsheet containing English to Maori translations")]
    public TextAsset englishMaoriCSV;
    [Tooltip("All of the moth sprites used in the game")]
    public Sprite[] mothSprites;
    [HideInInspector]
    public List<Moth> allMoths;

    // indexes of the various columns of the csv files
    private const int IndexMaoriName = 1;
    private const int IndexColor = 2;
    private const int IndexAssetName = 3;
    private const int IndexLatinName = 4;
    private const int IndexDifficulty = 5;
    private const int IndexMihi = 10;

    private Dictionary<string, string> englishToMaori;

    private void Awake()
    {
        if (instance == null)
        {
            //If not, set instance to this
            instance = this;

            //And prevent it from being destroyed when moving between scenes
            DontDestroyOnLoad(gameObject.transform);

            parseMothIndex();
            SceneManager.sceneLoaded += OnSceneLoaded;

            allowQuit = true;
            allowOptions = true;

            // With no saved value the setting defaults to on.
            useTeReo = (PlayerPrefs.HasKey(TeReoKey) ? PlayerPrefs.GetInt(TeReoKey) : 1) == 1;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Runs the scene handler for the scene already open at start. The isPlaying check keeps a
        // second call for the same scene from restarting the music.
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // don't play music later in the game
        if (scene.name == "WhakapapaScene")
        {
            gameMusicSound.stop();
            return;
        }

        // if nothing set music to the current scene, then play it
        if (!gameMusicSound.isPlaying())
        {
            gameMusicSound.play();
        }
    }

    /// <summary>
    /// Splits CSV text into rows. A cell is recorded only when its closing quote is read, so every
    /// non-empty cell is expected in quotes. Two adjacent commas record an empty cell, quoted
    /// commas and newlines stay in the cell, carriage returns are dropped and rows with no cells
    /// are skipped. For "a",,"b" followed by a newline, the row is a, empty, b.
    /// </summary>
    private List<List<string>> parseCSV(string text)
    {
        List<List<string>> entries = new List<List<string>>();

        List<string> line = new List<string>();
        bool inQuotes = false;
        StringBuilder currentEntry = new StringBuilder();
        char prevChar = '\0';

        foreach (char c in text)
        {
            switch (c)
            {
                case '\"':
                    inQuotes = !inQuotes;
                    if (!inQuotes)
                    {
                        line.Add(currentEntry.ToString());
                        currentEntry.Clear();
                    }
                    break;
                case ',':
                    if (inQuotes)
                    {
                        currentEntry.Append(c);
                    }
                    else
                    {
                        if (prevChar == ',')
                        {
                            line.Add("");
                        }
                    }
                    break;
                case '\n':
                    if (inQuotes)
                    {
                        currentEntry.Append(c);
                    }
                    else
                    {
                        if (line.Count > 0)
                        {
                            entries.Add(line);
                            line = new List<string>();
                        }
                    }
                    break;
                case '\r':
                    break;
                default:
                    currentEntry.Append(c);
                    break;
            }
            prevChar = c;
        }

        // keep the last row when the text doesn't end with a newline
        if (line.Count > 0)
        {
            entries.Add(line);
        }

        return entries;
    }

    /// <summary>
    /// Builds allMoths from the moth CSV, skipping the header row. A row becomes a moth only when
    /// its asset name is non-empty and some sprite's lowercase name starts with it. The text from
    /// the last dot on is cut first, so abc.xyz matches a sprite named abc. A literal /n in the
    /// mihi becomes a line break, and a difficulty that does not parse is stored as 0.
    /// </summary>
    private void parseMothIndex()
    {
        allMoths = new List<Moth>();

        List<List<string>> lines = parseCSV(mothIndexCSV.text);
        int index = 0;

        foreach (List<string> line in lines)
        {
            if (index == 0)
            {
                ++index;
                continue;
            }

            string spriteName = line[IndexAssetName].ToLower();
            string latinName = line[IndexLatinName];
            string maoriName = line[IndexMaoriName];
            string mihi = line[IndexMihi].Replace("/n", "\n");
            int difficulty = 0;
            bool parsedDifficulty = int.TryParse(line[IndexDifficulty], out difficulty);

            if (spriteName != "")
            {
                // csv asset names remove the .png, but we still need to remove the .xyzs that unity includes
                int dotIdx = spriteName.LastIndexOf('.');
                if (dotIdx > 0) {
                    spriteName = spriteName.Substring(0, dotIdx);
                }

                Sprite sprite = System.Array.Find(mothSprites, m => m.name.ToLower().StartsWith(spriteName));
                if (sprite != null)
                {
                    allMoths.Add(new Moth()
                    {
                        spriteName = spriteName,
                        latinName = latinName ?? "",
                        maoriCommonName = maoriName ?? "",
                        difficulty = parsedDifficulty ? difficulty : 0,
                        sprite = sprite,
                        mihi = mihi ?? ""
                    });
                }
            }

            ++index;
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so n stays a valid index while the list
    /// is non-empty.
    /// </summary>
    public Moth getRandomMoth()
    {
        int n = Random.Range(0, allMoths.Count);
        return allMoths[n];
    }

    /// <summary>
    /// Looks the text up trimmed and lowercased, so " Play " finds the key play, and returns the
    /// original text unchanged when nothing matches. Keys come from the first column lowercased and
    /// values from the second; a later duplicate key overwrites an earlier one.
    /// </summary>
    public string translateToMaori(string english)
    {
        if (englishToMaori == null)
        {
            List<List<string>> entries = parseCSV(englishMaoriCSV.text);
            englishToMaori = new Dictionary<string, string>();

            foreach (var entry in entries)
            {
                englishToMaori[entry[0].ToLower()] = entry[1];
            }
        }

        string maori;
        if (englishToMaori.TryGetValue(english.Trim().ToLower(), out maori))
        {
            return maori;
        }

        return english;
    }

    public class Moth
    {
        public string spriteName;
        public string latinName;
        public string maoriCommonName;
        public string mihi;
        public int difficulty;
        public Sprite sprite;
    }
}
