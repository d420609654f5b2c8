/*
 * Plays the sorting game through the host: items fall from above the panel, the cursor pushes them
 * sideways, moths belong on the right and debris on the left, and items lost below cost lives.
 * Open starts the host, clicks Sorting and finds the scene's SortingGame; Items lists every
 * DroppedItem found and NextItem steps single frames until one exists. Push enters an item from
 * one side in three mouse moves, and the size of the last step sets how hard the push is.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Helpers;

public class SortingTests
{
    static SortingGame Open()
    {
        Start();
        Run("click Sorting");
        return (SortingGame)Object.FindObjectsOfType(typeof(SortingGame))[0];
    }

    static DroppedItem[] Items() => Object.FindObjectsOfType(typeof(DroppedItem)).Cast<DroppedItem>().ToArray();

    static DroppedItem NextItem()
    {
        while (Items().Length == 0)
        {
            Engine.Frame();
        }
        return Items()[0];
    }

    /// <summary>
    /// Moves the mouse beside the item, then into it from that side by the given step. The
    /// item's spin is stopped first, so that its rectangle stays 60 wide.
    /// </summary>
    static void Push(DroppedItem item, float direction, float step = 60)
    {
        item.GetComponent<Rigidbody2D>().angularVelocity = 0;
        item.transform.rotation = Quaternion.identity;
        float y = item.transform.position.y;
        // With direction 1 and step 60 on an item at x = 600 the mouse goes to 489.9, then 549.9,
        // then 609.9, the last move crossing into the item; direction -1 mirrors this from the
        // right, and a small step gives a slow push.
        Run($"mouse {item.transform.position.x - direction * (50.1f + step)} {y}");
        float x = item.transform.position.x;
        Run($"mouse {x - direction * 50.1f} {y}");
        Run($"mouse {x - direction * (50.1f - step)} {y}");
        Engine.Frame();
    }

    static string Score => Find<TMP_Text>("Score").text;

    [Fact]
    public void ItemsDropAfterThePauseFromAboveThePanelFasterDownToTheFloorRate()
    {
        var game = Open();
        // No item has dropped 1.9 seconds in.
        Run("wait 1.9");
        Assert.Empty(Items());
        var item = NextItem();
        // Items appear between x 490 and 790, at y 680 to 700, above the panel.
        Assert.InRange(item.transform.position.x, 490, 790);
        Assert.InRange(item.transform.position.y, 680, 700);
        Assert.Contains(item.image.sprite, item.type == DroppedItem.Type.Moth ? game.fallingMoths : game.fallingDebris);

        // With the lives raised and the game reset, a minute of play cannot end in game over.
        game.maxLives = 1000;
        game.resetGame();
        var drops = new SortedSet<float>();
        // 3600 frames is 60 seconds; spawn times go into a sorted set, so an item seen over many
        // frames counts once.
        for (int i = 0; i < 60 * 60; i++)
        {
            Engine.Frame();
            drops.UnionWith(Items().Select(d => d.spawnTime));
        }
        // Gaps between drops start near 2 seconds and shrink to a floor near 0.2, never below
        // 0.19.
        var gaps = drops.Zip(drops.Skip(1), (a, b) => b - a).ToArray();
        Assert.InRange(gaps[0], 1.9f, 2.1f);
        Assert.InRange(gaps.Last(), 0.19f, 0.22f);
        Assert.All(gaps.Skip(1), gap => Assert.True(gap >= 0.19f));
    }

    [Fact]
    public void PushingAnItemMovesItAlongTheCursorWithALouderHitForAFasterPush()
    {
        var game = Open();
        // Every hit sound is set to 0.5 so the level a full push plays at is known.
        foreach (var sound in game.mothHitSounds.sounds.Concat(game.fernHitSounds.sounds))
        {
            sound.volume = 0.5f;
        }
        var item = NextItem();
        // Entering from the right by only 0.2 gives a slow push that still sends the item left
        // faster than 2 units.
        Push(item, -1, 0.2f);
        Assert.True(item.GetComponent<Rigidbody2D>().velocity.x < -2);
        var group = item.type == DroppedItem.Type.Moth ? game.mothHitSounds : game.fernHitSounds;
        // Only one hit sound of the group is playing; its source volume is the soft level.
        float soft = group.sounds.Single(s => s.isPlaying()).audioSource.volume;

        Run("wait 3");
        item = NextItem();
        Push(item, 1);
        Assert.True(item.GetComponent<Rigidbody2D>().velocity.x > 2);
        group = item.type == DroppedItem.Type.Moth ? game.mothHitSounds : game.fernHitSounds;
        float loud = group.sounds.Single(s => s.isPlaying()).audioSource.volume;
        // A full push plays the hit at the sound's own volume.
        Assert.Equal((true, 0.5f), (loud > soft, loud));
    }

    [Fact]
    public void MothsRightAndDebrisLeftScoreAndTheWrongSideLosesAPoint()
    {
        Open();
        // Each row sets the item's type, pushes it to a side and expects the running score and
        // feedback text: moth left loses a point, debris left gains one, moth right gains one and
        // debris right loses one, ending back at 0.
        var sorts = new (DroppedItem.Type type, float side, string score, string text)[]
        {
            (DroppedItem.Type.Moth, -1, "-1", "MinusOne"),
            (DroppedItem.Type.Debris, -1, "0", "PlusOne"),
            (DroppedItem.Type.Moth, 1, "1", "PlusOne"),
            (DroppedItem.Type.Debris, 1, "0", "MinusOne"),
        };
        foreach (var (type, side, score, text) in sorts)
        {
            var item = NextItem();
            item.type = type;
            Push(item, side);
            // Moving the mouse away keeps it from pushing the item again.
            Run("mouse 100 100");
            // Up to 120 frames, 2 seconds, for the item to reach the side and be put away.
            for (int i = 0; i < 120 && item.gameObject.activeSelf; i++)
            {
                Engine.Frame();
            }
            Assert.False(item.gameObject.activeSelf);
            Assert.Equal(score, Score);
            Assert.NotNull(Player.Find(text));
        }
    }

    [Fact]
    public void ThreeItemsBelowThePanelEndTheGameAndOnlyABetterScoreIsSaved()
    {
        var game = Open();
        // By 6.5 seconds one unsorted item has fallen below, so the first health moth is dead.
        Run("wait 6.5");
        Assert.Equal(new[] { "health_moth_dead", "health_moth_live", "health_moth_live" }, game.healthBarMoths.Select(h => h.sprite.name));
        // Five seconds later three are lost: the game is over, items are cleared, and a score of 0
        // saves no high score.
        Run("wait 5");
        Assert.NotNull(Player.Find("GameOver"));
        Assert.NotNull(Player.Find("TryAgain"));
        Assert.Empty(Items());
        Assert.False(PlayerPrefs.HasKey("HighScoreSortingGame"));

        Run("click TryAgain");
        Assert.Null(Player.Find("GameOver"));
        var item = NextItem();
        item.type = DroppedItem.Type.Moth;
        // One moth pushed right scores 1, saved as the high score once that game ends.
        Push(item, 1);
        Run("mouse 100 100");
        Run("wait 12");
        Assert.Equal(1, PlayerPrefs.GetInt("HighScoreSortingGame"));

        Run("click Menu");
        Run("click Sorting");
        // The saved high score shows when the scene opens again, and a later game scoring 0 leaves
        // it at 1.
        Assert.Equal("1", Find<TMP_Text>("HighScore").text);
        Run("wait 12");
        Assert.Equal(1, PlayerPrefs.GetInt("HighScoreSortingGame"));
    }

    [Fact]
    public void SpacePausesDropsAndTheMenuButtonLeavesAndStopsTheAmbience()
    {
        var game = Open();
        var item = NextItem();
        // While paused the item holds still, no more items drop, and the ambience is off.
        Run("key space");
        var at = item.transform.position;
        Run("wait 5");
        Assert.Equal((at, 1), (item.transform.position, Items().Length));
        Assert.False(game.ambientLoopSound.isPlaying());

        Run("key space");
        Run("wait 0.5");
        Assert.True(item.transform.position.y < at.y);
        // Leaving the paused game by Menu restores the time scale and leaves the ambience off;
        // back in the game the music is playing.
        Run("key space");
        Run("click Menu");
        Assert.Equal(("MenuScene", 1f), (Scene, Time.timeScale));
        Assert.False(game.ambientLoopSound.isPlaying());
        Run("click Sorting");
        Run("wait 2");
        Assert.True(GameManager.instance.gameMusicSound.isPlaying());
    }
}
