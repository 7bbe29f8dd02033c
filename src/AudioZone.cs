using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Entering the zone sets its own mixer parameter, AmbientZoneVol, in decibels: it stacks on the
/// player's AmbientVol from the settings slider instead of overwriting it. Leaving the zone does not
/// restore it.
/// </summary>
public class AudioZone : MonoBehaviour
{
    [Tooltip("Громкость эмбиента в этой зоне (например, -10 для громкого, -40 для глухого трюма)")]
    public float ambientVolumeInZone = -20f;

    public AudioMixer mixer;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Плавно (или резко) меняем громкость эмбиента в микшере
            mixer.SetFloat("AmbientZoneVol", ambientVolumeInZone);
        }
    }
}
