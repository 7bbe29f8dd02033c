using UnityEngine;

/// <summary>
/// Shows a thought and plays a sound the first time a living player enters the trigger.
/// </summary>
public class OneTimeThoughtTrigger : MonoBehaviour
{
    [Header("=== НАСТРОЙКИ ПОДСКАЗКИ ===")]
    [Tooltip("Текст, который появится в облаке мыслей Алекса")]
    [TextArea(3, 5)]
    [SerializeField] private string thoughtText = "Хм, кажется, здесь сквозит... Где-то должен быть выход.";
    
    [Tooltip("Сколько секунд мысль будет отображаться на экране")]
    [SerializeField] private float displayDuration = 4f;

    [Header("=== НАСТРОЙКИ ЗВУКА ===")]
    [Tooltip("Выбери SoundID для озвучки мысли (например, Player_Hmm)")]
    [SerializeField] private SoundID thoughtSound;

    /// <summary>
    /// Per instance and never reset, so the hint shows once for each trigger object until it is
    /// reloaded.
    /// </summary>
    private bool hasTriggered = false;

    private void OnTriggerEnter2D(Collider2D other)
    {
        // 1. Если мысль уже была показана — игнорируем любые повторные входы в зону
        if (hasTriggered) return;

        // 2. Ищем компонент движения игрока (защита от триггера монстров или мусора)
        PlayerMovement player = other.GetComponent<PlayerMovement>();
        // Dead players and colliders with no PlayerMovement on the same object never fire the
        // hint.
        if (player != null && !player.IsDead)
        {
            // 3. Ищем компонент мыслей на игроке
            PlayerThoughts thoughts = player.GetComponent<PlayerThoughts>();
            if (thoughts == null)
            {
                // Если компонент висит на дочернем объекте (страховка по иерархии)
                thoughts = player.GetComponentInChildren<PlayerThoughts>();
            }

            if (thoughts != null)
            {
                // Показываем мысль
                thoughts.ShowThought(thoughtText, displayDuration);

                // Проигрываем озвучку через AudioManager
                if (AudioManager.Instance != null)
                {
                    // The sound is skipped when there is no AudioManager, but the thought still
                    // counts as shown.
                    AudioManager.Instance.PlaySoundAtPosition(thoughtSound, player.transform.position);
                }

                // Фиксируем срабатывание — мысль показана раз и навсегда
                hasTriggered = true;
            }
        }
    }
}
