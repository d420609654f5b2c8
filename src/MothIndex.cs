/*
 * Runs the moth index scene. Awake replaces the panel's children with one IndexCard per sprite in
 * mothImages, in list order. Selecting a card fills the moth canvas from GameManager's moth data
 * and switches canvases, and backToIndex switches back. Start translates each active text when te
 * reo is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

public class MothIndex : MonoBehaviour
{
    public static MothIndex instance;

    public Canvas indexCanvas;
    public Canvas mothCanvas;

    [Header("Index Canvas Fields")]
    public GameObject indexCardPrefab;
    public GameObject contentPanel;

    [Header("Moth Canvas Fields")]
    public Image mothImage;
    public TMP_Text mothCommonName;
    public TMP_Text mothLatinName;
    public TMP_Text mothMihi;

    [Header("Moths")]
    public List<Sprite> mothImages;

    public void launchMenu()
    {
        SceneManager.LoadScene("MenuScene");
    }

    public void Awake()
    {
        // The static instance is set each time this scene wakes, so cards report to the current
        // index.
        MothIndex.instance = this;
        Transform parent = contentPanel.transform;

        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }

        foreach (Sprite mothImage in mothImages)
        {
            GameObject card = Instantiate(indexCardPrefab, parent);
            card.GetComponent<IndexCard>().cardImage.sprite = mothImage;
            // instantiating a card automatically inserts it at the end of the index
        }
    }

    private void Start()
    {
        // have to show the canvases to modify their elements during runtime
        indexCanvas.gameObject.SetActive(true);
        mothCanvas.gameObject.SetActive(true);

        if (GameManager.instance.useTeReo)
        {
            foreach (TMP_Text obj in FindObjectsOfType(typeof(TMP_Text)))
            {
                obj.text = GameManager.instance.translateToMaori(obj.text);
            }
        }

        // turn back to normal just in case
        indexCanvas.gameObject.SetActive(true);
        mothCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// The name is lowercased and a trailing _index, six characters, is cut, so abc_index gives
    /// abc. That name must equal a moth's spriteName, and the detail image is the mothImages sprite
    /// named abc_index, ignoring case.
    /// </summary>
    public void mothSelected(Sprite selectedMothSprite)
    {
        string spriteName = selectedMothSprite.name.ToLower();

        // remove _index on the end
        if (spriteName.EndsWith("_index")) {
            spriteName = spriteName.Substring(0, spriteName.Length - 6);
        }

        GameManager.Moth moth = GameManager.instance.allMoths.Find(x => x.spriteName == spriteName);
        mothCommonName.text = moth.maoriCommonName;
        mothLatinName.text = moth.latinName;
        mothMihi.text = moth.mihi;

        Sprite mothImage = mothImages.Find(x => x.name.ToLower() == (spriteName + "_index"));
        this.mothImage.sprite = mothImage;
        // Moving the image back to the centre undoes any panning left from the previous moth.
        this.mothImage.transform.localPosition = Vector3.zero;

        indexCanvas.gameObject.SetActive(false);
        mothCanvas.gameObject.SetActive(true);
    }

    public void backToIndex()
    {
        indexCanvas.gameObject.SetActive(true);
        mothCanvas.gameObject.SetActive(false);
    }
}
