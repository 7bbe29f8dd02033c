/*
 * Shows one pickup notification with an icon and a "+amount" label, and destroys itself when its
 * timer runs out. Setup sets the sprite, amount and lifetime. AddAmount adds to the amount and
 * restarts the full lifetime, so repeated pickups keep the entry visible. The sprite it was set up
 * with is kept in itemSprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotificationItem : MonoBehaviour
{
    [Header("Ссылки на UI компоненты")]
    public Image iconImage;
    public TextMeshProUGUI amountText;

    [HideInInspector]
    public Sprite itemSprite;

    private int currentAmount;
    private float lifeTimer;
    private float maxDuration;

    public void Setup(Sprite sprite, int amount, float duration)
    {
        itemSprite = sprite;
        currentAmount = amount;
        maxDuration = duration;
        // The lifetime is stored twice so that AddAmount can restart lifeTimer from maxDuration.
        lifeTimer = duration;

        if (iconImage != null)
        {
            iconImage.sprite = sprite;
        }

        UpdateText();
    }

    public void AddAmount(int amount)
    {
        currentAmount += amount;
        lifeTimer = maxDuration; // Сбрасываем таймер, если подобрали еще этот же предмет
        UpdateText();
    }

    private void UpdateText()
    {
        if (amountText != null)
        {
            // Example: Setup with 2, then AddAmount(3), shows "+5".
            amountText.text = $"+{currentAmount}";
        }
    }

    void Update()
    {
        // Считаем время жизни и удаляем этот элемент из UI, когда таймер закончился
        lifeTimer -= Time.deltaTime;
        // If Update runs before Setup, lifeTimer is still 0, so the object is destroyed on that
        // first frame.
        if (lifeTimer <= 0)
        {
            Destroy(gameObject);
        }
    }
}
