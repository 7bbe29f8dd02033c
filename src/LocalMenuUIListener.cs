using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds a click sound to every button under this object, working without AudioManager, e.g. in the
/// main menu.
/// </summary>
public class LocalMenuUIListener : MonoBehaviour
{
    [Header("Компоненты звука")]
    [Tooltip("Перетащи сюда AudioSource, который создашь на Canvas")]
    public AudioSource localAudioSource;
    
    [Tooltip("Перетащи сюда аудиоклип клика кнопки")]
    public AudioClip clickSoundClip;

    void Start()
    {
        // Если ты забыл перетащить AudioSource в инспекторе, скрипт попробует найти его сам на текущем объекте
        if (localAudioSource == null)
        {
            localAudioSource = GetComponent<AudioSource>();
        }

        // Ищем все кнопки внутри этого меню (включая спрятанные)
        Button[] allButtons = GetComponentsInChildren<Button>(true);

        foreach (Button btn in allButtons)
        {
            // Цепляем наше поведение к каждой кнопке в меню
            btn.onClick.AddListener(PlayLocalClickSound);
        }
    }

    private void PlayLocalClickSound()
    {
        // ВАЖНО: мы не зависим от AudioManager.Instance, которого может не быть в сцене
        if (localAudioSource != null && clickSoundClip != null)
        {
            localAudioSource.PlayOneShot(clickSoundClip);
        }
    }
}
