/*
 * Runs the main menu. On Start it can translate the scene's text to te reo Māori and shows or
 * hides the quit and options buttons from GameManager flags. Its public methods load other scenes
 * by name or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public Button quitButton;
    public Button optionsButton;

    // Start is called before the first frame update
    public void Start()
    {
        // Only TextMeshPro objects that are active when Start runs are rewritten. Inactive ones
        // and ones created later keep their text.
        if (GameManager.instance.useTeReo)
        {
            TMP_Text[] textMeshComponents;
            textMeshComponents = (TMP_Text[])FindObjectsOfType(typeof(TMP_Text));

            foreach (TMP_Text text in textMeshComponents)
            {
                text.text = GameManager.instance.translateToMaori(text.text);
            }
        }

        quitButton.gameObject.SetActive(GameManager.instance.allowQuit);
        optionsButton.gameObject.SetActive(GameManager.instance.allowOptions);
    }

    /// <summary>
    /// The string passed to LoadScene has to match a scene name in the build settings.
    /// </summary>
    public void launchWhakapapa()
    {
        SceneManager.LoadScene("WhakapapaScene");
    }

    public void launchSortingGame()
    {
        SceneManager.LoadScene("SortingScene");
    }

    public void launchMatchingGame()
    {
        SceneManager.LoadScene("MothMatchingScene");
    }

    public void launchIndex()
    {
        SceneManager.LoadScene("MothIndexScene");
    }

    public void launchAcknowledgements()
    {
        SceneManager.LoadScene("AcknowledgementsScene");
    }

    public void launchOptions()
    {
        SceneManager.LoadScene("OptionsScene");
    }

    public void quit()
    {
        Application.Quit();
    }
}
