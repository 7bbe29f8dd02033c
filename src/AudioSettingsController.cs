/*
 * Turns three linear 0–1 slider values into decibel values on exposed AudioMixer parameters. Start
 * sets each assigned slider to 1, and the public setters each target one named parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioSettingsController : MonoBehaviour
{
    [Header("Ссылка на наш Аудио Микшер")]
    [SerializeField] private AudioMixer mainMixer;
    [Header("Слайдеры из интерфейса")]
    [SerializeField] private Slider masterSlider;
    [SerializeField] private Slider soundsSlider;
    [SerializeField] private Slider ambientSlider;

    void Start()
    {
        if (masterSlider != null)
            masterSlider.value = 1f;

        if (soundsSlider != null)
            soundsSlider.value = 1f;

        if (ambientSlider != null)
            ambientSlider.value = 1f;
    }

    // Универсальные методы установки громкости
    public void SetMasterVolume(float value) => SetMixerVolume("MasterVol", value);
    public void SetSoundsVolume(float value) => SetMixerVolume("SoundsVol", value);
    public void SetAmbientVolume(float value) => SetMixerVolume("AmbientVol", value);

    private void SetMixerVolume(string parameterName, float value)
    {
        if (value <= 0f)
        {
            mainMixer.SetFloat(parameterName, -80f); // Полная тишина, когда слайдер на нуле
            return;
        }

        // Converts linear gain to decibels with 20·log10. A value of 1 gives 0 dB, 0.5 gives about
        // -6 dB and 0.1 gives -20 dB. Zero is handled above because log10(0) is negative infinity.
        float dbValue = Mathf.Log10(value) * 20f;
        mainMixer.SetFloat(parameterName, dbValue);
    }
}
