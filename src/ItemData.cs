/*
 * A ScriptableObject asset describing one kind of item, made from the Inventory asset menu.
 * InventoryManager tells items apart by comparing itemId strings rather than asset references, and
 * caps every slot at maxStackSize. The per-category values below sit on every asset whatever its
 * itemType.
 */
using UnityEngine;

/// <summary>
/// Item categories; each one's properties have their own header in ItemData.
/// </summary>
public enum ItemType
{
    Food,
    LightSource,
    Bottle
}

[CreateAssetMenu(fileName = "NewItem", menuName = "Inventory/Item Data")]
public class ItemData : ScriptableObject
{
    [Header("=== БАЗОВЫЕ НАСТРОЙКИ ===")]
    [Tooltip("Уникальный строковый ID предмета (нужен для кода и будущих сохранений, например: resource_fat)")]
    public string itemId;
    
    [Tooltip("Отображаемое имя в интерфейсе игры")]
    public string displayName;
    
    [Tooltip("Спрайт (иконка) предмета для отображения в ячейке")]
    public Sprite icon;
    
    [Tooltip("Категория предмета")]
    public ItemType itemType;
    
    /// <summary>
    /// AddItem tops up matching stacks before taking empty slots. With the default 10 and an empty
    /// backpack, picking up 25 fills three slots with 10, 10 and 5.
    /// </summary>
    [Tooltip("Максимальное количество этого предмета в одном слоте инвентаря")]
    public int maxStackSize = 10;

    [TextArea(2, 4)]
    [Tooltip("Описание предмета для панели крафта или инвентаря")]
    public string description;
    
    [Header("=== СВОЙСТВА ЕДЫ (если тип Food) ===")]
    [Tooltip("Сколько единиц сытости восстанавливает при съедении")]
    public float hungerRestoreValue = 20f;

    [Header("=== СВОЙСТВА СВЕТА (если тип LightSource) ===")]
    [Tooltip("Время горения этого предмета в секундах")]
    public float burnDuration = 60f;

    [Header("=== СВОЙСТВА БУТЫЛКИ (если тип Bottle) ===")]
    [Tooltip("Максимальное количество зарядов воды в бутылке")]
    public int maxCharges = 3;

    [Header("Свойства Хилок")]
    public float healthRestoreAmount = 25f;
}
