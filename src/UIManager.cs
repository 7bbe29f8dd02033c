/*
 * Runs a stack-based pause menu and redraws the HUD every frame. Update filters Escape presses
 * through a once-per-frame guard and inventory checks, then HandleEscape either closes the top
 * menu or opens the pause panel. OpenMenu and CloseTopMenu keep the menu stack, the dark pause
 * container and Time.timeScale in step, so IsPaused simply reports whether any menu is on the
 * stack. UpdateHUD reads item counts and the active light from playerInventory and
 * InventoryManager, then lays out a fill icon for whatever is burning. Only one Instance survives;
 * any later copy destroys its whole GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using TMPro;

public class UIManager : MonoBehaviour
{
    [Header("=== МЕНЮ И ПАУЗА ===")]
    [Tooltip("Общий родитель паузы с темным фоном (PausePanel)")]
    public GameObject pausePanelContainer;
    [Tooltip("Панель с кнопками паузы (PauseMain_Panel)")]
    public GameObject pauseMenuPanel;

    [Header("=== ССЫЛКИ НА СЧЕТЧИКИ HUD ===")]
    public TMP_Text matchesText;
    public TMP_Text fatCandleText;
    public TMP_Text waxCandleText;

    [Header("=== НАСТРОЙКИ ТАЮЩЕЙ ИКОНКИ ===")]
    public Image burningIconImage;
    public GameObject lightUIContainer;

    [Header("Индивидуальные настройки предметов")]
    public LightUI_Settings matchUI;
    public LightUI_Settings fatCandleUI;
    public LightUI_Settings waxCandleUI;

    [Header("Ссылка на систему карманов")]
    public PocketLightSystem playerInventory;

    /// <summary>
    /// Layout for one light's burning icon: width and height become sizeDelta, and positionOffset
    /// is applied as anchoredPosition from centred anchors.
    /// </summary>
    [System.Serializable]
    public struct LightUI_Settings
    {
        public Sprite sprite;
        public float width;
        public float height;
        public Vector2 positionOffset;
    }

    public static UIManager Instance { get; private set; }

    /// <summary>
    /// Pause state comes from the stack rather than timeScale, so nested menus still count as one
    /// pause.
    /// </summary>
    public bool IsPaused => menuStack.Count > 0;
    private Stack<GameObject> menuStack = new Stack<GameObject>();
    public string mainMenuSceneName = "MainMenu";

    // Проверяем, обработали ли мы уже Escape в этом кадре
    private int lastEscapeFrame = -1;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }
    }

    void Start()
    {
        // Time.timeScale is global and persists across scene loads, so it is reset here in case a
        // paused scene was left.
        Time.timeScale = 1f;
        if (pausePanelContainer != null) pausePanelContainer.SetActive(false);
    }

    void Update()
    {
        if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            // 1. Защита от двойного срабатывания в один кадр
            if (Time.frameCount == lastEscapeFrame) return;
            lastEscapeFrame = Time.frameCount;

            // 2. КЛЮЧЕВОЙ ХАК: Проверяем через универсальное свойство IsAnyInventoryOpen
            if (InventoryController.IsAnyInventoryOpen) return;

            // 3. Дополнительная защита: если канвас инвентаря еще виден
            if (InventoryController.Instance != null)
            {
                CanvasGroup cg = InventoryController.Instance.GetComponent<CanvasGroup>();
                // Catches an inventory canvas that is still visible, for example mid-fade, even
                // after the open flag has cleared.
                if (cg != null && cg.alpha > 0) return;
            }

            HandleEscape();
        }

        // Update ignores timeScale, so the HUD keeps refreshing while paused.
        UpdateHUD(); // Интерфейс обновляется каждый кадр
    }

    // --- ЛОГИКА ЭКРАНОВ ---

    public void HandleEscape()
    {
        if (menuStack.Count > 0)
        {
            CloseTopMenu();
        }
        else
        {
            OpenMenu(pauseMenuPanel);
        }
    }

    public void OpenMenu(GameObject menuPanel)
    {
        if (menuPanel == null) return;

        // The first menu starts the pause and shows the backdrop; each deeper menu hides the one
        // beneath it, so only the top panel is ever visible.
        if (menuStack.Count == 0)
        {
            Time.timeScale = 0f;
            if (pausePanelContainer != null) pausePanelContainer.SetActive(true);
        }
        else
        {
            GameObject topMenu = menuStack.Peek();
            if (topMenu != null) topMenu.SetActive(false);
        }

        menuPanel.SetActive(true);
        menuStack.Push(menuPanel);
    }

    public void CloseTopMenu()
    {
        if (menuStack.Count == 0) return;

        // Entries are null-checked because panels may have been destroyed while still on the
        // stack.
        GameObject closingMenu = menuStack.Pop();
        if (closingMenu != null) closingMenu.SetActive(false);

        if (menuStack.Count > 0)
        {
            GameObject previousMenu = menuStack.Peek();
            if (previousMenu != null) previousMenu.SetActive(true);
        }
        else
        {
            if (pausePanelContainer != null) pausePanelContainer.SetActive(false);
            // timeScale is restored only once the last menu closes; closing a submenu returns to
            // its parent without unpausing.
            Time.timeScale = 1f;
        }
    }

    public void ResumeGame()
    {
        // Unwinds every level at once, unlike HandleEscape, which closes one level per press.
        while (menuStack.Count > 0)
        {
            GameObject menu = menuStack.Pop();
            if (menu != null) menu.SetActive(false);
        }
        if (pausePanelContainer != null) pausePanelContainer.SetActive(false);
        Time.timeScale = 1f;
    }

    public void ExitToMenu()
    {
        if (AudioManager.Instance != null) AudioManager.Instance.StopAllSounds();
        Time.timeScale = 1f;
        SceneManager.LoadScene(mainMenuSceneName);
    }

    // --- ОБНОВЛЕНИЕ HUD ---

    private void UpdateHUD()
    {
        if (playerInventory == null) return;

        // Matches are counted by PocketLightSystem itself, while candles are looked up in
        // InventoryManager and shown as 0 when it is absent.
        matchesText.text = $"{playerInventory.matchCount}";

        if (InventoryManager.Instance != null)
        {
            fatCandleText.text = $"{InventoryManager.Instance.GetItemCount(playerInventory.fatCandleItem)}";
            waxCandleText.text = $"{InventoryManager.Instance.GetItemCount(playerInventory.waxCandleItem)}";
        }
        else
        {
            fatCandleText.text = "0";
            waxCandleText.text = "0";
        }

        if (playerInventory.currentLight != PocketLightSystem.LightType.None)
        {
            if (lightUIContainer != null) lightUIContainer.SetActive(true);

            // Defaults to the match settings, so a light type not listed in the switch falls back
            // to the match icon.
            LightUI_Settings activeSettings = matchUI;
            float activeMaxDuration = playerInventory.matchDuration;

            switch (playerInventory.currentLight)
            {
                case PocketLightSystem.LightType.Match:
                    activeSettings = matchUI;
                    activeMaxDuration = playerInventory.matchDuration;
                    break;
                case PocketLightSystem.LightType.FatCandle:
                    activeSettings = fatCandleUI;
                    activeMaxDuration = playerInventory.fatCandleDuration;
                    break;
                case PocketLightSystem.LightType.WaxCandle:
                    activeSettings = waxCandleUI;
                    activeMaxDuration = playerInventory.waxCandleDuration;
                    break;
            }

            if (burningIconImage != null && activeSettings.sprite != null)
            {
                burningIconImage.sprite = activeSettings.sprite;
                // Anchors and pivot are forced to the centre every frame, so positionOffset is
                // always measured from the container's centre.
                burningIconImage.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                burningIconImage.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                burningIconImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                burningIconImage.rectTransform.sizeDelta = new Vector2(activeSettings.width, activeSettings.height);
                burningIconImage.rectTransform.anchoredPosition = activeSettings.positionOffset;

                // Fill is the remaining fraction: 15 seconds left out of a 60-second candle gives
                // 0.25. A zero duration skips the update and leaves the previous fill.
                if (activeMaxDuration > 0)
                {
                    burningIconImage.fillAmount = playerInventory.currentItemLifetime / activeMaxDuration;
                }
            }
        }
        else
        {
            if (lightUIContainer != null) lightUIContainer.SetActive(false);
        }
    }
}
