/*
 * Drives the main menu: it swaps the play and quit buttons for a level panel and back. It enables
 * level buttons up to the saved unlock count and loads the chosen level by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneMaster : MonoBehaviour {
    [SerializeField] private GameObject levelsPanel;
    [SerializeField] private GameObject play;
    [SerializeField] private GameObject quit;
    public Button[] buttons;
    public GameObject audi;

    private void Start() {
        // Defaults to 1 when nothing is saved, so on a first run only the first level button is
        // enabled.
        int unLocked = PlayerPrefs.GetInt("unlockedLevel", 1);
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].interactable = false;
        }

        for (int i = 0; i < unLocked; i++) {
            buttons[i].interactable = true;
        }
    }
    public void Play() {
        levelsPanel.SetActive(true);
        play.SetActive(false);
        quit.SetActive(false);
    }

    public void Quit() {
        Application.Quit();
    }

    public void Back() {
        levelsPanel.SetActive(false);
        play.SetActive(true);
        quit.SetActive(true);
    }

    public void LevelLoad(int i) {
        // Keeps the audi object alive through the scene change.
        DontDestroyOnLoad(audi);
        SceneManager.LoadScene(i);
    }
}
