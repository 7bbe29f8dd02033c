using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// A player-facing trigger zone that opens the shared chest panel through InventoryController. The
/// static activeChestZone marks which chest the player is standing at, so the inventory knows
/// whether to show the chest panel.
/// </summary>
public class WorldChest : MonoBehaviour
{
    public static WorldChest activeChestZone;
    /// <summary>
    /// Mirrors the inventory's open state only for this chest's button label. ToggleInventory
    /// resets it through ForceCloseStatus when the inventory closes.
    /// </summary>
    private bool isUiOpen = false;

    [Header("UI Подсказка / Кнопка открытия над сундуком")]
    [SerializeField] private GameObject interactionHintUI;

    private void Start()
    {
        if (interactionHintUI != null)
        {
            interactionHintUI.SetActive(false);
        }
    }

    public void ToggleChest()
    {
        if (InventoryController.Instance != null)
        {
            // Flipped before ToggleInventory runs. When that call closes the inventory, it calls
            // ForceCloseStatus, which sets this back to false.
            isUiOpen = !isUiOpen; // Переключаем статус сундука
            InventoryController.Instance.ToggleInventory(); // Открываем/закрываем UI
            UpdateMobileButton(); // Обновляем надпись на кнопке
        }
    }

    // Публичный метод для сброса флага на случай отключения UI
    public void ForceCloseStatus()
    {
        isUiOpen = false;
        UpdateMobileButton();
    }

    private void UpdateMobileButton()
    {
        // Only the chest the player is currently in may change the shared HUD button.
        if (MobileInteractionHUD.Instance != null && activeChestZone == this)
        {
            if (isUiOpen)
            {
                MobileInteractionHUD.Instance.ShowActionButton(ToggleChest, "Закрыть сундук");
            }
            else
            {
                MobileInteractionHUD.Instance.ShowActionButton(ToggleChest, "Открыть сундук");
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            activeChestZone = this;
            
            if (interactionHintUI != null) interactionHintUI.SetActive(true);
            
            UpdateMobileButton(); // Вызываем красивую кнопку "Открыть сундук"
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (activeChestZone == this)
            {
                // Cleared only if it still points here. An overlapping chest that was entered
                // later keeps its claim.
                activeChestZone = null;
            }

            if (interactionHintUI != null) interactionHintUI.SetActive(false);
            
            // The shared button and the inventory stay while an overlapping chest entered later
            // holds the zone.
            if (MobileInteractionHUD.Instance != null && activeChestZone == null)
            {
                MobileInteractionHUD.Instance.HideActionButton(); // Гасим кнопку
            }

            // Leaving the active chest's zone closes the inventory, so the chest panel cannot stay
            // open away from the chest.
            if (InventoryController.Instance != null && activeChestZone == null)
            {
                InventoryController.Instance.CloseInventoryIfOpen();
            }
        }
    }
    
    private void OnDisable()
    {
        if (activeChestZone == this)
        {
            activeChestZone = null;
            if (MobileInteractionHUD.Instance != null) MobileInteractionHUD.Instance.HideActionButton();
        }
    }
}
