/*
 * Counts rat kills and grants three one-time achievements, storing each unlocked flag and the kill
 * counter in PlayerPrefs. When an achievement is unlocked for the first time, it shows a popup
 * that fades in and out. Awake keeps one persistent instance, deletes the rat counter and all
 * three achievement flags, then reloads the counter, so every launch starts at zero with nothing
 * unlocked. AddRatKill saves the new count and unlocks at the 1st and 10th kill, while
 * UnlockLightAchievement unlocks directly. UnlockAchievement writes an "Ach_"+id flag and restarts
 * the popup coroutine, which fades the CanvasGroup that Start prepares.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake. Any later copy destroys itself, so this points at the
    /// object kept alive across scene loads.
    /// </summary>
    public static AchievementManager Instance;

    [Header("=== СТАТИСТИКА ===")]
    private int ratsKilled = 0;

    [Header("=== АЧИВКА: ВЫЖИВШИЙ (1 крыса) ===")]
    public string survivorTitle = "Выживший.";
    [TextArea] public string survivorDesc = "Убил первую крысу";
    public Sprite survivorIcon;

    [Header("=== АЧИВКА: ГРОЗА ТРЮМА (10 крыс) ===")]
    public string terrorTitle = "Гроза трюма.";
    [TextArea] public string terrorDesc = "Убил 10 крыс";
    public Sprite terrorIcon;

    // --- НАСТРОЙКИ ДЛЯ ОСВЕЩЕНИЯ ---
    [Header("=== АЧИВКА: ДА БУДЕТ СВЕТ! ===")]
    public string lightTitle = "Да будет свет!";
    [TextArea] public string lightDesc = "Скрафтил первую свечу";
    public Sprite lightIcon;

    [Header("=== UI НАСТРОЙКИ ===")]
    public GameObject popupPanel;
    public TMP_Text popupText;
    public Image popupIcon;

    public void UnlockLightAchievement()
    {
        UnlockAchievement("LetThereBeLight", lightTitle, lightDesc, lightIcon);
    }

    public float displayDuration = 3.5f;

    [Header("=== ЦВЕТА ТЕКСТА ===")]
    public Color titleColor = new Color(1f, 0.65f, 0f);     // Оранжевый
    public Color descriptionColor = new Color(0.91f, 0.85f, 0.69f); // Бежевый

    private CanvasGroup popupCanvasGroup;
    private Coroutine activePopupCoroutine;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Only the first instance reaches the reset and load below, because a duplicate
            // returns right after Destroy.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // --- СБРАСЫВАЕМ ПРОГРЕСС КРЫС ПРИ КАЖДОМ ЗАПУСКЕ ИГРЫ ---
        ResetRatProgressOnLaunch();

        // The reset has just deleted the key, so GetInt falls back to 0 here.
        LoadProgress();
    }

    void Start()
    {
        if (popupPanel != null)
        {
            popupCanvasGroup = popupPanel.GetComponent<CanvasGroup>();
            // ShowAchievementRoutine fades the popup by setting this group's alpha, so a
            // CanvasGroup is added when the panel lacks one.
            if (popupCanvasGroup == null) popupCanvasGroup = popupPanel.AddComponent<CanvasGroup>();
            popupPanel.SetActive(false);
        }
    }

    private void ResetRatProgressOnLaunch()
    {
        // Удаляем ключи статистики и самих ачивок крысиного забега
        PlayerPrefs.DeleteKey("Stats_RatsKilled");
        // These keys match the "Ach_"+id pattern in UnlockAchievement. Deleting them lets those
        // achievements unlock and pop up again in this session.
        PlayerPrefs.DeleteKey("Ach_Survivor");
        PlayerPrefs.DeleteKey("Ach_TerrorOfTheHold");

        // --- УДАЛЯЕМ ДАННЫЕ АЧИВКИ СВЕТА ---
        PlayerPrefs.DeleteKey("Ach_LetThereBeLight");

        PlayerPrefs.Save();
        Debug.Log("<color=cyan>Прогресс ачивок за убийство крыс сброшен!</color>");
    }

    public void AddRatKill()
    {
        ratsKilled++;
        SaveProgress();

        // These are equality checks, so each one fires only on the kill that reaches exactly 1 or
        // 10. For example, the 11th kill unlocks nothing.
        if (ratsKilled == 1)
        {
            UnlockAchievement("Survivor", survivorTitle, survivorDesc, survivorIcon);
        }

        if (ratsKilled == 10)
        {
            UnlockAchievement("TerrorOfTheHold", terrorTitle, terrorDesc, terrorIcon);
        }
    }

    // Универсальный метод подхватит любые настройки по ID
    public void UnlockAchievement(string achievementId, string achievementName, string description, Sprite icon)
    {
        // An achievement that is already flagged returns here, with no save, log or popup. This
        // also makes repeat calls for the same id harmless.
        if (PlayerPrefs.GetInt("Ach_" + achievementId, 0) == 1) return;

        PlayerPrefs.SetInt("Ach_" + achievementId, 1);
        PlayerPrefs.Save();

        Debug.Log("<color=yellow>АЧИВКА ПОЛУЧЕНА: " + achievementName + "</color>");

        if (popupPanel != null && popupText != null)
        {
            // Stopping a running popup lets the newest unlock replace it at once. The new routine
            // rewrites the text and fades again from 0.
            if (activePopupCoroutine != null)
            {
                StopCoroutine(activePopupCoroutine);
            }
            activePopupCoroutine = StartCoroutine(ShowAchievementRoutine(achievementName, description, icon));
        }
    }

    private IEnumerator ShowAchievementRoutine(string name, string description, Sprite icon)
    {
        // ToHtmlStringRGB returns six hex digits without the '#', which the rich-text tag below
        // adds.
        string colorTitle = ColorUtility.ToHtmlStringRGB(titleColor);
        string colorDesc = ColorUtility.ToHtmlStringRGB(descriptionColor);

        popupText.text = $"<color=#{colorTitle}><b>{name}</b></color>\n" +
                         $"<size=80%><color=#{colorDesc}>{description}</color></size>";

        if (icon != null && popupIcon != null)
        {
            popupIcon.sprite = icon;
            popupIcon.enabled = true;
        }
        else if (popupIcon != null)
        {
            popupIcon.enabled = false;
        }

        popupPanel.SetActive(true);

        // Плавное появление
        float elapsed = 0f;
        float fadeDuration = 0.5f;
        // The fade uses Time.deltaTime, and the wait below uses scaled time. Both therefore stall
        // while Time.timeScale is 0.
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            popupCanvasGroup.alpha = Mathf.Lerp(0f, 1f, elapsed / fadeDuration);
            yield return null;
        }
        popupCanvasGroup.alpha = 1f;

        yield return new WaitForSeconds(displayDuration);

        // Плавное растворение
        elapsed = 0f;
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            popupCanvasGroup.alpha = Mathf.Lerp(1f, 0f, elapsed / fadeDuration);
            yield return null;
        }
        popupCanvasGroup.alpha = 0f;
        popupPanel.SetActive(false);
    }

    private void SaveProgress()
    {
        // Saving on every kill keeps the stored count in step with ratsKilled.
        PlayerPrefs.SetInt("Stats_RatsKilled", ratsKilled);
        PlayerPrefs.Save();
    }

    private void LoadProgress()
    {
        ratsKilled = PlayerPrefs.GetInt("Stats_RatsKilled", 0);
    }
}
