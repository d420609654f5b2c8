// Does the Unity player's part: builds MothIndexScene, the moth index, as its scene file would.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void MothIndexScene()
    {
        // The index component sits on its own root object, apart from both canvases, and the
        // buttons below call methods bound to it.
        var index = new GameObject("MothIndex").AddComponent<MothIndex>();
        var indexCanvas = Canvas("IndexCanvas");
        index.indexCanvas = indexCanvas.GetComponent<UnityEngine.UI.Canvas>();
        Text("Title", indexCanvas, "Moth index", 0, 320);
        Button("Menu", indexCanvas, "Menu", 520, 320, index.launchMenu);

        // Four columns of 200 by 200 cards, from the top left at x 240, y 660.
        var content = Rect("Content", indexCanvas, 0, -100, 800, 800, typeof(IndexContentPanel), typeof(FlexibleGridLayout));
        // FixedColumns keeps 4 columns and sets the row count to the card count over 4, rounded
        // up, so each cell is 800 / 4 = 200 wide and 800 / rows tall: 13 to 16 cards give 4 rows
        // of 200, while 6 cards give 2 rows of 400.
        var grid = content.GetComponent<FlexibleGridLayout>();
        grid.fitType = FlexibleGridLayout.FitType.FixedColumns;
        grid.columns = 4;
        index.contentPanel = content.gameObject;
        index.mothImages = Sprites("Index").ToList();

        // The card sits under an inactive Templates holder, so it is never shown or woken, and
        // IndexCard.cardImage points into the card's own hierarchy, so each clone gets its own
        // image.
        var cardImage = Image("IndexCard", Templates(indexCanvas), null, 0, 0, 200, 200);
        cardImage.gameObject.AddComponent<IndexCard>().cardImage = cardImage;
        index.indexCardPrefab = cardImage.gameObject;

        var mothCanvas = Canvas("MothCanvas");
        index.mothCanvas = mothCanvas.GetComponent<UnityEngine.UI.Canvas>();
        index.mothImage = Image("MothImage", mothCanvas, null, -300, 0, 400, 400);
        index.mothImage.gameObject.AddComponent<MothImageScrollable>();
        index.mothCommonName = Text("CommonName", mothCanvas, "", 200, 250);
        index.mothLatinName = Text("LatinName", mothCanvas, "", 200, 190);
        index.mothMihi = Text("Mihi", mothCanvas, "", 200, 50);
        Button("Back", mothCanvas, "Back", 520, 320, index.backToIndex);
        // Hidden after it is filled, so the scroller on the moth image is not woken when the scene
        // loads.
        mothCanvas.gameObject.SetActive(false);
    }
}
