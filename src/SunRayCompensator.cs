using UnityEngine;

/// <summary>
/// Turns this object around Z by the camera tilt times a multiplier, relative to its starting
/// angle.
/// </summary>
public class SunRayCompensator : MonoBehaviour
{
    [Header("Настройки эффекта солнца")]
    [Tooltip("Множитель движения луча. Чем выше, тем сильнее луч ходит по трюму при качке")]
    public float lightEffectMultiplier = 5f;

    private SmartCamera smartCam;
    private float initialZRotation;

    void Start()
    {
        // Ищем скрипт камеры. Раз уж луч дочерний, можно использовать FindObjectOfType, 
        // но это затратная операция, поэтому делаем один раз в старте.
        smartCam = FindAnyObjectByType<SmartCamera>();
        // The starting angle is stored once; rotation is then set in world space, replacing any
        // parent rotation.
        initialZRotation = transform.eulerAngles.z;
    }

    void LateUpdate()
    {
        if (smartCam == null) return;

        // Эффект: базовый наклон + множитель * (смещение камеры)
        float finalAngle = initialZRotation + (smartCam.GetCameraTilt * lightEffectMultiplier);
        
        transform.rotation = Quaternion.Euler(0f, 0f, finalAngle);
    }
}
