using UnityEngine;
using UnityEngine.Rendering.Universal; // Необходимо для управления Light 2D в URP

/// <summary>
/// Drives a URP Light2D's intensity with Perlin noise to look like a flame.
/// </summary>
public class LightFlicker : MonoBehaviour
{
    [Header("Ссылка на свет")]
    [Tooltip("Если оставить пустым, скрипт сам найдет Light2D на этом объекте или в дочерних")]
    public Light2D light2D; 

    [Header("Настройки мерцания")]
    public float minIntensity = 1.0f;
    public float maxIntensity = 1.4f;
    [Tooltip("Скорость мерцания пламени (рекомендуется 8.0 - 10.0)")]
    public float flickerSpeed = 10f;

    private float noiseSeed; // Уникальное зерно шума для каждого источника света

    private void Awake()
    {
        EnsureLightReference();
        // A random offset per light, so lights do not flicker together.
        noiseSeed = Random.Range(0f, 100f);
    }

    /// <summary>
    /// Also looked up again in OnEnable and Start in case the Light2D is added after Awake.
    /// </summary>
    private void OnEnable()
    {
        EnsureLightReference();
    }

    private void Start()
    {
        EnsureLightReference();
    }

    private void EnsureLightReference()
    {
        if (light2D == null)
        {
            light2D = GetComponent<Light2D>();
        }
        if (light2D == null)
        {
            light2D = GetComponentInChildren<Light2D>();
        }
    }

    private void Update()
    {
        // With no Light2D found, the script does nothing instead of throwing.
        if (light2D == null) return;

        // Генерируем плавный случайный шум Перлина от 0.0 до 1.0 на основе времени
        float noise = Mathf.PerlinNoise(Time.time * flickerSpeed + noiseSeed, 0f);
        
        // Плавно интерполируем интенсивность света между минимумом и максимумом
        light2D.intensity = Mathf.Lerp(minIntensity, maxIntensity, noise);
    }
}
