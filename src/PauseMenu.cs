using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

/// <summary>
/// Escape toggles pause, except while an inventory is open or still fading.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    [Header("UI Панель Паузы")]
    public GameObject pauseMenuPanel;

    [Header("Настройки сцены")]
    public string mainMenuSceneName = "MainMenu";

    [Header("Панель Инвентаря (для проверки конфликтов)")]
    [Tooltip("Перетащи сюда объект [INVENTORY] из Canvas")]
    public GameObject inventoryPanel;

    public bool IsPaused { get; private set; } = false;

    void Start()
    {
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        // timeScale is global and may still be 0 from a paused scene that was left.
        Time.timeScale = 1f;
        IsPaused = false;
    }

    void Update()
    {
        // Проверяем, нажал ли игрок ESC в этом кадре
        if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            // 1. Если инвентарь или ящик уже открыт, ESC не должен открывать паузу
            if (InventoryController.IsAnyInventoryOpen)
            {
                // Escape here belongs to the inventory, which closes on the same key press.
                return;
            }

            // 2. Находим инвентарь игрока и проверяем его прозрачность вручную (на случай, если он только что закрылся)
            if (InventoryController.Instance != null)
            {
                CanvasGroup invGroup = InventoryController.Instance.GetComponent<CanvasGroup>();
                // Covers the frame where the inventory flag is cleared but its fade hasn't ended.
                if (invGroup != null && invGroup.alpha > 0f)
                {
                    return; // Инвентарь еще виден, выходим из метода
                }
            }

            // 3. Если ни один инвентарь не открыт, работаем в штатном режиме паузы
            if (IsPaused)
            {
                ResumeGame();
            }
            else
            {
                PauseGame();
            }
        }
    }

    public void ResumeGame()
    {
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        Time.timeScale = 1f;
        IsPaused = false;
    }

    public void PauseGame()
    {
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(true);
        Time.timeScale = 0f;
        IsPaused = true;
    }

    public void ExitToMenu()
    {
        if (AudioManager.Instance != null)
        {
            // Sounds are stopped first so nothing keeps playing into the menu.
            AudioManager.Instance.StopAllSounds();
        }

        // The reset goes before the load, or the menu would open frozen.
        Time.timeScale = 1f;
        SceneManager.LoadScene(mainMenuSceneName);
    }
}
