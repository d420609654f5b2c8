using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// Sprites are created by name only, in the order given, so a test controls which sprite name a
    /// moth matches first; an empty translation text gives a table with no rows.
    /// </summary>
    static GameManager Manager(string mothCsv, string translations = "", params string[] sprites)
    {
        Helpers.Fresh();
        return Helpers.Make<GameManager>(gm =>
        {
            gm.mothIndexCSV = new TextAsset(mothCsv);
            gm.englishMaoriCSV = new TextAsset(translations);
            gm.mothSprites = sprites.Select(s => new Sprite { name = s }).ToArray();
        });
    }

    [Fact]
    public void MothIndexRowsAreReadFromQuotedFields()
    {
        // The header row is skipped, fields are quoted, line endings mix CRLF and LF and the last
        // row has none; the asserts below show an asset name lowercased with its extension
        // dropped, a literal /n in a mihi turned into a line break, a real line break inside
        // quotes kept, a non-numeric difficulty read as 0, and a row whose asset matches no sprite
        // left out.
        string csv = "\"Id\",\"Name\",,\"Asset\",\"Latin\",\"Difficulty\",,,,,\"Mihi\"\r\n"
            + "\"1\",\"Pepe, nui\",\"green\",\"Big_Moth.abc\",\"Magnus\",\"2\",,,,,\"Kia ora/nkoutou\"\r\n"
            + "\"2\",\"Iti\",,\"small_moth\",\"Parvus\",\"hard\",,,,,\"Tēnā\nkoe\"\n"
            + "\"3\",\"Kore\",,\"missing\",\"Nullus\",\"1\",,,,,\"\"";
        // Sprite order matters here: both big_moth_index and big_moth start with big_moth, and
        // big_moth_index comes first.
        var gm = Manager(csv, "", "small_moth", "big_moth_index", "big_moth");

        // Rows keep their CSV order, and the third row, with no sprite starting with missing, is
        // absent.
        Assert.Equal(new[] { "big_moth", "small_moth" }, gm.allMoths.Select(m => m.spriteName));
        var big = gm.allMoths[0];
        Assert.Equal(("Pepe, nui", "Magnus", 2, "Kia ora\nkoutou"), (big.maoriCommonName, big.latinName, big.difficulty, big.mihi));
        // The first sprite that starts with the asset name wins.
        Assert.Equal("big_moth_index", big.sprite.name);
        var small = gm.allMoths[1];
        Assert.Equal((0, "Tēnā\nkoe"), (small.difficulty, small.mihi));
    }

    [Fact]
    public void TranslationIgnoresCaseAndSpacesAndMissesReturnTheText()
    {
        // The moth table is a lone header cell, so only the two translation rows matter.
        var gm = Manager("\"h\"", "\"Menu\",\"Tahua\"\n\"Back\",\"Hoki\"\n");

        // The key is matched after trimming spaces and ignoring case; text with no row comes back
        // exactly as given.
        Assert.Equal("Tahua", gm.translateToMaori("  mENU "));
        Assert.Equal("Hoki", gm.translateToMaori("Back"));
        Assert.Equal("Unknown words", gm.translateToMaori("Unknown words"));
    }

    [Fact]
    public void OnlyOneVoicePlaysButMothNamesMayOverlap()
    {
        Helpers.Fresh();
        var audio = Helpers.Make<AudioManager>();
        // Both two-second clips are voices; the two moth sounds below are voices as well, flagged
        // as moth names.
        Sound first = Helpers.Sound("first", 2, voice: true), second = Helpers.Sound("second", 2, voice: true);
        Sound moth1 = Helpers.Sound("moth1", 2, true, true), moth2 = Helpers.Sound("moth2", 2, true, true);

        first.play();
        second.play();
        Assert.True(first.isPlaying());
        // A voice asked to play while another voice plays is refused and is never given a source.
        Assert.Null(second.audioSource);
        moth1.play();
        // A moth name is refused too while an ordinary voice is playing.
        Assert.Null(moth1.audioSource);

        // 2.1 seconds is 126 frames at 60 a second, long enough for the two-second first clip to
        // end.
        Helpers.Wait(2.1f);
        moth1.play();
        moth2.play();
        second.play();
        // Moth names may play together, but an ordinary voice still waits while they play.
        Assert.True(moth1.isPlaying() && moth2.isPlaying());
        Assert.False(second.isPlaying());
        // A finished sound's source is taken again rather than a new one made.
        Assert.Equal(2, audio.GetComponentsInChildren<AudioSource>().Length);
    }

    [Fact]
    public void PausedSoundsResumeOnceOrAreStopped()
    {
        Helpers.Fresh();
        var audio = Helpers.Make<AudioManager>();
        Sound music = Helpers.Sound("music", 5), effect = Helpers.Sound("effect", 5);
        music.play();
        effect.play();

        // Pausing stops every playing sound and resuming starts those same sounds again.
        audio.pauseAll();
        Assert.False(music.isPlaying() || effect.isPlaying());
        audio.resumeAll();
        Assert.True(music.isPlaying() && effect.isPlaying());

        audio.pauseAll();
        // Stopping the paused sounds empties the set that resumeAll would restart, so the resume
        // after it starts nothing.
        audio.stopAllPaused();
        audio.resumeAll();
        Assert.False(music.isPlaying() || effect.isPlaying());
        // A 0.1-second clip left for 12 frames has ended before the next pause.
        Sound blip = Helpers.Sound("blip", 0.1f);
        blip.play();
        Helpers.Wait(0.2f);
        audio.pauseAll();
        // A sound that had finished by the pause gives its source up, and playing a sound again
        // takes its earlier playback with it, so one stop silences it.
        effect.play();
        Assert.False(blip.isPlaying());
        effect.play();
        effect.stop();
        Assert.DoesNotContain(audio.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void VolumeIsAppliedSavedAndRestored()
    {
        Helpers.Fresh();
        // With nothing saved the manager starts at full volume.
        Assert.Equal(1, Helpers.Make<AudioManager>().volume);
        // Setting the volume goes straight to the listener and is saved under the Volume key.
        AudioManager.instance.volume = 0.25f;
        Assert.Equal((0.25f, 0.25f), (AudioListener.volume, PlayerPrefs.GetFloat("Volume")));

        // Engine.Reset without clearing preferences stands for a restart; the listener is set back
        // to 1 so only the saved value can bring back 0.25.
        Engine.Reset();
        AudioListener.volume = 1;
        Helpers.Make<AudioManager>();
        Assert.Equal((0.25f, 0.25f), (AudioManager.instance.volume, AudioListener.volume));
    }

    /// <summary>
    /// Builds a panel of the given size holding the given number of empty child rects, parented
    /// without keeping world positions, then runs one layout pass so rows, columns and child
    /// positions are ready to read.
    /// </summary>
    static RectTransform Grid(int children, FlexibleGridLayout.FitType fit, int columns, float width, float height)
    {
        Helpers.Fresh();
        var grid = Helpers.Make<FlexibleGridLayout>(g =>
        {
            g.fitType = fit;
            g.columns = columns;
            ((RectTransform)g.transform).sizeDelta = new Vector2(width, height);
        });
        for (int i = 0; i < children; i++)
        {
            new GameObject("child" + i, typeof(RectTransform)).transform.SetParent(grid.transform, false);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)grid.transform);
        return (RectTransform)grid.transform;
    }

    [Fact]
    public void UniformMakesASquareGridFromTheTopLeft()
    {
        // Seven children in Uniform fit give 3 rows and 3 columns, as the square root of 7 is
        // about 2.65, rounded up; cells are 300/3 = 100 wide and 600/3 = 200 tall, and measured
        // from the panel centre the first cell's centre is (-150 + 50, 300 - 100) = (-100, 200),
        // filling row by row so child 3 starts the second row and child 6 the third.
        var panel = Grid(7, FlexibleGridLayout.FitType.Uniform, 0, 300, 600);
        var layout = panel.GetComponent<FlexibleGridLayout>();

        Assert.Equal((3, 3), (layout.rows, layout.columns));
        var first = (RectTransform)panel.GetChild(0);
        Assert.Equal((new Vector3(-100, 200), new Vector2(100, 200)), (first.localPosition, first.sizeDelta));
        Assert.Equal(new Vector3(-100, 0), panel.GetChild(3).localPosition);
        Assert.Equal(new Vector3(-100, -200), panel.GetChild(6).localPosition);
    }

    [Fact]
    public void FixedColumnsAddsTheRowsTheChildrenNeed()
    {
        // Four fixed columns over 12 children need 12/4 = 3 rows, so cells are 100 by 100; child 5
        // sits in row 1, column 1 at (-200 + 100 + 50, 150 - 100 - 50) = (-50, 0) and child 11 in
        // row 2, column 3 at (-200 + 300 + 50, 150 - 200 - 50) = (150, -100).
        var panel = Grid(12, FlexibleGridLayout.FitType.FixedColumns, 4, 400, 300);
        var layout = panel.GetComponent<FlexibleGridLayout>();

        Assert.Equal((3, 4), (layout.rows, layout.columns));
        Assert.Equal(new Vector3(-50, 0), panel.GetChild(5).localPosition);
        Assert.Equal(new Vector3(150, -100), panel.GetChild(11).localPosition);
    }
}
