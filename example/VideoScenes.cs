// Does the Unity player's part: builds WhakapapaScene, the video, and AcknowledgementsScene, as
// their scene files would.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

public static partial class Scenes
{
    static void WhakapapaScene()
    {
        var canvas = Canvas("WhakapapaCanvas");
        var whakapapa = canvas.gameObject.AddComponent<Whakapapa>();
        // Centred 40 above the middle and 640 high, the video spans screen y 80 to 720, leaving
        // the strip below for the buttons at canvas y -320, which is screen y 40.
        whakapapa.video = Rect("Video", canvas, 0, 40, 1280, 640, typeof(VideoPlayer)).GetComponent<VideoPlayer>();
        // A 20 s placeholder clip; Player's screen prints its name, time, length and play state.
        whakapapa.video.clip = new VideoClip("whakapapa", 20);
        whakapapa.vcrButtons = new List<UnityEngine.UI.Button>
        {
            Button("Pause", canvas, null, -300, -320, whakapapa.btnPause),
            Button("Play", canvas, null, -100, -320, whakapapa.btnPlay),
            Button("ToStart", canvas, null, 100, -320, whakapapa.btnToStart),
            Button("ToEnd", canvas, null, 300, -320, whakapapa.btnToEnd),
        };
    }

    static void AcknowledgementsScene()
    {
        var canvas = Canvas("AcknowledgementsCanvas");
        var acknowledgements = canvas.gameObject.AddComponent<Acknowledgements>();
        acknowledgements.guideText = Text("Guide", canvas, "Thank you to all who helped make this game.", 0, 250);
        // Both credits share the name Credit, so Player reaches the second with an index, as in
        // Credit 2.
        acknowledgements.slaveText = new List<TMP_Text>
        {
            Text("Credit", canvas, "Moth data: a placeholder sheet of New Zealand moths", 0, 120),
            Text("Credit", canvas, "Te reo Māori: placeholder translations", 0, 60),
        };
        Button("Back", canvas, "Back", 0, -250, acknowledgements.launchMenu);
    }
}
