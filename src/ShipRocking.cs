/*
 * Rocks this object about its local Z axis with a sine wave whose speed and amplitude drift
 * between random targets. Update runs a timer: at random intervals it either rolls new targets or,
 * with probability freezeChance, freezes for a random time by aiming speed at zero. New targets
 * are rolled when a freeze ends. The current speed and amplitude step toward their targets at
 * fixed rates, and the accumulated phase drives the angle.
 */
using UnityEngine;

public class ShipRocking : MonoBehaviour
{
    [Header("Настройки угла наклона (Амплитуда)")]
    [Tooltip("Минимальный угол наклона камеры (в градусах)")]
    public float minAngle = 0.5f;
    
    [Tooltip("Максимальный угол наклона камеры (в градусах)")]
    public float maxAngle = 1.5f;

    [Header("Настройки скорости")]
    [Tooltip("Минимальная скорость качки")]
    public float minSpeed = 0.5f;
    
    [Tooltip("Максимальная скорость качки")]
    public float maxSpeed = 1.2f;

    [Header("Настройки зависания (Замирания)")]
    [Range(0f, 1f)]
    public float freezeChance = 0.6f; // 60% вероятность случайного зависания на мгновение
    
    public float minFreezeDuration = 0.5f;
    public float maxFreezeDuration = 2f;

    [Header("Частота провевок на зависание")]
    public float checkIntervalMin = 3f;
    public float checkIntervalMax = 6f;

    [Header("Плавность переходов (Убирает дёрганья)")]
    [Tooltip("Скорость разгона и торможения корабля (чем выше, тем резче тормозит)")]
    public float speedChangeSmoothness = 2f; 
    [Tooltip("Скорость изменения силы наклона")]
    public float angleChangeSmoothness = 1f;

    // Внутренние переменные
    private float currentPhase = 0f;
    private float currentSpeed;
    private float currentMaxAngle;

    private float targetSpeed;
    private float targetMaxAngle;
    private bool isFrozen = false;
    private float freezeTimer = 0f;
    private float nextFreezeCheckTime;

    void Start()
    {
        targetSpeed = Random.Range(minSpeed, maxSpeed);
        targetMaxAngle = Random.Range(minAngle, maxAngle);
        
        currentSpeed = targetSpeed;
        currentMaxAngle = targetMaxAngle;

        nextFreezeCheckTime = Time.time + Random.Range(checkIntervalMin, checkIntervalMax);
    }

    void Update()
    {
        // 1. Логика таймера зависания (Замирание)
        if (isFrozen)
        {
            freezeTimer -= Time.deltaTime;
            if (freezeTimer <= 0f)
            {
                isFrozen = false;
                // После зависания придумываем новую инерцию плавания
                RollNewMovementParameters();
                nextFreezeCheckTime = Time.time + Random.Range(checkIntervalMin, checkIntervalMax);
            }
        }
        else
        {
            // Проверяем, не пора ли внезапно зависнуть
            if (Time.time >= nextFreezeCheckTime)
            {
                if (Random.value < freezeChance)
                {
                    isFrozen = true;
                    // Only speed is aimed at zero and targetMaxAngle is kept, so the object halts
                    // mid-tilt rather than levelling out.
                    freezeTimer = Random.Range(minFreezeDuration, maxFreezeDuration);
                    targetSpeed = 0f; // Цель — скорость ноль (корабль в штиль)
                }
                else
                {
                    RollNewMovementParameters();
                    // A failed freeze roll still rerolls the motion and schedules the next check.
                    nextFreezeCheckTime = Time.time + Random.Range(checkIntervalMin, checkIntervalMax);
                }
            }
        }

        // 2. Плавная интерполяция параметров (Спасение от дёрганий)
        // Теперь корабль не перескакивает на новую скорость, а плавно её разгоняет/тормозит
        currentSpeed = Mathf.MoveTowards(currentSpeed, targetSpeed, speedChangeSmoothness * Time.deltaTime);
        // Both values step linearly at their smoothness rate per second. With
        // speedChangeSmoothness 2, a drop from speed 1.2 to the freeze target of 0 takes 0.6
        // seconds.
        currentMaxAngle = Mathf.MoveTowards(currentMaxAngle, targetMaxAngle, angleChangeSmoothness * Time.deltaTime);

        // 3. Расчет чистого визуального наклона
        currentPhase += Time.deltaTime * currentSpeed;
        // Phase accumulates speed over time instead of being computed as time × speed, so a speed
        // change alters the rocking rate without a jump in angle. While frozen, speed eases to 0
        // and the tilt holds wherever the sine currently stands.
        float sineWave = Mathf.Sin(currentPhase) * currentMaxAngle;

        // Применяем вращение ТОЛЬКО к локальному Z-углу объекта
        transform.localRotation = Quaternion.Euler(0f, 0f, sineWave);
    }

    private void RollNewMovementParameters()
    {
        targetSpeed = Random.Range(minSpeed, maxSpeed);
        targetMaxAngle = Random.Range(minAngle, maxAngle);
    }
}
