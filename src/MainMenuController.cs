/*
 * Switches between the main, credits and settings panels by toggling their active state, and
 * starts or quits the game. PlayGame clears CheckpointManager's static inventory before loading
 * the level, so a new game is not restored from a previous death. Start and BackToMainMenu check
 * every panel for null, while OpenCredits and OpenSettings expect mainMenuPanel and their target
 * panel to be assigned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    [Header("Панели меню (для заготовок)")]
    public GameObject mainMenuPanel;
    public GameObject creditsPanel;
    public GameObject settingsPanel;

    [Header("Настройки сцен")]
    public string gameplaySceneName = "GameLevel";

    void Start()
    {
        // При запуске главное меню видно, остальные панели скрыты
        if (mainMenuPanel != null) mainMenuPanel.SetActive(true);
        if (creditsPanel != null) creditsPanel.SetActive(false);
        if (settingsPanel != null) settingsPanel.SetActive(false);
    }

    // Кнопка "Играть"
    public void PlayGame()
    {
        CheckpointManager.ResetCheckpointData();
        SceneManager.LoadScene(gameplaySceneName);
    }

    // Кнопка в "Титрах" (Создатели)
    public void OpenCredits()
    {
        mainMenuPanel.SetActive(false);
        creditsPanel.SetActive(true);
    }

    // Кнопка в "Настройках" (Опции)
    public void OpenSettings()
    {
        mainMenuPanel.SetActive(false);
        settingsPanel.SetActive(true);
    }

    // Кнопка "Назад" (в любой панели)
    public void BackToMainMenu()
    {
        // Both sub-panels are hidden whichever one was open, so a single Back handler serves every
        // panel.
        mainMenuPanel.SetActive(true);

        if (creditsPanel != null) creditsPanel.SetActive(false);
        if (settingsPanel != null) settingsPanel.SetActive(false);
    }

    // Кнопка "Выход"
    public void QuitGame()
    {
        Debug.Log("Игра закрывается...");
        Application.Quit();
    }
}
