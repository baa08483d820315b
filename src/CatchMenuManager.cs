/*
 * Handles pause and menus for the catch scene. PauseController flips isPause and swaps ekranGUI
 * for pauseGUI. Update then sets Time.timeScale from that flag every frame. The other methods
 * reload the scene, load the next scene index, or quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatchMenuManager : MonoBehaviour {

    public bool isPause;
    public GameObject ekranGUI, pauseGUI, retryGUI;
    public Text endText;
	void Start () {
        ekranGUI.SetActive(true);
        pauseGUI.SetActive(false);
	}
	
	/// <summary>
	/// timeScale is rewritten every frame, so any other script's change to it is overridden while
	/// this component runs.
	/// </summary>
	void Update () {
        if (isPause)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
	}

    public void PauseController()
    {
        isPause = !isPause;
        ekranGUI.SetActive(!isPause);
        pauseGUI.SetActive(isPause);
    }

    public void NextLevel()
    {
        Application.LoadLevel(Application.loadedLevel + 1);
    }

    public void Restarter()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    public void Exit()
    {
        Application.Quit();
    }
}
