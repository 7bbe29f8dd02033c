/*
 * Plays a randomly chosen sound from soundPool at random intervals for as long as this component
 * runs. The sound plays either as 2D audio or at this object's position. Start launches one
 * coroutine. That coroutine waits once, then loops forever: wait between minDelay and maxDelay,
 * pick a sound, hand it to AudioManager.
 */
using System.Collections;
using UnityEngine;

public class AmbientRandomizer : MonoBehaviour
{
    [Header("Название модуля (чисто для тебя, например: Чайки)")]
    public string moduleName = "Ambient Group";

    [Header("Настройки частоты появления (в секундах)")]
    [SerializeField] private float minDelay = 10f;
    [SerializeField] private float maxDelay = 30f;

    [Header("Звуки для случайного выбора")]
    [SerializeField] private SoundID[] soundPool;

    [Header("Настройки пространства")]
    [SerializeField] private bool playAtObjectPosition = false;

    void Start()
    {
        if (soundPool == null || soundPool.Length == 0) return;
        StartCoroutine(RandomPlayRoutine());
    }

    private IEnumerator RandomPlayRoutine()
    {
        // One-time offset of 1 to 5 seconds before the first regular wait, so instances started in
        // the same frame begin at different times.
        yield return new WaitForSeconds(Random.Range(1f, 5f));

        while (true)
        {
            float wait = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(wait);

            if (AudioManager.Instance != null && soundPool.Length > 0)
            {
                // The int overload of Random.Range excludes its maximum, so the index stays within
                // 0 to Length-1.
                SoundID chosenSound = soundPool[Random.Range(0, soundPool.Length)];
                
                if (playAtObjectPosition)
                    AudioManager.Instance.PlaySoundAtPosition(chosenSound, transform.position);
                else
                    AudioManager.Instance.PlaySound(chosenSound);
            }
        }
    }
}
