/*
 * Plays a full-screen video with on-screen VCR buttons, translating all TMP text at start when te
 * reo is selected. Mouse movement makes the buttons opaque, and five seconds without movement
 * makes them transparent again. Space or the buttons pause and resume playback. Once the video has
 * been seen playing and then stops while not paused, the menu scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class Whakapapa : MonoBehaviour
{
    public VideoPlayer video;
    public List<Button> vcrButtons;

    /// <summary>
    /// This stays false until isPlaying is first seen true, so the scene does not end before
    /// playback has begun.
    /// </summary>
    bool videoStarted;

    Vector3 mousePos = Vector3.zero;
    /// <summary>
    /// Starting at -1 means the five-second timeout has already passed until the mouse is first
    /// seen to move.
    /// </summary>
    float lastMoveTime = -1;

    bool isPaused;

    bool isHidden;

    void Start()
    {
        if (GameManager.instance.useTeReo)
        {
            var allText = FindObjectsOfType(typeof(TMP_Text));
            foreach (TMP_Text text in allText)
            {
                text.text = GameManager.instance.translateToMaori(text.text);
            }
        }
        hideVCR();
    }

    void hideVCR()
    {
        foreach (var btn in vcrButtons)
        {
            var c = btn.image.color;
            c.a = 0;
            btn.image.color = c;
        }
        isHidden = true;
    }

    void showVCR()
    {
        foreach (var btn in vcrButtons)
        {
            var c = btn.image.color;
            c.a = 1;
            btn.image.color = c;
        }
        isHidden = false;
    }

    void Update()
    {
        if (mousePos != Input.mousePosition)
        {
            lastMoveTime = Time.time;
            mousePos = Input.mousePosition;
            showVCR();
        }

        if (lastMoveTime + 5 < Time.time)
        {
            hideVCR();
        }

        //Pause/resume functionality
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isPaused = !isPaused;
            if (isPaused)
            {
                video.Pause();
            }
            else
            {
                video.Play();
            }
        }

        if (video.isPlaying)
        {
            videoStarted = true;
        }
        else
        {
            if (!isPaused && videoStarted)
            {
                endScene();
            }
        }
    }

    public void btnPause()
    {
        // Hidden buttons are only transparent, not disabled, so clicks are ignored while they
        // cannot be seen.
        if (isHidden) return;
        isPaused = true;
        video.Pause();
    }
    public void btnPlay()
    {
        if (isHidden) return;
        isPaused = false;
        video.Play();
    }
    public void btnToStart()
    {
        if (isHidden) return;
        // This rewinds without changing isPaused, so a paused video stays paused at its first
        // frame.
        video.frame = 0;
    }
    public void btnToEnd()
    {
        if (isHidden) return;
        endScene();
    }

    void endScene()
    {
        SceneManager.LoadScene("MenuScene");
    }
}
