// Does the Unity player's part: builds SortingScene, the sorting game, as its scene file would.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void SortingScene()
    {
        var canvas = Canvas("SortingCanvas");
        var game = canvas.gameObject.AddComponent<SortingGame>();
        // The camera is a root object of its own, not a child of the canvas.
        game.gameCamera = new GameObject("Camera").AddComponent<Camera>();

        // The panel runs from x 440 to 840 and from y 100 to the top of the screen.
        game.centrePanel = Rect("CentrePanel", canvas, 0, 50, 400, 620);
        // 60 by 60 at panel y 280 puts its top at 280 + 30 = 310, the panel's top edge, which is
        // screen y 720, the top of the screen.
        var item = Image("Item", game.centrePanel, null, 0, 280, 60, 60);
        // The body lets Engine's physics move the item and report its overlaps; this template is a
        // live child of the panel, not kept under Templates.
        item.gameObject.AddComponent<Rigidbody2D>();
        game.droppedItemTemplate = item.gameObject.AddComponent<DroppedItem>();
        game.droppedItemTemplate.image = item;
        game.droppedItemTemplate.rectTransform = item.rectTransform;
        game.startPositionXOffsetMax = 150;
        game.initialVelocity = 150;
        game.velocityIncreasePerSecond = 2;
        game.fallingMoths = Sprites("Moths").ToList();
        game.fallingDebris = Sprites("Debris").ToList();

        game.glassPane = Rect("GlassPane", canvas, 0, 0, 1280, 720);
        // Both score popups are labels on the full-screen glass pane, centred at first.
        game.plusOneTextTemplate = Text("PlusOne", game.glassPane, "+1", 0, 0).gameObject;
        game.minusOneTextTemplate = Text("MinusOne", game.glassPane, "-1", 0, 0).gameObject;

        Text("ScoreLabel", canvas, "Score", -450, 250);
        game.scoreCountText = Text("Score", canvas, "0", -450, 200);
        game.highScoreLabelText = Text("HighScoreLabel", canvas, "High score", -450, 120);
        game.highScoreCountText = Text("HighScore", canvas, "0", -450, 70);
        game.gameOverText = Text("GameOver", canvas, "Game over", 0, 0);
        game.tryAgainButton = Button("TryAgain", canvas, "Try again", 0, -80, game.resetGame);
        game.mainMenuButton = Button("Menu", canvas, "Menu", 450, -300, game.launchMenu);

        game.maxLives = 3;
        game.mothHeathLive = SpriteNamed("health_moth_live");
        game.mothHeathDead = SpriteNamed("health_moth_dead");
        // Exactly three health images, matching maxLives above, at x 380, 440 and 500: 60 apart
        // and 50 wide.
        game.healthBarMoths = Enumerable.Range(0, 3).Select(i => Image("Health", canvas, game.mothHeathLive, 380 + 60 * i, 300, 50, 50)).ToList();

        game.cursor = Image("Cursor", canvas, null, 0, 0, 40, 40);
        // A body on the cursor makes Engine's physics report each new overlap between it and
        // another body to both sides through OnCollisionEnter2D.
        game.cursor.gameObject.AddComponent<Rigidbody2D>();
        var cursor = game.cursor.gameObject.AddComponent<SortingGameCursor>();
        cursor.sortingGame = game;
        cursor.collisionForceScale = 200;
        cursor.minCollisionForceScale = 2000;

        game.ambientLoopSound = Sound("sorting_ambience", 30, loop: true);
        game.intructionsVox = Sound("sorting_instructions", 4, voice: true);
        game.hiScoreVox = Sound("sorting_high_score", 2, voice: true);
        game.gameOverSound = Sound("game_over", 2);
        game.gameRestartSound = Sound("sorting_restart", 1);
        game.scorePointSound = Sound("score_point", 0.5f);
        game.losePointSound = Sound("lose_point", 0.5f);
        game.fernHitSounds = Group("fernHitSounds", 0.3f, false, "fern_hit_1", "fern_hit_2");
        game.mothHitSounds = Group("mothHitSounds", 0.3f, false, "moth_hit_1", "moth_hit_2");
        // Each group holds two clips built by Sounds; only the encouragement group is flagged as
        // voice.
        game.encouragementVox = Group("encouragementVox", 2, true, "encouragement_1", "encouragement_2");
    }
}
