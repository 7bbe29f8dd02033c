using UnityEngine;

/// <summary>
/// Ground item that shows its icon and has a pickup delay counted down each frame.
/// </summary>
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
    /// Zero by default, so a newly placed item can be picked up at once.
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
    /// Runs in the editor so the sprite follows changes to itemData without entering play mode.
    /// </summary>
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
