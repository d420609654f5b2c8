using UnityEngine;
using UnityEngine.UI;

public class IndexCard : MonoBehaviour
{
    // must be a sprite index prefab
    public Image cardImage;

    /// <summary>
    /// Hands this card's sprite to the scene's MothIndex, which finds the moth by the sprite's
    /// name.
    /// </summary>
    public void OnClick()
    {
        MothIndex.instance.mothSelected(cardImage.sprite);
    }
}
