using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// One cell of the player or chest grid; slotType and slotIndex select which array and entry it
/// shows.
/// </summary>
public class InventorySlotUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IPointerClickHandler
{
    // =======================================
    // 📦 БЛОК ИНИЦИАЛИЗАЦИИ И КОНСТАНТ
    // =======================================
    
    public enum SlotType
    {
        PlayerInventory,
        ChestStorage
    }

    [Header("Настройки типа слота")]
    public SlotType slotType;
    [Tooltip("Индекс этой ячейки в соответствующем массиве (0, 1, 2...)")]
    public int slotIndex;

    [Header("UI элементы ячейки")]
    public Image itemIconImage;
    public TMP_Text countText;

    // Глобальная ссылка на ячейку, которую игрок тащит мышью прямо сейчас
    public static InventorySlotUI draggedSlot;
    
    /// <summary>
    /// Taken from the parent; the icon is reparented to it while dragging and hovering is tested
    /// against it.
    /// </summary>
    private Canvas groupCanvas; // Главный Canvas для отрисовки спрайта поверх интерфейса при перетаскивании
    private Vector3 originalIconLocalPosition;
    private Transform originalIconParent;

    private void Awake()
    {
        // Ищем родительский Canvas вверх по иерархии
        groupCanvas = GetComponentInParent<Canvas>();
        
        if (itemIconImage != null)
        {
            originalIconParent = itemIconImage.transform.parent;
            // Stored once in Awake so OnEndDrag can put the icon back where it was.
            originalIconLocalPosition = itemIconImage.rectTransform.anchoredPosition;
        }
        
        ClearSlot();
    }

    public void UpdateSlot(InventorySlot slot)
    {
        if (slot != null && slot.item != null && slot.amount > 0)
        {
            itemIconImage.sprite = slot.item.icon;
            itemIconImage.enabled = true;
            itemIconImage.preserveAspect = true;

            // A single item hides the counter; only stacks show a number.
            if (slot.amount > 1)
            {
                countText.text = slot.amount.ToString();
                countText.enabled = true;
            }
            else
            {
                countText.enabled = false;
            }
        }
        else
        {
            ClearSlot();
        }
    }

    public void ClearSlot()
    {
        if (itemIconImage != null)
        {
            itemIconImage.sprite = null;
            itemIconImage.enabled = false;
        }
        if (countText != null)
        {
            countText.enabled = false;
        }
    }

    // ------- СОБЫТИЯ ПЕРЕТАСКИВАНИЯ (DRAG & DROP) НА ФАСАДАХ -------

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Empty slots cannot be dragged; draggedSlot stays unset so the later drag callbacks do
        // nothing.
        if (itemIconImage == null || itemIconImage.sprite == null) return;

        draggedSlot = this;
        
        // Перемещаем иконку прямо на канвас, чтобы она реалистично летала поверх всего интерфейса
        itemIconImage.transform.SetParent(groupCanvas.transform);
        itemIconImage.transform.SetAsLastSibling();
        // Turns off raycasts on the moving icon so the slot under the cursor, not the icon,
        // receives OnDrop.
        itemIconImage.raycastTarget = false;
        
        // Делаем иконку полупрозрачной на время перетаскивания
        Color c = itemIconImage.color;
        c.a = 0.6f;
        itemIconImage.color = c;

        if (countText != null) countText.enabled = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Ignores drags that started on an empty slot or on another slot.
        if (itemIconImage == null || draggedSlot != this) return;
        
        // Синхронизируем позицию иконки с позицией курсора мыши
        itemIconImage.rectTransform.position = eventData.position;

        // Проверяем, над какой ячейкой или элементом мы пролетаем мышью
        GameObject hoveredObj = eventData.pointerCurrentRaycast.gameObject;
        // Anything outside the canvas counts as the world, which is where a release drops the
        // item.
        if (hoveredObj != null && hoveredObj.transform.IsChildOf(groupCanvas.transform))
        {
            Color c = Color.white;
            c.a = 0.6f;
            itemIconImage.color = c;
        }
        else
        {
            // Если улетели за границы интерфейса на мир — красим в красный для выброса
            Color c = Color.red;
            c.a = 0.6f;
            itemIconImage.color = c;
        }
    }

    /// <summary>
    /// The event system calls this before OnEndDrag on the source, so clearing draggedSlot here
    /// stops the source from also dropping the item.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        // Если целевая ячейка отлична от исходной
        if (draggedSlot != null && draggedSlot != this)
        {
            InventoryManager.Instance.HandleCrossDrop(draggedSlot, this);
            draggedSlot = null;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Возвращаем иконку обратно в исходную ячейку
        if (itemIconImage != null)
        {
            itemIconImage.transform.SetParent(originalIconParent);
            itemIconImage.rectTransform.anchoredPosition = originalIconLocalPosition;
            itemIconImage.raycastTarget = true;
            itemIconImage.color = Color.white; // Восстанавливаем полную непрозрачность
        }

        // ПРОВЕРКА: ВЫБРОС НА ЗЕМЛЮ
        // Если мы просто перетаскивали предмет из инвентаря И отпустили его НЕ в другой ячейке (значит, в стене или в мире)
        if (draggedSlot == this)
        {
            GameObject target = eventData.pointerCurrentRaycast.gameObject;
            // Only player slots drop to the ground; chest items released outside the UI just
            // return.
            if (target == null || !target.transform.IsChildOf(groupCanvas.transform))
            {
                if (slotType == SlotType.PlayerInventory)
                {
                    InventoryManager.Instance.DropItem(slotIndex);
                }
            }
        }

        // Cleared in every case so a stale reference cannot affect the next drag.
        draggedSlot = null;

        // Возвращаем текст количества предметов, если в ячейке остался хоть 1 предмет
        if (InventoryManager.Instance != null)
        {
            // Redraw from data because OnBeginDrag hid the counter and the drop may have changed
            // the contents.
            InventorySlot slotData = slotType == SlotType.PlayerInventory 
                ? InventoryManager.Instance.slots[slotIndex] 
                : InventoryManager.Instance.chestSlots[slotIndex];
            UpdateSlot(slotData);
        }
    }

    // ------- ОБРАБОТКА КЛИКА ДЛЯ ИНСПЕКЦИИ ПРЕДМЕТА -------
    public void OnPointerClick(PointerEventData eventData)
    {
        if (InventoryManager.Instance == null) return;

        InventorySlot clickedSlot = slotType == SlotType.PlayerInventory 
            ? InventoryManager.Instance.slots[slotIndex] 
            : InventoryManager.Instance.chestSlots[slotIndex];

        if (clickedSlot != null && clickedSlot.item != null && clickedSlot.amount > 0)
        {
            // Выводим описание этого предмета в интерфейс Display
            InventoryDisplayUI displayUI = GetComponentInParent<InventoryDisplayUI>();
            if (displayUI != null)
            {
                displayUI.DisplayItemDescription(clickedSlot.item.description);
            }
        }
    }
}
