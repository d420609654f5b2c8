// Does the Unity player's part: builds MothMatchingScene, the pairs game, as its scene file would.
using System.Linq;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static void MothMatchingScene()
    {
        var canvas = Canvas("MatchingCanvas");
        var game = canvas.gameObject.AddComponent<MothMatchingGame>();

        game.cardPanel = Rect("Cards", canvas, -200, 0, 600, 600);
        // Left at its default Uniform fit, the grid makes a square big enough for the cards: 12
        // cards give ceil(sqrt(12)) = 4 rows and 4 columns, each 600 / 4 = 150 wide, the template
        // card's size.
        game.cardGridLayout = game.cardPanel.gameObject.AddComponent<FlexibleGridLayout>();
        game.cardTemplate = CardTemplate(canvas);

        game.levelSelectionPanel = Rect("LevelSelection", canvas, 400, 250, 400, 80);
        // These buttons are placed relative to the level panel at 400, 250, so Smaller sits at
        // canvas x 300 and Bigger at x 500.
        Button("Smaller", game.levelSelectionPanel, "Smaller", -100, 0, game.gameSizeDown);
        Button("Bigger", game.levelSelectionPanel, "Bigger", 100, 0, game.gameSizeUp);

        Text("TurnsLabel", canvas, "Turns", 300, 150);
        game.turnCountText = Text("Turns", canvas, "0", 500, 150);
        Text("TimeLabel", canvas, "Time", 300, 90);
        game.timeText = Text("Time", canvas, "00:00:0", 500, 90);
        game.bestTurnsLabel = Text("BestTurnsLabel", canvas, "Best turns", 300, 30);
        game.bestTurnsCount = Text("BestTurns", canvas, "0", 500, 30);
        game.bestTimeLabel = Text("BestTimeLabel", canvas, "Best time", 300, -30);
        game.bestTimeCount = Text("BestTime", canvas, "00:00:0", 500, -30);
        game.youWonText = Text("YouWon", canvas, "You won!", 400, -110);
        game.restartButton = Button("Restart", canvas, "Restart", 300, -200, game.resetGame);
        game.menuButton = Button("Menu", canvas, "Menu", 500, -200, game.launchMenu);

        // The seconds set only the placeholder clip's length: 4 s at 44100 Hz is 176400 mono
        // samples.
        game.intructionsVox = Sound("matching_instructions", 4, voice: true);
        game.hiScoreVox = Sound("matching_high_score", 2, voice: true);
        game.gameRestartSound = Sound("matching_restart", 1);
        game.cardHighlightThump = Sound("card_thump", 0.2f);
        game.cardFlips = Group("cardFlips", 0.3f, false, "card_flip_1", "card_flip_2", "card_flip_3");
        // checkMatch finds a moth's voice by the Māori name on its card.
        game.mothVox = GameManager.instance.allMoths.Select(m => Sound(m.maoriCommonName, 1.5f, voice: true, mothName: true)).ToList();
        // Each call makes a list of two 2 s voice sounds, one per name.
        game.matchesInARowKiwaha = Sounds(2, true, "kiwaha_streak_1", "kiwaha_streak_2");
        game.clickingCardWithoutMatchKiwaha = Sounds(2, true, "kiwaha_mismatch_1", "kiwaha_mismatch_2");
    }

    /// <summary>
    /// A card kept as a template, whose clones each call their own Card.
    /// </summary>
    static RectTransform CardTemplate(Transform canvas)
    {
        // SpriteNamed throws if Art holds no card_back.png; the border, picture and name below are
        // children of the card, so a clone copies them too.
        var image = Image("Card", Templates(canvas), SpriteNamed("card_back"), 0, 0, 150, 150);
        var card = image.gameObject.AddComponent<Card>();
        card.cardImage = image;
        // The back sprite is read off the image, so it is the card_back sprite the card starts
        // with.
        card.cardBackSprite = image.sprite;
        card.cardBackBorder = Image("Border", image.transform, SpriteNamed("card_border"), 0, 0, 150, 150);
        // Fully transparent at first, which Player's screen prints as hidden.
        card.cardBackBorder.color = new Color(1, 1, 1, 0);
        card.spriteImage = Image("Picture", image.transform, null, 0, 0, 130, 130);
        card.nameField = Text("Name", image.transform, "", 0, -60);
        card.glowFadeInScale = 4;
        card.glowFadeOutScale = 4;
        card.glowMax = 1;

        var button = image.gameObject.AddComponent<UnityEngine.UI.Button>();
        button.image = image;
        button.onClick.AddListener(card.OnClick);
        var trigger = image.gameObject.AddComponent<PointerTrigger>();
        // Player's hover and leave commands fire these events on the card.
        trigger.pointerEnter.AddListener(card.OnPointerEnter);
        trigger.pointerExit.AddListener(card.OnPointerExit);
        // Rect always builds a RectTransform, so the cast holds.
        return (RectTransform)image.transform;
    }
}
