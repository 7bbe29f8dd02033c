/*
 * StartGame clears CheckpointManager's stored inventory before loading gameplaySceneName, so a new
 * run never restores an earlier inventory. ExitGame calls Application.Quit, which has no effect in
 * the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [Header("Настройки сцен")]
    [Tooltip("Level_1")]
    public string gameplaySceneName = "GameplayScene";

    public void StartGame()
    {
        CheckpointManager.ResetCheckpointData();
        SceneManager.LoadScene(gameplaySceneName);
    }

    public void ExitGame()
    {
        Debug.Log("Выход");
        Application.Quit();
    }
}
