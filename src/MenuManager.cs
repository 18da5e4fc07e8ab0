/*
 * Handles the two menu actions: starting shows the tutorial UI for five seconds, then loads scene
 * 1 and adds scene 2 on top; exiting quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public Transform tutorialUI;
    public void StartGame()
    {
        StartCoroutine(ToGameScene());
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    IEnumerator ToGameScene()
    {
        tutorialUI.gameObject.SetActive(true);
        yield return new WaitForSeconds(5);

        SceneManager.LoadScene(1);
        SceneManager.LoadScene(2, LoadSceneMode.Additive);
    }
}
