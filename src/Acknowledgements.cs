/*
 * Runs the acknowledgements screen. When te reo is on, Start swaps each active TextMeshPro text
 * for its Maori translation. Space toggles a pause of all audio and game time, and launchMenu
 * returns to the menu scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class Acknowledgements : MonoBehaviour
{
    public TMP_Text guideText;
    public List<TMP_Text> slaveText;
    private bool isPaused;

    // Start is called before the first frame update
    void Start()
    {
        if (GameManager.instance.useTeReo)
        {
            foreach (TMP_Text obj in FindObjectsOfType(typeof(TMP_Text)))
            {
                obj.text = GameManager.instance.translateToMaori(obj.text);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isPaused = !isPaused;
            if (isPaused)
            {
                AudioManager.instance.pauseAll();
                Time.timeScale = 0;
            }
            else
            {
                AudioManager.instance.resumeAll();
                Time.timeScale = 1;
            }
        }
    }

    public void launchMenu()
    {
        // Time.timeScale is global and carries into the next scene, so leaving while paused must
        // stop the paused sounds and restore it before loading.
        if (isPaused)
        {
            AudioManager.instance.stopAllPaused();
            Time.timeScale = 1;
        }
        SceneManager.LoadScene("MenuScene");
    }
}
