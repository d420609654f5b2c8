/*
 * Drives the moth index scene through the host's text commands: card order, drag scrolling,
 * opening a moth page from a click and coming back. Open starts the host at the menu, clicks Index
 * and returns the scene's singleton; Cards and MothPageOpen read the cards under the content panel
 * and whether the moth page shows.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Helpers;

public class IndexTests
{
    static MothIndex Open()
    {
        Start();
        Run("click Index");
        return MothIndex.instance;
    }

    static IndexCard[] Cards(MothIndex index) => index.contentPanel.transform.GetComponentsInChildren<IndexCard>();

    static bool MothPageOpen(MothIndex index) => index.mothCanvas.gameObject.activeSelf;

    [Fact]
    public void TheIndexShowsOneCardPerMothImageInListOrder()
    {
        var index = Open();
        Assert.Equal(index.mothImages, Cards(index).Select(c => c.cardImage.sprite));
        Assert.Equal(16, index.mothImages.Count);
        Assert.False(MothPageOpen(index));
    }

    [Fact]
    public void DraggingScrollsUpAndDownOnlyAndTheClickEndingItOpensNothing()
    {
        var index = Open();
        var start = index.contentPanel.transform.position;
        Run("mouse 340 560");
        // The drag asks for 25 across and 40 down, but only the vertical part moves the content,
        // and the click ending the drag opens no page.
        Run("drag Content 25 -40");
        Assert.Equal(start + new Vector3(0, -40), index.contentPanel.transform.position);
        Assert.False(MothPageOpen(index));
    }

    [Fact]
    public void ClickingACardOpensItsMothPageWithThePictureCentredAndDraggable()
    {
        var index = Open();
        var card = Cards(index)[5];
        var at = card.transform.position;
        // A point 90 right and 90 below the card's position falls on that card; a click on the
        // content panel opens whichever card is under the mouse.
        Run($"mouse {at.x + 90} {at.y - 90}");
        Run("click Content");

        Assert.True(MothPageOpen(index));
        Assert.False(index.indexCanvas.gameObject.activeSelf);
        // A card's sprite is named after its moth's sprite name with _index added.
        var moth = GameManager.instance.allMoths.Single(m => m.spriteName + "_index" == card.cardImage.sprite.name);
        Assert.Equal((moth.maoriCommonName, moth.latinName), (index.mothCommonName.text, index.mothLatinName.text));
        Assert.Contains("\n", index.mothMihi.text);
        Assert.Equal(moth.mihi, index.mothMihi.text);
        Assert.Same(card.cardImage.sprite, index.mothImage.sprite);
        Assert.Equal(Vector3.zero, index.mothImage.transform.localPosition);

        Run("drag MothImage 30 -20");
        Assert.Equal(new Vector3(30, -20), index.mothImage.transform.localPosition);
        Run("click Back");
        // Reopening a page puts the dragged picture back at the centre.
        Run("click Content");
        Assert.Equal(Vector3.zero, index.mothImage.transform.localPosition);
    }

    [Fact]
    public void AClickOutsideTheCardsOpensNothing()
    {
        var index = Open();
        // x = 1100 lies beyond the cards, so the click finds no card.
        Run("mouse 1100 400");
        Run("click Content");
        Assert.False(MothPageOpen(index));
    }

    [Fact]
    public void BackReturnsToTheIndexTheLabelsAreTranslatedAndMenuLeaves()
    {
        var index = Open();
        // Te reo is on by default, so the labels come from the translation table.
        Assert.Equal("Rārangi pūrehurehu", Find<TMP_Text>("Title").text);
        Assert.Equal("Tahua", Find<TMP_Text>("Label").text);
        Run("mouse 340 560");
        Run("click Content");
        Assert.Equal("Hoki", Find<TMP_Text>("Label").text);
        Run("click Back");
        Assert.True(index.indexCanvas.gameObject.activeSelf);
        Assert.False(MothPageOpen(index));
        Run("click Menu");
        Assert.Equal("MenuScene", Scene);
    }
}
