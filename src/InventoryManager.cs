using UnityEngine;

/// <summary>
/// Singleton that owns both the player's slots and the home chest's slots; UI slots and drops all
/// route through Instance.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    // =======================================
    // 🎯 БЛОК ИНИЦИАЛИЗАЦИИ УПРАВЛЕНИЯ
    // =======================================
    public static InventoryManager Instance { get; private set; }

    [Header("Настройки сетки Инвентаря")]
    public int slotCount = 6; // По умолчанию 6 ячеек

    /// <summary>
    /// Rebuilt in Awake whenever its length differs from slotCount, which discards any items set in
    /// the Inspector.
    /// </summary>
    public InventorySlot[] slots; // Массив слотов игрока
    /// <summary>
    /// Raised after every change to player slots, including cross drops that only touched the
    /// chest.
    /// </summary>
    public System.Action OnInventoryChanged; // Событие обновления инвентаря игрока

    // ------- НАСТРОЙКИ ВЫБРАСЫВАНИЯ И ССЫЛКИ -------
    [Header("=== НАСТРОЙКИ ВЫБРАСЫВАНИЯ ПРЕДМЕТОВ ===")]
    [Tooltip("Префаб объекта с земли (у которого висит скрипт ItemObject)")]
    public GameObject itemObjectPrefab;
    
    [Tooltip("Ссылка на Transform Алекса (игрока), чтобы спавнить предметы у его ног")]
    public Transform playerTransform;

    // ------- ХРАНИЛИЩЕ СУНДУКА -------
    [Header("=== НАСТРОЙКИ СУНДУКА НА РЕСПАВНЕ ===")]
    [Tooltip("Количество ячеек в домашнем сундуке (Теперь тоже 6!)")]
    public int chestSlotCount = 6; // Сундук по умолчанию тоже на 6 ячеек
    
    /// <summary>
    /// Rebuilt in Awake with empty slots whenever its length differs from chestSlotCount.
    /// </summary>
    [Tooltip("Массив данных предметов внутри сундука")]
    public InventorySlot[] chestSlots;

    [Header("UI Сундука")]
    [Tooltip("Родительский объект панели интерфейса сундука на Canvas")]
    public GameObject chestUIPanel;
    
    /// <summary>
    /// Indexes past chestSlots.Length are skipped by UpdateChestUI rather than throwing.
    /// </summary>
    [Tooltip("Связанные UI скрипты ячеек сундука (перетащить сюда 6 слотов сундука)")]
    public InventorySlotUI[] chestLifeUISlots;

    private void Awake()
    {
        // Настраиваем Singleton для удобного доступа с любого скрипта в игре
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // The duplicate still runs the rest of Awake before it is destroyed, so it builds its
            // own slot arrays too.
            Destroy(gameObject);
        }

        // Инициализация инвентаря игрока
        if (slots == null || slots.Length != slotCount)
        {
            slots = new InventorySlot[slotCount];
            for (int i = 0; i < slotCount; i++)
            {
                slots[i] = new InventorySlot();
            }
        }

        // Инициализация ячеек сундука
        if (chestSlots == null || chestSlots.Length != chestSlotCount)
        {
            chestSlots = new InventorySlot[chestSlotCount];
            for (int i = 0; i < chestSlotCount; i++)
            {
                chestSlots[i] = new InventorySlot();
            }
        }

        // Принудительно выключаем UI сундука при старте игры
        if (chestUIPanel != null) chestUIPanel.SetActive(false);
    }

    // ------- МЕТОДЫ УПРАВЛЕНИЯ СУНДУКОМ -------

    public void OpenChestStorage()
    {
        if (chestUIPanel != null)
        {
            chestUIPanel.SetActive(true);
            UpdateChestUI();
        }
    }

    /// <summary>
    /// Intentionally empty; the chest panel is left open.
    /// </summary>
    public void CloseChestStorage()
    {
        // Ничего не выключаем, так как сундук теперь открывается в инвентаре
    }

    public void UpdateChestUI()
    {
        if (chestLifeUISlots == null || chestLifeUISlots.Length == 0) return;
        for (int i = 0; i < chestLifeUISlots.Length; i++)
        {
            if (i < chestSlots.Length)
            {
                chestLifeUISlots[i].UpdateSlot(chestSlots[i]);
            }
        }
    }

    // Обработка перетаскивания между списком игрока и сундуком (или внутри них)
    public void HandleCrossDrop(InventorySlotUI source, InventorySlotUI target)
    {
        // Indexes are taken from the UI slot as is; an index outside the array throws here.
        InventorySlot sourceSlotData = source.slotType == InventorySlotUI.SlotType.PlayerInventory
            ? slots[source.slotIndex]
            : chestSlots[source.slotIndex];

        InventorySlot targetSlotData = target.slotType == InventorySlotUI.SlotType.PlayerInventory
            ? slots[target.slotIndex]
            : chestSlots[target.slotIndex];

        // Dragging from an empty slot does nothing, so no event or refresh fires.
        if (sourceSlotData == null || targetSlotData == null || sourceSlotData.item == null)
            return;

        // Если в целевой ячейке лежит такой же предмет, пробуем объединить стаки
        if (targetSlotData.item != null && sourceSlotData.item.itemId == targetSlotData.item.itemId)
        {
            int maxStack = targetSlotData.item.maxStackSize;
            // Merges only when the target has room; a full same-item stack is swapped instead, so
            // the counts just trade places.
            if (targetSlotData.amount < maxStack)
            {
                int spaceLeft = maxStack - targetSlotData.amount;
                // Example: max 10, target 7, source 5 gives transfer 3, leaving target 10 and
                // source 2.
                int transfer = Mathf.Min(spaceLeft, sourceSlotData.amount);

                targetSlotData.amount += transfer;
                sourceSlotData.amount -= transfer;

                if (sourceSlotData.amount <= 0)
                    sourceSlotData.Clear();
            }
            else
            {
                // В целевом стаке нет места (полный), меняем местами
                SwapSlotsData(sourceSlotData, targetSlotData);
            }
        }
        else
        {
            // Целевая ячейка пуста или предметы разные, меняем местами
            SwapSlotsData(sourceSlotData, targetSlotData);
        }

        // Вызываем событие, чтобы игрок обновил свой HUD (если менялись его ячейки)
        OnInventoryChanged?.Invoke();
        
        // Обновляем обе панели UI
        FindAnyObjectByType<InventoryDisplayUI>()?.RefreshInventoryUI();
        // Both panels are refreshed because either side of the drop may be the chest.
        UpdateChestUI();
    }

    /// <summary>
    /// Copies item and amount rather than swapping slot objects, so references held by the arrays
    /// stay fixed.
    /// </summary>
    private void SwapSlotsData(InventorySlot a, InventorySlot b)
    {
        ItemData tempItem = a.item;
        int tempAmount = a.amount;

        a.item = b.item;
        a.amount = b.amount;

        b.item = tempItem;
        b.amount = tempAmount;
    }

    // ------- МЕТОДЫ ИНВЕНТАРЯ ИГРОКА -------

    // Добавить предмет в инвентарь (с автоматическим объединением стаков)
    public bool AddItem(ItemData item, int amount)
    {
        // Сначала ищем ячейки с таким же предметом, чтобы объединить стаки
        for (int i = 0; i < slots.Length; i++)
        {
            // Stack capacity comes from the incoming item's maxStackSize, not the stored one; they
            // match by itemId.
            if (slots[i].item != null && slots[i].item.itemId == item.itemId && slots[i].amount < item.maxStackSize)
            {
                int spaceLeft = item.maxStackSize - slots[i].amount;
                int transfer = Mathf.Min(spaceLeft, amount);
                
                slots[i].amount += transfer;
                amount -= transfer;

                // A leftover of zero or less returns early; callers get true only when everything
                // fit.
                if (amount <= 0)
                {
                    OnInventoryChanged?.Invoke();
                    return true; // Весь подобранный выброс полностью влез в стак
                }
            }
        }

        // Если товара осталось много, занимаем пустые слоты
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].item == null)
            {
                slots[i].item = item;
                // Example: amount 25 with max 10 fills empty slots with 10, 10, 5.
                int transfer = Mathf.Min(item.maxStackSize, amount);
                slots[i].amount = transfer;
                amount -= transfer;

                if (amount <= 0)
                {
                    OnInventoryChanged?.Invoke();
                    return true;
                }
            }
        }

        // Если все стеки и слоты заняты
        OnInventoryChanged?.Invoke();
        // When space runs out, the part that fit stays in the inventory even though false is
        // returned.
        return amount <= 0;
    }

    // Добавить предмет в инвентарь и вернуть остаток на землю, если места нет
    public void AddItemOrDropLeftover(ItemData item, int amount)
    {
        // 1. Пытаемся объединить стаки
        int remainingAmount = amount;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].item != null && slots[i].item.itemId == item.itemId && slots[i].amount < item.maxStackSize)
            {
                int spaceLeft = item.maxStackSize - slots[i].amount;
                int transfer = Mathf.Min(spaceLeft, remainingAmount);
                
                slots[i].amount += transfer;
                remainingAmount -= transfer;

                if (remainingAmount <= 0)
                    break;
            }
        }

        // 2. Если еще осталось, пытаемся положить в пустые ячейки
        if (remainingAmount > 0)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].item == null)
                {
                    slots[i].item = item;
                    int transfer = Mathf.Min(item.maxStackSize, remainingAmount);
                    slots[i].amount = transfer;
                    remainingAmount -= transfer;

                    if (remainingAmount <= 0)
                        break;
                }
            }
        }

        // 3. Обновляем интерфейс
        OnInventoryChanged?.Invoke();
        FindAnyObjectByType<InventoryDisplayUI>()?.RefreshInventoryUI();

        // 4. Если все еще осталось, бросаем на землю у ног игрока
        if (remainingAmount > 0)
        {
            // Spawning needs both itemObjectPrefab and playerTransform; without either the
            // leftover is silently discarded.
            SpawnItemOnGroundDirect(item, remainingAmount);
        }
    }

    // Удалить предмет из инвентаря
    public bool RemoveItem(ItemData item, int amount)
    {
        // All-or-nothing: nothing is removed unless the full amount is present.
        if (GetItemCount(item) < amount) return false;

        // Removes from the last slot backwards so the front stacks stay intact.
        for (int i = slots.Length - 1; i >= 0; i--) // Удаляем начиная с последних ячеек
        {
            if (slots[i].item != null && slots[i].item.itemId == item.itemId)
            {
                // Strictly greater so an exact match falls through and clears the slot instead of
                // leaving a zero-count stack.
                if (slots[i].amount > amount)
                {
                    slots[i].amount -= amount;
                    amount = 0;
                    break;
                }
                else
                {
                    amount -= slots[i].amount;
                    slots[i].Clear();
                }
            }
        }
        OnInventoryChanged?.Invoke();
        return true;
    }

    // Получить количество конкретного предмета в инвентаре
    public int GetItemCount(ItemData item)
    {
        // A null item counts as zero instead of throwing.
        if (item == null) return 0;
        int total = 0;
        foreach (var slot in slots)
        {
            if (slot.item != null && slot.item.itemId == item.itemId)
            {
                total += slot.amount;
            }
        }
        return total;
    }

    // Проверить, есть ли хотя бы 1 предмет в инвентаре
    public bool HasItem(ItemData item)
    {
        if (item == null) return false;
        foreach (var slot in slots)
        {
            if (slot.item != null && slot.item.itemId == item.itemId)
                return true;
        }
        return false;
    }

    // Обработка перемещения предметов внутри инвентаря (Drag and Drop)
    public void SwapSlots(int indexA, int indexB)
    {
        // Out-of-range indexes are ignored silently.
        if (indexA < 0 || indexA >= slots.Length || indexB < 0 || indexB >= slots.Length) return;

        // Swaps the slot objects themselves, unlike the cross-drop path which copies contents.
        InventorySlot temp = slots[indexA];
        slots[indexA] = slots[indexB];
        slots[indexB] = temp;

        OnInventoryChanged?.Invoke();
        FindAnyObjectByType<InventoryDisplayUI>()?.RefreshInventoryUI();
    }

    // Выбросить предмет на землю прямо перед собой
    public void DropItem(int index)
    {
        if (index < 0 || index >= slots.Length) return;
        InventorySlot slot = slots[index];

        // The whole stack is dropped, never part of it.
        if (slot == null || slot.item == null || slot.amount <= 0) return;

        // The slot is cleared even when the spawn does nothing because the prefab or player is
        // unassigned.
        SpawnItemOnGroundDirect(slot.item, slot.amount);
        slot.Clear();
        OnInventoryChanged?.Invoke();
        FindAnyObjectByType<InventoryDisplayUI>()?.RefreshInventoryUI();
    }

    // Внутренний метод спавна объекта на земле
    private void SpawnItemOnGroundDirect(ItemData item, int amountToSpawn)
    {
        if (itemObjectPrefab != null && playerTransform != null)
        {
            GameObject spawnedObj = Instantiate(itemObjectPrefab, playerTransform.position, Quaternion.identity);
            // The spawned prefab is expected to carry an ItemObject; without it the object appears
            // but holds no item.
            ItemObject pickupScript = spawnedObj.GetComponent<ItemObject>();
            if (pickupScript != null)
            {
                pickupScript.itemData = item;
                pickupScript.amount = amountToSpawn;
                pickupScript.UpdateVisuals();

                // Запрещаем подбор выброшенного предмета на 3 секунды
                pickupScript.SetPickupCooldown(3f);
            }

            // Придаем физический импульс
            Rigidbody2D rb = spawnedObj.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // Sideways push of up to 2 in either direction with an upward push of 3.5 to 5, so
                // drops pop up and scatter.
                float xPush = UnityEngine.Random.Range(-2f, 2f);
                float yPush = UnityEngine.Random.Range(3.5f, 5f);
                rb.AddForce(new Vector2(xPush, yPush), ForceMode2D.Impulse);
            }
        }
    }
}
