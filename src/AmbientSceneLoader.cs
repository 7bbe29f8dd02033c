/*
 * Starts three fixed ambient loops; PlayUniqueLoop skips any whose clip is already playing, so
 * reloading this scene adds no duplicates.
 */
using UnityEngine;

public class AmbientSceneLoader : MonoBehaviour
{
    void Start()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayUniqueLoop(SoundID.Amb_Skrip);
            AudioManager.Instance.PlayUniqueLoop(SoundID.Amb_Volna_Loop);
            AudioManager.Instance.PlayUniqueLoop(SoundID.Amb_MusicGame1);
        }
    }
}
