using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds a click sound to every child button at Start, inactive ones included.
/// </summary>
public class GlobalUIListener : MonoBehaviour
{
    void Start()
    {
        // Ищем все кнопки в дочерних объектах (включая неактивные внутри инвентаря/меню)
        Button[] allButtons = GetComponentsInChildren<Button>(true);

        foreach (Button btn in allButtons)
        {
            // Проверяем, есть ли на кнопке маркер-компонент
            if (btn.GetComponent<IgnoreGlobalClick>() != null)
            {
                // Buttons with IgnoreGlobalClick play their own sound or none.
                continue; // Пропускаем кнопки с маркером
            }

            // Подписка - назначаем стандартный клик звука ВСЕМ кнопкам, кроме размеченных
            btn.onClick.AddListener(PlayButtonSound);
        }
    }

    private void PlayButtonSound()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySound(SoundID.UI_ButtonClick);
        }
    }
}

// Пустой класс-маркер для кнопок без общего звука клика
public class IgnoreGlobalClick : MonoBehaviour { }
