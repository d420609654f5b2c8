/*
 * Runs the options scene. Start loads the language flag and volume into the toggle and slider and
 * translates the scene's active text when te reo is on. The public handlers write changes straight
 * back to GameManager and AudioManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Options : MonoBehaviour
{
    [HideInInspector]
    public Toggle useTeReoToggle;   // toggles between the english and te reo maori UI

    public Slider volumeSlider;

    private void Start()
    {
        useTeReoToggle.isOn = GameManager.instance.useTeReo;

        volumeSlider.value = AudioManager.instance.volume;

        if (GameManager.instance.useTeReo)
        {
            TMPro.TMP_Text[] textMeshComponents;
            textMeshComponents = (TMPro.TMP_Text[])FindObjectsOfType(typeof(TMPro.TMP_Text));

            foreach (TMPro.TMP_Text tmpText in textMeshComponents)
            {
                tmpText.text = GameManager.instance.translateToMaori(tmpText.text);
            }
        }
    }

    public void launchMenu()
    {
        SceneManager.LoadScene("MenuScene");
    }

    public void useTeReo(bool state)
    {
        // Changing the flag does not retranslate the current scene. It takes effect when the next
        // scene's Start runs.
        GameManager.instance.useTeReo = state;
    }

    public void allowQuit(bool state)
    {
        GameManager.instance.allowQuit = state;
    }

    public void allowOptions(bool state)
    {
        GameManager.instance.allowOptions = state;
    }

    public void volumeChanged()
    {
        // Reads the slider directly instead of taking a parameter, so the event can be wired
        // without passing a value.
        AudioManager.instance.volume = volumeSlider.value;
    }
}
