/*
 * A pile lying in the world that shows its item's icon and feeds the player's inventory while the
 * player stands on it. InventoryManager spawns these when dropping items and sets a three-second
 * cooldown so a dropped pile is not picked straight back up.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ItemObject : MonoBehaviour
{
    [Header("Данные этого предмета")]
    public ItemData itemData;
    [Tooltip("Сколько штук лежит в этой кучке на земле")]
    public int amount = 1;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        UpdateVisuals();
    }

    /// <summary>
    /// Seconds left before pickup is allowed; it starts at zero, so piles placed in the scene can
    /// be taken at once.
    /// </summary>
    private float pickupCooldown;

    private void Update()
    {
        if (pickupCooldown > 0)
        {
            pickupCooldown -= Time.deltaTime;
        }
    }

    public void SetPickupCooldown(float duration)
    {
        pickupCooldown = duration;
    }

    public bool CanPickup()
    {
        return pickupCooldown <= 0;
    }

    /// <summary>
    /// The touching player takes what fits into the backpack; the rest stays lying here.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (!CanPickup() || !other.CompareTag("Player") || InventoryManager.Instance == null) return;

        // AddItem only reports success as a bool, so the amount actually taken is the rise in the
        // inventory count. With 7 here and room for 4, the pile keeps 3.
        int before = InventoryManager.Instance.GetItemCount(itemData);
        InventoryManager.Instance.AddItem(itemData, amount);
        int taken = InventoryManager.Instance.GetItemCount(itemData) - before;
        if (taken <= 0) return;

        amount -= taken;
        if (NotificationManager.Instance != null) NotificationManager.Instance.ShowPickup(itemData.icon, taken);
        if (amount <= 0) Destroy(gameObject);
    }

    private void OnValidate()
    {
        if (spriteRenderer == null) spriteRenderer = GetComponent<SpriteRenderer>();
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        if (spriteRenderer != null && itemData != null && itemData.icon != null)
        {
            spriteRenderer.sprite = itemData.icon;
        }
    }
}
