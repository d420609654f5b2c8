/*
 * Drives one card of the moth matching game. HideSprite shows the card back and ShowSprite reveals
 * the moth image and name. HideCard makes the card invisible and marks it hidden so it ignores
 * clicks and hover, while ShowCard brings it back face down. Clicks go to
 * MothMatchingGame.instance unless the card is hidden or animating. Hovering fades a glow on the
 * back border through one coroutine at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class Card : MonoBehaviour
{
    [HideInInspector]
    public MothMatchingGame game;
    public Image cardImage;
    public Image spriteImage;

    public Sprite cardBackSprite;
    public Image cardBackBorder;
    public TMP_Text nameField;

    public float glowFadeInScale;
    public float glowFadeOutScale;
    public float glowMax;

    private bool hidden = false;
    private Coroutine fadeCoroutine;

    public bool isAnimating = false;

    private void Awake()
    {
        HideSprite();
    }

    public void HideSprite()
    {
        Color color = spriteImage.color;
        color.a = 0f;
        spriteImage.color = color;
        nameField.gameObject.SetActive(false);
        cardImage.sprite = cardBackSprite;
        cardBackBorder.gameObject.SetActive(true);
    }

    public void ShowSprite()
    {
        Color color = spriteImage.color;
        color.a = 1f;
        spriteImage.color = color;
        nameField.gameObject.SetActive(true);
        cardBackBorder.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (!hidden && !isAnimating)
        {
            MothMatchingGame.instance.CardClicked(this);
        }
    }

    public void HideCard()
    {
        HideSprite();
        Color color = cardImage.color;
        color.a = 0f;
        cardImage.color = color;
        color = cardBackBorder.color;
        color.a = 0f;
        cardBackBorder.color = color;
        hidden = true;
    }

    public void ShowCard()
    {
        HideSprite();
        Color color = cardImage.color;
        color.a = 1f;
        cardImage.color = color;
        hidden = false;
    }

    /// <summary>
    /// game must be assigned before hover events arrive. Enter is ignored while the game is paused
    /// but exit is not, so a glow can still fade out.
    /// </summary>
    public void OnPointerEnter()
    {
        if (hidden || game.isPaused)
        {
            return;
        }

        // Stopping the running fade first keeps two fades from writing the border alpha at once;
        // the new fade starts from the current alpha.
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(fadeBorder(true));

        game.cardHovered(this);
    }

    public void OnPointerExit()
    {
        if (hidden)
        {
            return;
        }

        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(fadeBorder(false));
    }

    /// <summary>
    /// Each frame the alpha moves by deltaTime times the scale. With glowMax 0.5 and
    /// glowFadeInScale 2, a fade from 0 reaches the cap after 0.25 seconds. Fading out ends once
    /// alpha drops below 0, with the shown alpha clamped at 0.
    /// </summary>
    System.Collections.IEnumerator fadeBorder(bool fadeIn)
    {
        Color col = cardBackBorder.color;
        float alpha = cardBackBorder.color.a;

        if (fadeIn)
        {
            while (alpha < glowMax)
            {
                alpha += Time.deltaTime * glowFadeInScale;
                col.a = System.Math.Min(glowMax, alpha);
                cardBackBorder.color = col;
                yield return 0;
            }

            yield break;
        }

        while (alpha >= 0f)
        {
            alpha -= Time.deltaTime * glowFadeOutScale;
            col.a = Mathf.Max(0f, alpha);
            cardBackBorder.color = col;
            yield return 0;
        }
    }
}
