/*
 * Plays the pairs game through the host's commands: board sizes, turning and matching cards, the
 * kiwaha voice lines, winning with saved bests, and pausing. The helpers read the board from the
 * live hierarchy each time: Cards lists active cards in hierarchy order, Pairs keeps those still
 * in play and groups them by face sprite so each group is one pair, and Click turns a card into
 * the 1-based number the host's click Card command takes.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Helpers;

public class MatchingTests
{
    static MothMatchingGame Open()
    {
        Start();
        Run("click Pairs");
        return MothMatchingGame.instance;
    }

    static Card[] Cards() => Engine.Hierarchy().Select(g => g.GetComponent<Card>()).Where(c => c != null && c.gameObject.activeInHierarchy).ToArray();

    /// <summary>
    /// A card leaves play by its back going transparent, so matched cards and the hidden centre
    /// card drop out of the pairs.
    /// </summary>
    static Card[][] Pairs() => Cards().Where(c => c.cardImage.color.a == 1).GroupBy(c => c.spriteImage.sprite).Select(g => g.ToArray()).ToArray();

    static void Click(Card card) => Run($"click Card {System.Array.IndexOf(Cards(), card) + 1}");

    static bool FaceUp(Card card) => card.spriteImage.color.a == 1;

    static string Text(string name) => Find<TMP_Text>(name).text;

    static void Match(Card[] pair)
    {
        Click(pair[0]);
        Click(pair[1]);
    }

    [Fact]
    public void SizesStepFrom2x2To6x5AndOddSizesHideTheCentreCard()
    {
        var game = Open();
        Assert.Equal(16, Cards().Length);
        Assert.Equal((4, 4), (game.cardGridLayout.rows, game.cardGridLayout.columns));

        // From 4 by 4, Smaller steps to 12, 9 and 4 cards and stays at 4; Bigger climbs back
        // through 9 up to 30 and stays there.
        int[] down = { 12, 9, 4, 4 };
        int[] up = { 9, 12, 16, 20, 25, 30, 30 };
        foreach (int count in down)
        {
            Run("click Smaller");
            Assert.Equal(count, Cards().Length);
        }
        foreach (int count in up)
        {
            Run("click Bigger");
            Assert.Equal(count, Cards().Length);
            // Odd boards of 9 and 25 hide the middle card, index 4 or 12, which ignores clicks and
            // leaves 4 or 12 pairs.
            if (count % 2 == 1)
            {
                var centre = Cards()[count / 2];
                Assert.Equal(0, centre.cardImage.color.a);
                Click(centre);
                Assert.False(FaceUp(centre));
                Assert.Equal(count / 2, Pairs().Length);
            }
        }
        // The largest board is 5 rows of 6.
        Assert.Equal((5, 6), (game.cardGridLayout.rows, game.cardGridLayout.columns));
    }

    [Fact]
    public void AMismatchTurnsBackAndAPairLeavesPlayWithItsMothsName()
    {
        var game = Open();
        var pairs = Pairs();
        Click(pairs[0][0]);
        Click(pairs[1][0]);
        // Two cards that differ both turn up and count as one turn.
        Assert.True(FaceUp(pairs[0][0]) && FaceUp(pairs[1][0]));
        Assert.Equal("1", Text("Turns"));
        Run("wait 1.1");
        // After 1.1 seconds the mismatched pair is turned back, and the clock has started.
        Assert.False(FaceUp(pairs[0][0]) || FaceUp(pairs[1][0]));
        Assert.NotEqual("00:00:0", Text("Time"));

        Click(pairs[0][0]);
        // Clicking the card that is already up adds no turn.
        Click(pairs[0][0]);
        Assert.Equal("1", Text("Turns"));
        Click(pairs[0][1]);
        Assert.Equal("2", Text("Turns"));
        // A match plays the moth-name sound named as the card's name field reads.
        Assert.True(game.mothVox.Single(s => s.name == pairs[0][0].nameField.text).isPlaying());
        Run("wait 1.4");
        // 1.4 seconds after the match the card has left play, and clicking it adds no turn.
        Assert.Equal(0, pairs[0][1].cardImage.color.a);
        Click(pairs[0][1]);
        Assert.Equal("2", Text("Turns"));
    }

    [Fact]
    public void AStreakOfMatchesAndACardMismatchedThreeTimesPlayKiwaha()
    {
        var game = Open();
        Run("wait 7.5");
        var pairs = Pairs();
        // Two matches in a row play no kiwaha; the third in a row does.
        Match(pairs[0]);
        Match(pairs[1]);
        Run("wait 2.1");
        Assert.DoesNotContain(game.matchesInARowKiwaha, s => s.isPlaying());
        Match(pairs[2]);
        Run("wait 2.1");
        Assert.Contains(game.matchesInARowKiwaha, s => s.isPlaying());

        Run("wait 2");
        // Card pairs[3][0] is mismatched against a different card three times, with 1.1 seconds
        // each for the cards to turn back; the kiwaha plays only after the third.
        for (int i = 0; i < 3; i++)
        {
            Assert.DoesNotContain(game.clickingCardWithoutMatchKiwaha, s => s.isPlaying());
            Click(pairs[3][0]);
            Click(pairs[4 + i][0]);
            Run("wait 1.1");
        }
        Assert.Contains(game.clickingCardWithoutMatchKiwaha, s => s.isPlaying());
    }

    [Fact]
    public void ClearingTheBoardWinsAndKeepsTheBestsForThatSize()
    {
        Open();
        // Three steps down reach the 2 by 2 board with two pairs.
        for (int i = 0; i < 3; i++)
        {
            Run("click Smaller");
        }
        Assert.Null(Player.Find("YouWon"));
        foreach (var pair in Pairs())
        {
            Match(pair);
        }
        // Once the board is clear the clock stops, so the time shown a second later is unchanged.
        Run("wait 1.5");
        string time = Text("Time");
        Run("wait 1");
        Assert.Equal(time, Text("Time"));
        Assert.NotNull(Player.Find("YouWon"));
        Assert.NotNull(Player.Find("Restart"));
        // Bests are kept per board size under keys ending in rows x columns; two matches in two
        // turns give 2.
        Assert.Equal((2, "2"), (PlayerPrefs.GetInt("BestTurnsMatchingGame2x2"), Text("BestTurns")));
        int bestTime = PlayerPrefs.GetInt("BestTimeMatchingGame2x2");
        Assert.False(PlayerPrefs.HasKey("BestTurnsMatchingGame4x4"));

        Run("click Restart");
        Assert.Null(Player.Find("YouWon"));
        Assert.Equal("2", Text("BestTurns"));
        Run("click Bigger");
        // The 3 by 3 board has no best yet, so no BestTurns text is shown.
        Assert.Null(Player.Find("BestTurns"));
        Run("click Smaller");
        var pairs = Pairs();
        // One mismatch before the two matches makes 3 turns and a longer time, neither better, so
        // both saved bests stay.
        Click(pairs[0][0]);
        Click(pairs[1][0]);
        Run("wait 2");
        Match(pairs[0]);
        Match(pairs[1]);
        Run("wait 1.5");
        Assert.Equal("3", Text("Turns"));
        Assert.Equal((2, bestTime), (PlayerPrefs.GetInt("BestTurnsMatchingGame2x2"), PlayerPrefs.GetInt("BestTimeMatchingGame2x2")));
    }

    [Fact]
    public void SpacePausesClicksAndTheClockAndTheMenuButtonUnpauses()
    {
        var game = Open();
        var pairs = Pairs();
        Click(pairs[0][0]);
        Run("wait 0.3");
        // Space pauses the game by setting the time scale to 0; the clock then holds and a click
        // neither turns a card nor counts a turn.
        Run("key space");
        Assert.Equal(0, Time.timeScale);
        string time = Text("Time");
        Run("wait 1");
        Click(pairs[0][1]);
        Assert.Equal((time, "0"), (Text("Time"), Text("Turns")));
        Assert.False(FaceUp(pairs[0][1]));

        Run("key space");
        Run("wait 0.5");
        Assert.NotEqual(time, Text("Time"));
        // Paused again, the game music is off; the Menu button leaves with the time scale back at
        // 1 and the music playing.
        Run("key space");
        Assert.False(GameManager.instance.gameMusicSound.isPlaying());
        Run("click Menu");
        Assert.Equal(("MenuScene", 1f), (Scene, Time.timeScale));
        Assert.True(GameManager.instance.gameMusicSound.isPlaying());
    }
}
