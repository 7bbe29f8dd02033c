/*
 * Gives a one-time set of supplies from a chest. While a Player-tagged collider is inside the
 * chest's 2D trigger and the chest is still closed, pressing E calls OpenChest. OpenChest swaps
 * the sprite, plays a sound, adds matches to the player's PocketLightSystem and passes the other
 * items to InventoryManager. The isOpened flag gates both Update and OpenChest, so loot is given
 * at most once.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InteractiveChest : MonoBehaviour
{
    [Header("Настройки лута (Scriptable Objects преднастроек)")]
    public ItemData matchItem;
    public ItemData fatCandleItem;
    public ItemData waxCandleItem;
    public ItemData foodItem;
    public ItemData bottleItem;
    /// <summary>
    /// This has no initializer, so it defaults to 0 and gives no fat candles unless set in the
    /// Inspector.
    /// </summary>
    public int fatCandlesToGive; // fatCandleItem количество
    [Header("Количество выдаваемого лута")]
    public int matchesToGive = 1;
    public int waxCandlesToGive = 1;
    public int foodToGive = 1;
    public int bottlesToGive = 1;
    
    [Header("Визуал")]
    public Sprite openedChestSprite;
    private SpriteRenderer spriteRenderer;
    private bool isOpened = false;
    private bool playerInside = false;

    void Start()
    {
        // Cached once here; OpenChest writes to it whenever openedChestSprite is assigned.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (playerInside && !isOpened)
        {
            if (Keyboard.current.eKey.wasPressedThisFrame)
            {
                OpenChest();
            }
        }
    }

    public void OpenChest()
    {
        // OpenChest is public, so this guard also covers calls made from outside Update.
        if (isOpened) return;
        
        // Set before any loot is handed out, so any later call stops at the guard above.
        isOpened = true;
        
        // Изменяем спрайт
        if (openedChestSprite != null)
        {
            spriteRenderer.sprite = openedChestSprite;
        }
        
        // Звук открытия
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundAtPosition(SoundID.Chest_Open, transform.position);
        }

        // Находим игрока
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        // Выдаем спички
        if (player != null && matchesToGive > 0)
        {
            PocketLightSystem pocketLight = player.GetComponent<PocketLightSystem>();
            // Falls back to child objects when the tagged root lacks the component.
            if (pocketLight == null) pocketLight = player.GetComponentInChildren<PocketLightSystem>();
            if (pocketLight != null)
            {
                // Matches go straight into the light system's counter, not the inventory; for
                // example, 3 matches plus matchesToGive of 1 gives 4.
                pocketLight.matchCount += matchesToGive;
            }
        }

        // Выдаем предметы
        if (InventoryManager.Instance != null)
        {
            // Each item is skipped when its count is zero or less or its data is unset.
            if (fatCandlesToGive > 0 && fatCandleItem != null)
                InventoryManager.Instance.AddItemOrDropLeftover(fatCandleItem, fatCandlesToGive);
            
            if (waxCandlesToGive > 0 && waxCandleItem != null)
                InventoryManager.Instance.AddItemOrDropLeftover(waxCandleItem, waxCandlesToGive);
            
            if (foodToGive > 0 && foodItem != null)
                InventoryManager.Instance.AddItemOrDropLeftover(foodItem, foodToGive);
            
            if (bottlesToGive > 0 && bottleItem != null)
                InventoryManager.Instance.AddItemOrDropLeftover(bottleItem, bottlesToGive);
        }
        
        // Показываем мысль об успешном обнаружении
        PlayerThoughts thoughts = Object.FindAnyObjectByType<PlayerThoughts>();
        if (thoughts != null)
        {
            thoughts.ShowThought("О, припасы! Это спасет мне жизнь.");
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = true;
            // The prompt appears only while the chest is closed.
            if (!isOpened)
            {
                PlayerThoughts thoughts = collision.GetComponent<PlayerThoughts>();
                if (thoughts == null) thoughts = collision.GetComponentInChildren<PlayerThoughts>();
                if (thoughts != null)
                {
                    thoughts.ShowThought("Я могу открыть сундук! Нажмите E");
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Clearing this stops E from opening the chest once the player has left the trigger.
            playerInside = false;
        }
    }
}
