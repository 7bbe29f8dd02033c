/*
 * Keeps one scene-wide crafting panel and turns a recipe into items. TryCraft first counts every
 * ingredient across the player slots and the chest slots of InventoryManager.Instance. It removes
 * ingredients only after all of them pass that check, then adds the result. After crafting it
 * refreshes inventory listeners, the chest UI and an InventoryDisplayUI so open panels show the
 * new counts. The panel starts hidden in Awake and closes on Escape while shown.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CraftingManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static CraftingManager Instance { get; private set; }

    [Header("UI Панель Крафта")]
    [SerializeField] private GameObject craftingPanel;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }

        if (craftingPanel != null)
        {
            craftingPanel.SetActive(false);
        }
    }

    public void OpenCraftingMenu()
    {
        if (craftingPanel != null)
        {
            if (AudioManager.Instance != null) AudioManager.Instance.PlaySound(SoundID.UI_ButtonClick);
            craftingPanel.SetActive(true);
        }
    }

    public void CloseCraftingMenu()
    {
        if (craftingPanel != null)
        {
            if (AudioManager.Instance != null) AudioManager.Instance.PlaySound(SoundID.UI_ButtonClick);
            craftingPanel.SetActive(false);
        }
    }

    void Update()
    {
        // Escape is only handled while the panel is shown, so presses with the panel hidden play
        // no click sound.
        if (craftingPanel != null && craftingPanel.activeSelf)
        {
            if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                CloseCraftingMenu();
            }
        }
    }

    public void TryCraft(RecipeData recipe)
    {
        if (AudioManager.Instance != null) AudioManager.Instance.PlaySound(SoundID.UI_ButtonClick);

        // A null recipe or a missing inventory ends the call after the click sound, with nothing
        // consumed.
        if (recipe == null || InventoryManager.Instance == null) return;

        // 1. Проверяем наличие ВСЕХ ингредиентов
        foreach (Ingredient ing in recipe.ingredients)
        {
            // Each ingredient is checked against the combined player plus chest total, and the
            // first one short aborts before any removal, so a failed craft leaves every slot
            // unchanged. Example: needing 3 with 2 in the bag and 1 in the chest passes.
            if (GetTotalItemCount(ing.item) < ing.amount)
            {
                PlayerThoughts thoughts = FindAnyObjectByType<PlayerThoughts>();
                if (thoughts != null)
                {
                    thoughts.ShowThought("Не хватает материалов!", -1f);
                }
                else
                {
                    Debug.LogWarning("Не хватает материалов!");
                }
                return; 
            }
        }

        // 2. Удаляем ВСЕ ингредиенты
        foreach (Ingredient ing in recipe.ingredients)
        {
            // Runs only after every ingredient passed the check above.
            ConsumeItemGlobal(ing.item, ing.amount);
        }

        // 3. Добавляем результат 
        InventoryManager.Instance.AddItemOrDropLeftover(recipe.resultItem, recipe.resultAmount);
        
        Debug.Log("Мы скрафтили: " + recipe.resultItem.name);

        // The result's asset name is compared to a fixed string, so renaming that item asset stops
        // this unlock.
        if (recipe.resultItem.name == "Жировая свечка")
        {
            if (AchievementManager.Instance != null)
            {
                AchievementManager.Instance.UnlockLightAchievement();
            }
        }

        PlayerThoughts playerThoughts = FindAnyObjectByType<PlayerThoughts>();
        if (playerThoughts != null)
        {
            playerThoughts.ShowThought("Получилось!", -1f);
        }

        // The slots were edited in place by ConsumeItemGlobal, which raises no change itself, so
        // listeners, the chest panel and the displays are refreshed here.
        InventoryManager.Instance.OnInventoryChanged?.Invoke();
        InventoryManager.Instance.UpdateChestUI();
        FindAnyObjectByType<InventoryDisplayUI>()?.RefreshInventoryUI();

        Debug.Log("Успешно скрафчено: " + recipe.resultItem.displayName);
    }

    /// <summary>
    /// Sums the amounts of the player and chest slots whose item has the same itemId, skipping null
    /// or empty slots. Matching by itemId rather than by reference counts separate ItemData objects
    /// with one id as the same item.
    /// </summary>
    private int GetTotalItemCount(ItemData item)
    {
        int total = 0;
        InventoryManager mgr = InventoryManager.Instance;

        foreach (InventorySlot slot in mgr.slots)
        {
            if (slot != null && slot.item != null && slot.item.itemId == item.itemId)
            {
                total += slot.amount;
            }
        }
        foreach (InventorySlot slot in mgr.chestSlots)
        {
            if (slot != null && slot.item != null && slot.item.itemId == item.itemId)
            {
                total += slot.amount;
            }
        }
        return total;
    }

    private void ConsumeItemGlobal(ItemData item, int amountToRemove)
    {
        InventoryManager mgr = InventoryManager.Instance;

        // Removes from the player slots first, from the last slot to the first, and then takes
        // whatever remains from the chest. Example: removing 5 from bag stacks of 2 then 4 clears
        // the 4 (1 left to remove), then cuts the 2 down to 1.
        for (int i = mgr.slots.Length - 1; i >= 0; i--)
        {
            if (amountToRemove <= 0) break;
            InventorySlot slot = mgr.slots[i];
            if (slot != null && slot.item != null && slot.item.itemId == item.itemId)
            {
                // A stack larger than the remainder is reduced, and an equal or smaller stack is
                // emptied with Clear, so no slot keeps an item at zero amount.
                if (slot.amount > amountToRemove)
                {
                    slot.amount -= amountToRemove;
                    amountToRemove = 0;
                }
                else
                {
                    amountToRemove -= slot.amount;
                    slot.Clear();
                }
            }
        }

        // The chest is only touched for what the player slots could not cover, and the early break
        // skips it once nothing remains.
        for (int i = mgr.chestSlots.Length - 1; i >= 0; i--)
        {
            if (amountToRemove <= 0) break;
            InventorySlot slot = mgr.chestSlots[i];
            if (slot != null && slot.item != null && slot.item.itemId == item.itemId)
            {
                if (slot.amount > amountToRemove)
                {
                    slot.amount -= amountToRemove;
                    amountToRemove = 0;
                }
                else
                {
                    amountToRemove -= slot.amount;
                    slot.Clear();
                }
            }
        }
    }
}
