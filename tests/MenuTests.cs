/*
 * Checks the main menu and options scene through the host: which scene each button opens,
 * quitting, the te reo, volume and button options, and that the game manager and its music carry
 * over scene loads. Every test starts the host fresh at the menu.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Helpers;

public class MenuTests
{
    /// <summary>
    /// Each row names a menu button and the scene it should open.
    /// </summary>
    [Theory]
    [InlineData("Whakapapa", "WhakapapaScene")]
    [InlineData("Sorting", "SortingScene")]
    [InlineData("Pairs", "MothMatchingScene")]
    [InlineData("Index", "MothIndexScene")]
    [InlineData("Acknowledgements", "AcknowledgementsScene")]
    [InlineData("Options", "OptionsScene")]
    public void EachMenuButtonOpensItsScene(string button, string scene)
    {
        Start();
        Run("click " + button);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void QuitStopsTheHost()
    {
        Start();
        Run("click Quit");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void TeReoIsOnByDefaultAndSwitchingItOffLeavesTheNextSceneInEnglish()
    {
        Start();
        Assert.Equal("Ngā Pūrehurehu o Aotearoa", Find<TMP_Text>("Title").text);

        Run("click Options");
        Assert.Equal("Kōwhiringa", Find<TMP_Text>("Title").text);
        // Switching te reo off saves 0 under UseTeReo; the options title already shown stays in te
        // reo, and the menu loaded next is in English.
        Run("click TeReo");
        Run("click Back");
        Assert.Equal("Moths of Aotearoa", Find<TMP_Text>("Title").text);
        Assert.Equal(0, PlayerPrefs.GetInt("UseTeReo"));
    }

    [Fact]
    public void TheVolumeSliderSetsAndSavesTheVolume()
    {
        Start();
        Run("click Options");
        Run("slide Volume 0.4");
        Assert.Equal((0.4f, 0.4f), (AudioListener.volume, PlayerPrefs.GetFloat("Volume")));
    }

    [Fact]
    public void SwitchingAllowQuitAndOptionsOffHidesThoseButtons()
    {
        Start();
        Run("click Options");
        // With both options off the menu drops Quit and Options but still builds the others, such
        // as Pairs.
        Run("click AllowQuit");
        Run("click AllowOptions");
        Run("click Back");
        Assert.Null(Player.Find("Quit"));
        Assert.Null(Player.Find("Options"));
        Assert.NotNull(Player.Find("Pairs"));
    }

    [Fact]
    public void TheMusicStartsWithTheGameAndIsNotRestartedByASceneLoad()
    {
        // What the game prints is captured so the music starts can be counted, and the console is
        // restored in finally even when an assert fails.
        var speaker = new StringWriter();
        var console = Console.Out;
        Console.SetOut(speaker);
        try
        {
            Start();
            var first = GameManager.instance;
            Run("click Options");
            Run("click Back");
            // Reloading the menu keeps the first manager, and no second GameManager object is
            // left.
            Assert.Same(first, GameManager.instance);
            Assert.Single(Engine.Hierarchy(), g => g.name == "GameManager");
            Assert.True(first.gameMusicSound.isPlaying());
        }
        finally
        {
            Console.SetOut(console);
        }
        // Exactly one printed line starts with sound: music, so the music began once.
        Assert.Single(speaker.ToString().Split('\n'), line => line.StartsWith("sound: music"));
    }
}
