/*
 * Shows and hides the inventory canvas by fading its CanvasGroup, toggled by Tab, by Escape while
 * open, or by the bag button. Opening checks WorldChest.activeChestZone: with a chest in range
 * both panels show side by side and chest storage is opened. Without a chest, only the player
 * panel shows, at its stored position. Closing closes chest storage, resets the active chest's
 * status and clears the description. The end of the fade-out hides the chest panel and moves the
 * player panel back. While open, the grid is refreshed every tenth of a second, and the static
 * IsAnyInventoryOpen mirrors the open flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CanvasGroup))]
public class InventoryController : MonoBehaviour
{
    [Header("UI Buttons & Images")]
    [SerializeField] private Button bagButton;
    [SerializeField] private Image bagButtonImage;

    [Header("Sprites")]
    [SerializeField] private Sprite closedBagSprite; 
    [SerializeField] private Sprite openedBagSprite; 

    [Header("Отображение сетки")]
    [SerializeField] private InventoryDisplayUI displayUI;

    [Header("Панели для управления сундуком")]
    [SerializeField] private RectTransform playerInventoryPanel;
    [SerializeField] private RectTransform chestUIPanel;

    [Header("Settings")]
    [SerializeField] private float panelsOffset = 360f; 
    [SerializeField] private float fadeDuration = 0.2f;

    private CanvasGroup canvasGroup;
    private bool isInventoryOpen = false;
    /// <summary>
    /// Kept so a new fade can stop one still running; otherwise two coroutines would write alpha in
    /// the same frames.
    /// </summary>
    private Coroutine fadeCoroutine;

    /// <summary>
    /// Captured in Start, before any toggle moves the panel. It is restored when no chest is shown
    /// and after each fade-out.
    /// </summary>
    private Vector2 playerInventoryOriginalPosition; 

    public static InventoryController Instance { get; private set; }
    public static bool IsAnyInventoryOpen { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else 
        {
            Destroy(gameObject);
            // Returning skips the setup below, so a duplicate never resets the shared static flag.
            return; 
        }

        canvasGroup = GetComponent<CanvasGroup>();
        // Alpha 0 with raycasts and interaction off keeps the hidden canvas from catching clicks
        // before the first toggle.
        canvasGroup.alpha = 0f;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        isInventoryOpen = false;
        IsAnyInventoryOpen = false;

        if (bagButtonImage != null && closedBagSprite != null)
        {
            bagButtonImage.sprite = closedBagSprite;
        }
    }

    /// <summary>
    /// Time since the last grid refresh while open; set back to zero on each refresh.
    /// </summary>
    private float refreshTimer = 0f;

    void Start()
    {
        if (bagButton != null)
        {
            bagButton.onClick.AddListener(ToggleInventory);
        }

        if (playerInventoryPanel != null)
        {
            playerInventoryOriginalPosition = playerInventoryPanel.anchoredPosition;
            playerInventoryPanel.gameObject.SetActive(true);
        }

        if (chestUIPanel != null)
        {
            chestUIPanel.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (Keyboard.current == null) return;

        if (Keyboard.current.tabKey.wasPressedThisFrame)
        {
            ToggleInventory();
        }

        // Escape is only acted on while open, so it can close the inventory but not open it.
        if (Keyboard.current.escapeKey.wasPressedThisFrame && isInventoryOpen)
        {
            ToggleInventory();
        }

        // --- АВТО-ОБНОВЛЕНИЕ КАЖДЫЕ 0.1 СЕКУНДЫ ПРИ ОТКРЫТОЙ КОРЗИНЕ ---
        if (isInventoryOpen)
        {
            refreshTimer += Time.deltaTime;
            // Refreshes about ten times per second instead of every frame, picking up slot changes
            // made elsewhere while open.
            if (refreshTimer >= 0.1f)
            {
                refreshTimer = 0f;
                if (displayUI != null)
                {
                    displayUI.RefreshInventoryUI();
                }
            }
        }
    }

    public void ToggleInventory()
    {
        // Both panels are required; without either, the call returns before the open flag is
        // flipped.
        if (playerInventoryPanel == null || chestUIPanel == null) return;

        isInventoryOpen = !isInventoryOpen;
        IsAnyInventoryOpen = isInventoryOpen;

        if (bagButtonImage != null)
        {
            bagButtonImage.sprite = isInventoryOpen ? openedBagSprite : closedBagSprite;
        }

        if (isInventoryOpen)
        {
            playerInventoryPanel.gameObject.SetActive(true);

            // The chest layout is chosen once per open; a chest zone entered while already open
            // does not rearrange the panels until the next toggle.
            if (WorldChest.activeChestZone != null) 
            {
                chestUIPanel.gameObject.SetActive(true);
                
                playerInventoryPanel.anchoredPosition = new Vector2(-panelsOffset, playerInventoryPanel.anchoredPosition.y);
                chestUIPanel.anchoredPosition = new Vector2(panelsOffset, chestUIPanel.anchoredPosition.y);

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.OpenChestStorage();
                }
            }
            else 
            {
                playerInventoryPanel.anchoredPosition = playerInventoryOriginalPosition;
                chestUIPanel.gameObject.SetActive(false);
            }

            if (displayUI != null)
            {
                displayUI.RefreshInventoryUI();
            }
        }
        else
        {
            // Chest storage is closed on every close, whether or not a chest was in range when the
            // inventory opened.
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.CloseChestStorage();
            }

            if (WorldChest.activeChestZone != null)
            {
                WorldChest.activeChestZone.ForceCloseStatus();
            }

            if (displayUI != null)
            {
                displayUI.ForceClearDescription();
            }
        }

        // Coroutines cannot start on an inactive object, so then the flag flips without a fade and
        // alpha stays as it was.
        if (gameObject.activeInHierarchy)
        {
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
            fadeCoroutine = StartCoroutine(FadeInventory(isInventoryOpen ? 1f : 0f));
        }
    }

    public void CloseInventoryIfOpen()
    {
        if (isInventoryOpen)
        {
            ToggleInventory();
        }
    }

    private IEnumerator FadeInventory(float targetAlpha)
    {
        // Input turns on at the start of a fade-in and off at the start of a fade-out, so a
        // closing inventory stops taking clicks at once.
        canvasGroup.blocksRaycasts = targetAlpha > 0;
        canvasGroup.interactable = targetAlpha > 0;

        float startAlpha = canvasGroup.alpha;
        float time = 0;

        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            // Lerps from the alpha at fade start, so an interrupted fade continues from its
            // current value; Lerp clamps t once time passes fadeDuration.
            canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, time / fadeDuration);
            yield return null;
        }

        canvasGroup.alpha = targetAlpha;

        // Hiding and repositioning wait until the fade-out ends, so the panels do not jump while
        // still visible.
        if (targetAlpha == 0f)
        {
            if (chestUIPanel != null)
            {
                chestUIPanel.gameObject.SetActive(false);
            }
            if (playerInventoryPanel != null)
            {
                playerInventoryPanel.anchoredPosition = playerInventoryOriginalPosition;
            }
        }
    }
}
