using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black overlay that fades out when the level starts, then turns itself off.
/// </summary>
[RequireComponent(typeof(Image))]
public class GameplayStartFade : MonoBehaviour
{
    [Header("Настройки времени")]
    [Tooltip("Время плавного появления уровня из темноты (в секундах)")]
    public float fadeDuration = 1.5f;

    private Image img;

    void Awake()
    {
        img = GetComponent<Image>();

        // Устанавливаем цвет в чистый черный
        img.color = Color.black;

        // Растягиваем холст на весь экран принудительно
        RectTransform rect = GetComponent<RectTransform>();
        // Forced to stretch so layout mistakes can't leave edges uncovered.
        if (rect != null)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
    }

    void Start()
    {
        // На чистом старте жестко задаем полную непрозрачность до первого кадра
        Color c = img.color;
        c.a = 1f;
        img.color = c;

        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        // Guards against dividing by zero; a value of zero or less in the inspector becomes 1.5.
        if (fadeDuration <= 0.0f) fadeDuration = 1.5f;

        float elapsed = 0f;
        Color c = img.color;

        while (elapsed < fadeDuration)
        {
            // Scaled time; if the scene loads paused, the fade waits.
            elapsed += Time.deltaTime;

            // Плавно уменьшаем Альфа-канал (1 -> 0) для осветления
            c.a = Mathf.Lerp(1f, 0f, elapsed / fadeDuration);
            img.color = c;

            yield return null;
        }

        // Полностью прозрачно, убираем из иерархии для производительности
        gameObject.SetActive(false);
    }
}
