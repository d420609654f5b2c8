/*
 * Covers the Whakapapa video scene, the acknowledgements scene and two text validators. Open
 * starts the host and opens the video, returning its player; Shown treats a button as visible when
 * its image is fully opaque. The validator tests call Player.Run directly, since the typed result
 * does not start with the marker Helpers.Run requires.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Helpers;

public class VideoTests
{
    static VideoPlayer Open()
    {
        Start();
        Run("click Whakapapa");
        return Find<VideoPlayer>("Video");
    }

    static bool Shown(string button) => Find<Button>(button).image.color.a == 1;

    [Fact]
    public void TheVideoPlaysWithoutMusicAndItsEndReturnsToTheMenuAndMusic()
    {
        var video = Open();
        Assert.True(video.isPlaying);
        Assert.False(GameManager.instance.gameMusicSound.isPlaying());
        // The video ends between 19.5 and 20.5 seconds, then the menu loads and the music comes
        // back.
        Run("wait 19.5");
        Assert.Equal("WhakapapaScene", Scene);
        Run("wait 1");
        Assert.Equal("MenuScene", Scene);
        Assert.True(GameManager.instance.gameMusicSound.isPlaying());
    }

    [Fact]
    public void ButtonsShowWhenTheMouseMovesFadeFiveSecondsLaterAndIgnoreClicksWhenHidden()
    {
        var video = Open();
        // The buttons start hidden, and a click on hidden Pause does nothing.
        Assert.False(Shown("Pause"));
        Run("click Pause");
        Assert.True(video.isPlaying);

        // Moving the mouse shows the buttons; they are still up at 4.9 seconds and gone by 5.1.
        Run("mouse 300 40");
        Assert.True(Shown("Pause"));
        Run("wait 4.9");
        Assert.True(Shown("Play"));
        Run("wait 0.2");
        Assert.False(Shown("Play"));
        // Hidden ToEnd ignores the click too.
        Run("click ToEnd");
        Assert.Equal("WhakapapaScene", Scene);
    }

    [Fact]
    public void PausingKeepsTheSceneAndTheButtonsAndSpaceControlThePlayer()
    {
        var video = Open();
        Run("mouse 300 40");
        Run("click Pause");
        Run("wait 2");
        Assert.Equal(("WhakapapaScene", false), (Scene, video.isPlaying));
        // ToStart goes to frame 0 without starting playback.
        Run("click ToStart");
        Assert.Equal((0, false), (video.frame, video.isPlaying));
        Run("click Play");
        Run("wait 1");
        Assert.True(video.frame > 0 && video.isPlaying);

        // Space pauses and resumes the player just as the buttons do.
        Run("key space");
        Run("wait 1");
        Assert.Equal(("WhakapapaScene", false), (Scene, video.isPlaying));
        Run("key space");
        Assert.True(video.isPlaying);
        // A fresh mouse move shows the buttons again before ToEnd, which goes straight to the
        // menu.
        Run("mouse 310 40");
        Run("click ToEnd");
        Assert.Equal("MenuScene", Scene);
    }

    [Fact]
    public void AcknowledgementsAreTranslatedSpacePausesSoundAndTimeAndBackReturns()
    {
        Start();
        Run("click Acknowledgements");
        Assert.StartsWith("Ngā mihi nui", Find<TMP_Text>("Guide").text);
        Assert.Equal("Hoki", Find<TMP_Text>("Label").text);

        // Space here stops time and the music, and a second press starts both again.
        Run("key space");
        Assert.Equal((0f, false), (Time.timeScale, GameManager.instance.gameMusicSound.isPlaying()));
        Run("key space");
        Assert.Equal((1f, true), (Time.timeScale, GameManager.instance.gameMusicSound.isPlaying()));
        Run("click Back");
        Assert.Equal("MenuScene", Scene);

        Run("click Acknowledgements");
        // Leaving by Back while paused still restores the time scale and the music.
        Run("key space");
        Run("click Back");
        Assert.Equal(("MenuScene", 1f, true), (Scene, Time.timeScale, GameManager.instance.gameMusicSound.isPlaying()));
    }

    [Fact]
    public void TheDigitValidatorKeepsOnlyDigits()
    {
        Start();
        // Letters are dropped from the typed text.
        Assert.Equal("typed: \"123\"\n", Player.Run("type digits 12a3"));
    }

    [Fact]
    public void ThePhoneValidatorAddsBracketsSpaceAndDashAndRejectsOtherCharacters()
    {
        Start();
        // The digits get brackets, a space and a dash, and the letter is left out.
        Assert.Equal("typed: \"(567) 123-4567\"\n", Player.Run("type phone 567a123 4567"));

        string text = "(56";
        int pos = 3;
        // A rejected character returns the null character and leaves both the text and the caret
        // position as they were.
        Assert.Equal((char)0, new TMPro.TMP_PhoneNumberValidator().Validate(ref text, ref pos, 'x'));
        Assert.Equal(("(56", 3), (text, pos));
    }
}
