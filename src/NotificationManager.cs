using UnityEngine;

/// <summary>
/// Singleton that shows pickup toasts; a repeat pickup of an item adds to the toast already showing
/// its sprite.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance { get; private set; }

    [Header("Настройки уведомлений")]
    [Tooltip("Префаб уведомления со скриптом NotificationItem")]
    public GameObject notificationPrefab;
    [Tooltip("Контейнер на Canvas, куда складываются уведомления")]
    public Transform notificationContainer;
    [Tooltip("Сколько секунд уведомление висит на экране")]
    public float displayDuration = 2.5f;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    /// <summary>
    /// Shows "+amount" for the item, or adds it to the toast already showing that sprite.
    /// </summary>
    public void ShowPickup(Sprite itemSprite, int amount)
    {
        if (notificationPrefab == null || notificationContainer == null) return;

        foreach (NotificationItem toast in notificationContainer.GetComponentsInChildren<NotificationItem>())
        {
            if (toast.itemSprite == itemSprite)
            {
                toast.AddAmount(amount);
                return;
            }
        }

        GameObject newToast = Instantiate(notificationPrefab, notificationContainer);
        newToast.GetComponent<NotificationItem>().Setup(itemSprite, amount, displayDuration);
    }
}
