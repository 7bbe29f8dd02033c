/*
 * Plays each sound listed in continuousAmbientLoops through the shared AudioManager 0.1 seconds
 * after Start; nothing plays if no AudioManager instance exists at that moment.
 */
using UnityEngine;

public class AmbientManager : MonoBehaviour
{
    [Header("Список постоянных фоновых звуков (Looping 2D)")]
    [SerializeField] private SoundID[] continuousAmbientLoops;

    void Start()
    {
        Invoke("StartAmbientSounds", 0.1f);
    }

    private void StartAmbientSounds()
    {
        if (AudioManager.Instance == null) return;

        foreach (var ambSound in continuousAmbientLoops)
        {
            AudioManager.Instance.PlaySound(ambSound);
        }
    }
}
