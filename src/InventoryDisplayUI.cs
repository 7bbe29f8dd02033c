/*
 * Draws one inventory grid, the player's or the chest's depending on displayType, from the
 * matching slot array of InventoryManager.Instance. It also shows an item description that clears
 * itself five seconds after the latest call. RefreshInventoryUI, called on any one display,
 * redraws every display in the scene, inactive ones included.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class InventoryDisplayUI : MonoBehaviour
{
    [Header("Тип этой панели инвентаря")]
    public DisplayType displayType; 

    [Header("Список UI ячеек инвентаря")]
    public List<InventorySlotUI> uiSlots = new List<InventorySlotUI>();

    [Header("Поле для вывода описания предметов")]
    public TMP_Text descriptionTextField;

    private Coroutine clearDescriptionCoroutine;

    /// <summary>
    /// Each new description stops the previous countdown and starts a fresh one.
    /// </summary>
    public void DisplayItemDescription(string descriptionText)
    {
        if (descriptionTextField == null) return;
        descriptionTextField.text = descriptionText;

        if (clearDescriptionCoroutine != null)
        {
            StopCoroutine(clearDescriptionCoroutine);
        }
        
        // Вызов через 5 секунд
        clearDescriptionCoroutine = StartCoroutine(CountdownClearDescription(5f));
    }

    private IEnumerator CountdownClearDescription(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (descriptionTextField != null) descriptionTextField.text = "";
        // Cleared so ForceClearDescription does not try to stop a finished coroutine.
        clearDescriptionCoroutine = null;
    }

    public void ForceClearDescription()
    {
        if (clearDescriptionCoroutine != null)
        {
            StopCoroutine(clearDescriptionCoroutine);
            clearDescriptionCoroutine = null;
        }
        if (descriptionTextField != null)
        {
            descriptionTextField.text = "";
        }
    }

    public void RefreshInventoryUI()
    {
        // Inactive displays are included so a hidden chest grid is already current when it is
        // shown.
        InventoryDisplayUI[] allDisplays = FindObjectsByType<InventoryDisplayUI>(FindObjectsInactive.Include);
        
        foreach (InventoryDisplayUI display in allDisplays)
        {
            display.RefreshIndividualUI();
        }
    }

    private void RefreshIndividualUI()
    {
        if (InventoryManager.Instance == null) return;
        InventorySlot[] data = (displayType == DisplayType.PlayerInventory) 
            ? InventoryManager.Instance.slots 
            : InventoryManager.Instance.chestSlots;

        if (data == null) return;

        // UI cells past the end of the data array are cleared, and data slots beyond the last UI
        // cell are not drawn. Example: 12 cells over 10 slots clears cells 10 and 11.
        for (int i = 0; i < uiSlots.Count; i++)
        {
            if (i < data.Length)
            {
                uiSlots[i].UpdateSlot(data[i]);
            }
            else
            {
                uiSlots[i].ClearSlot();
            }
        }
    }

    public enum DisplayType
    {
        PlayerInventory,
        ChestStorage
    }
}
