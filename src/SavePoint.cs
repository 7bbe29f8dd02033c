/*
 * A bed save point that the player repairs with one tallow item and one rope item, after which it
 * lights a lantern and offers resting and crafting. Trigger enter and exit with the "Player" tag
 * track whether the player is in range and show the matching world prompt, world buttons and
 * mobile HUD action. In range, E repairs the bed while it is inactive; once it is active, E rests
 * and Z opens crafting. TryActivateSavePoint consumes the items only when both are present, then
 * switches the prompts to the active state. Resting shows a message through PlayerThoughts.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SavePoint : MonoBehaviour
{
    [Header("Настройки Активации")]
    public GameObject oilLanternLight;

    [Tooltip("Перетащи сюда объект Bed_Craft_Button из нового WorldCanvas")]
    public GameObject worldActionButtonsCanvas;

    [Tooltip("Перетащи сюда текст Repair_Prompt_TMP")]
    public GameObject repairPromptUI;

    [Header("Ресурсы для починки")]
    public ItemData tallowItem;
    public ItemData ropeItem;

    [Header("Состояние")]
    public bool isActivated = false;
    /// <summary>
    /// Changed only by trigger events from objects tagged "Player"; Update reads it to gate the key
    /// input.
    /// </summary>
    private bool playerInsideZone = false;

    void Start()
    {
        if (oilLanternLight != null) oilLanternLight.SetActive(isActivated);

        if (worldActionButtonsCanvas != null) worldActionButtonsCanvas.SetActive(false);
        if (repairPromptUI != null) repairPromptUI.SetActive(false);
    }

    void Update()
    {
        if (playerInsideZone && Keyboard.current != null)
        {
            // КЛАВИША E
            if (!isActivated && Keyboard.current.eKey.wasPressedThisFrame)
            {
                TryActivateSavePoint();
            }
            // КЛАВИША E ИЛИ Z
            else if (isActivated)
            {
                if (Keyboard.current.eKey.wasPressedThisFrame)
                {
                    OnSaveButtonClick();
                }
                // This is a separate if, so E and Z pressed in the same frame both run.
                if (Keyboard.current.zKey.wasPressedThisFrame) 
                {
                    OnCraftButtonClick();
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerInsideZone = true;

            // The prompt is chosen from the state at the moment of entry. A repair made while
            // inside updates the UI through TryActivateSavePoint.
            if (!isActivated)
            {
                // Показываем статичный текст рядом с лежанкой без фона
                if (repairPromptUI != null) repairPromptUI.SetActive(true);

                if (MobileInteractionHUD.Instance != null)
                    MobileInteractionHUD.Instance.ShowActionButton(TryActivateSavePoint, "Починить");
            }
            else
            {
                if (worldActionButtonsCanvas != null) worldActionButtonsCanvas.SetActive(true);

                if (MobileInteractionHUD.Instance != null)
                    MobileInteractionHUD.Instance.ShowActionButton(OnSaveButtonClick, "Отдохнуть");
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerInsideZone = false;

            // Скрываем текст и кнопки при выходе за пределы точки
            if (repairPromptUI != null) repairPromptUI.SetActive(false);
            // Both UI sets are hidden on exit whatever the state, since only one of them can be
            // showing.
            if (worldActionButtonsCanvas != null) worldActionButtonsCanvas.SetActive(false);

            if (MobileInteractionHUD.Instance != null)
                MobileInteractionHUD.Instance.HideActionButton();
        }
    }

    public void TryActivateSavePoint()
    {
        // An already repaired point, or a missing InventoryManager, returns without consuming
        // anything or showing a message.
        if (isActivated || InventoryManager.Instance == null) return;

        int tallowCount = InventoryManager.Instance.GetItemCount(tallowItem);
        int ropeCount = InventoryManager.Instance.GetItemCount(ropeItem);

        // Example: with 1 tallow and 0 rope, the shortage thought is shown and nothing is removed.
        if (tallowCount >= 1 && ropeCount >= 1)
        {
            // Items are removed only after both counts pass, so a failed attempt never takes just
            // one of them.
            InventoryManager.Instance.RemoveItem(tallowItem, 1);
            InventoryManager.Instance.RemoveItem(ropeItem, 1);

            isActivated = true;
            if (repairPromptUI != null) repairPromptUI.SetActive(false);

            if (oilLanternLight != null) oilLanternLight.SetActive(true);
            if (worldActionButtonsCanvas != null) worldActionButtonsCanvas.SetActive(true);

            // The player is still in the zone, so the mobile action switches straight from repair
            // to rest.
            if (MobileInteractionHUD.Instance != null)
                MobileInteractionHUD.Instance.ShowActionButton(OnSaveButtonClick, "Отдохнуть");

            Debug.Log("Лежанка успешно восстановлена!");
        }
        else
        {
            PlayerThoughts playerThoughts = Object.FindAnyObjectByType<PlayerThoughts>();
            if (playerThoughts != null) playerThoughts.ShowThought("Не хватает ресурсов! Нужно: 1 Жир и 1 Верёвка.", -1f);
        }
    }

    public void OnSaveButtonClick()
    {
        Debug.Log("Игра успешно сохранена!");
        PlayerThoughts playerThoughts = Object.FindAnyObjectByType<PlayerThoughts>();
        if (playerThoughts != null) playerThoughts.ShowThought("Прогресс сохранен. Можно передохнуть.", -1f);
    }

    public void OnCraftButtonClick()
    {
        Debug.Log("Открыто меню крафта у лежанки!");
        // Nothing happens if no CraftingManager instance exists.
        if (CraftingManager.Instance != null) CraftingManager.Instance.OpenCraftingMenu();
    }
}
