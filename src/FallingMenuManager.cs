/*
 * Handles pause and menus for the falling scene. PauseController flips isPause and shows either
 * ekranGUI or pauseGUI. Update applies the matching Time.timeScale every frame. The remaining
 * methods reload the scene, advance the scene index by one, or quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class FallingMenuManager : MonoBehaviour {

    public bool isPause;
    public GameObject ekranGUI, pauseGUI, retryGUI;
    public Text endText;
	void Start () {
        ekranGUI.SetActive(true);
        pauseGUI.SetActive(false);
	}
	
	/// <summary>
	/// timeScale follows isPause every frame, so a timeScale set elsewhere does not last while this
	/// runs.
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
