/*
 * Moves the camera with a deadzone follow, level bounds and a procedural roll tilt, all in
 * LateUpdate. Each frame it first updates the tilt and can turn a light to follow it. This uses
 * the same freeze-or-reroll timer as ShipRocking, eased with SmoothDamp. If a player is set, it
 * then reads the bounds from their anchors. It shifts a target position only when the player
 * leaves the deadzone around that target, clamps the target to the bounds and SmoothDamps the
 * camera toward it. GetCameraTilt exposes the applied tilt.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))] // Гарантирует, что на объекте всегда будет компонент камеры
public class SmartCamera : MonoBehaviour
{
    [Header("Кому следовать")]
    public Transform player;

    [Header("Настройки окна свободы (Дедзона)")]
    [Range(0f, 1f)] public float deadzoneWidthPercent = 0.5f;
    [Range(0f, 1f)] public float deadzoneHeightPercent = 0.4f;
    [Tooltip("Смещение центра дедзоны относительно центра экрана. Отрицательный Y опустит рамку вниз.")]
    public Vector2 deadzoneOffset = Vector2.zero;

    [Header("Плавность следования за ГГ")]
    public float smoothTime = 0.3f;
    private Vector3 currentVelocity = Vector3.zero;
    /// <summary>
    /// The deadzone is centred on this target rather than on the camera's lagging actual position.
    /// </summary>
    private Vector3 targetCamPos;

    [Header("Ограничения уровня (Стены)")]
    public bool useBounds = true;
    /// <summary>
    /// Level corners in world units; both are overwritten every frame by the anchors when those are
    /// assigned.
    /// </summary>
    public Vector2 minBounds;
    public Vector2 maxBounds;

    [Tooltip("Перетащи сюда пустой объект для ЛЕВОГО НИЖНЕГО угла уровня (визуальная настройка)")]
    public Transform boundsMinAnchor;
    [Tooltip("Перетащи сюда пустой объект для ПРАВОГО ВЕРХНЕГО угла уровня (визуальная настройка)")]
    public Transform boundsMaxAnchor;

    [Header("Система качки корабля")]
    public bool enableRocking = true;
    public float minAngle = 0.5f, maxAngle = 1.5f;
    public float minSpeed = 0.5f, maxSpeed = 1.2f;
    [Range(0f, 1f)] public float freezeChance = 0.6f;
    public float minFreezeDuration = 0.5f, maxFreezeDuration = 2f;
    public float checkIntervalMin = 3f, checkIntervalMax = 6f;

    [Header("Плавность качки (Амортизация)")]
    public float rockingSmoothTime = 0.4f;
    public float speedSmoothTime = 0.5f;

    // Внутренние переменные для плавной качки
    private float currentPhase = 0f;
    private float currentSpeed;
    private float currentMaxAngle;
    private float targetSpeed;
    private float targetMaxAngle;
    private bool isFrozen = false;
    private float freezeTimer = 0f;
    private float nextFreezeCheckTime;

    // Переменные для SmoothDamp
    private float speedVelocity = 0f, angleVelocity = 0f, zRotationVelocity = 0f;
    /// <summary>
    /// The tilt actually applied, smoothed from the raw sine; read through GetCameraTilt.
    /// </summary>
    private float currentZRotation = 0f;

    [Header("Синхронизация солнечных лучей (Внешний свет)")]
    public Transform deckRayLight; // Перетащи сюда Global Light 2D
    public bool syncLightWithSun = true;
    public float lightEffectMultiplier = 1f;
    /// <summary>
    /// Light's Z angle at Start; the scaled tilt is added on top of it.
    /// </summary>
    private float lightInitialZRotation = 0f;

    private Camera cam;

    public float GetCameraTilt => currentZRotation;

    void Start()
    {
        cam = GetComponent<Camera>();

        // Starts centred on the player, keeping the camera's own depth, so the first frames do not
        // glide from the scene position.
        if (player != null)
        {
            targetCamPos = new Vector3(player.position.x, player.position.y, transform.position.z);
            transform.position = targetCamPos;
        }

        // Инициализация параметров качки
        targetSpeed = Random.Range(minSpeed, maxSpeed);
        targetMaxAngle = Random.Range(minAngle, maxAngle);
        currentSpeed = targetSpeed;
        currentMaxAngle = targetMaxAngle;
        nextFreezeCheckTime = Time.time + Random.Range(checkIntervalMin, checkIntervalMax);

        if (deckRayLight != null)
        {
            lightInitialZRotation = deckRayLight.eulerAngles.z;
        }
    }

    void LateUpdate()
    {
        // 1. СЕГМЕНТ: КАЧКА КОРАБЛЯ
        if (enableRocking) UpdateRockingLogic();
        // Rocking runs even without a player; only the follow logic needs one.
        if (player == null) return;

        // 2. СЕГМЕНТ: ОБНОВЛЕНИЕ ЯКОРЕЙ
        if (boundsMinAnchor != null) 
            minBounds = boundsMinAnchor.position;
        
        if (boundsMaxAnchor != null) 
            maxBounds = boundsMaxAnchor.position;

        // 3. СЕГМЕНТ: ФИЗИКА ДЕДЗОНЫ ПО ОСЯМ
        float halfScreenHeight = cam.orthographicSize;
        // Orthographic half extents in world units: size 5 at 16:9 gives a half height of 5 and a
        // half width of about 8.89.
        float halfScreenWidth = halfScreenHeight * cam.aspect;

        float halfDeadzoneWidth = halfScreenWidth * deadzoneWidthPercent;
        float halfDeadzoneHeight = halfScreenHeight * deadzoneHeightPercent;

        // A half width of 8.89 with deadzoneWidthPercent 0.5 gives a half deadzone of 4.44. The
        // player may then roam ±4.44 around the target x, plus the offset, before the target
        // moves.
        float deadzoneLeftEdge = (targetCamPos.x + deadzoneOffset.x) - halfDeadzoneWidth;
        float deadzoneRightEdge = (targetCamPos.x + deadzoneOffset.x) + halfDeadzoneWidth;
        float deadzoneBottomEdge = (targetCamPos.y + deadzoneOffset.y) - halfDeadzoneHeight;
        float deadzoneTopEdge = (targetCamPos.y + deadzoneOffset.y) + halfDeadzoneHeight;

        // Горизонтальное сдвижение
        if (player.position.x > deadzoneRightEdge)
        {
            // Moves the target just far enough to put the player on the right edge. For example,
            // target 0, half deadzone 4.44 and player at 5 give a new target of 0.56.
            targetCamPos.x = player.position.x - deadzoneOffset.x - halfDeadzoneWidth;
        }
        else if (player.position.x < deadzoneLeftEdge)
        {
            targetCamPos.x = player.position.x - deadzoneOffset.x + halfDeadzoneWidth;
        }

        // Вертикальное сдвижение
        if (player.position.y > deadzoneTopEdge)
        {
            targetCamPos.y = player.position.y - deadzoneOffset.y - halfDeadzoneHeight;
        }
        else if (player.position.y < deadzoneBottomEdge)
        {
            targetCamPos.y = player.position.y - deadzoneOffset.y + halfDeadzoneHeight;
        }

        // 4. СЕГМЕНТ: РАЗРЕШЕНИЕ ЯКОРЕЙ И ОГРАНИЧЕНИЙ
        if (useBounds)
        {
            // Min and Max let the two corners be given in either order.
            float mapMinX = Mathf.Min(minBounds.x, maxBounds.x);
            float mapMaxX = Mathf.Max(minBounds.x, maxBounds.x);
            float mapMinY = Mathf.Min(minBounds.y, maxBounds.y);
            float mapMaxY = Mathf.Max(minBounds.y, maxBounds.y);

            // The camera centre must stay half a screen inside each edge so the view never extends
            // past the level.
            float cameraLimitMinX = mapMinX + halfScreenWidth;
            float cameraLimitMaxX = mapMaxX - halfScreenWidth;
            float cameraLimitMinY = mapMinY + halfScreenHeight;
            float cameraLimitMaxY = mapMaxY - halfScreenHeight;

            // When the level is narrower than the view, the limits cross; the camera is then
            // centred on the level along that axis instead.
            if (cameraLimitMinX < cameraLimitMaxX)
                targetCamPos.x = Mathf.Clamp(targetCamPos.x, cameraLimitMinX, cameraLimitMaxX);
            else
                targetCamPos.x = (mapMinX + mapMaxX) / 2f;

            if (cameraLimitMinY < cameraLimitMaxY)
                targetCamPos.y = Mathf.Clamp(targetCamPos.y, cameraLimitMinY, cameraLimitMaxY);
            else
                targetCamPos.y = (mapMinY + mapMaxY) / 2f;
        }

        // 5. СЕГМЕНТ: ЗАВЕРШЕНИЕ
        targetCamPos.z = transform.position.z;
        // currentVelocity carries the easing velocity between frames; with smoothTime 0.3, the
        // camera reaches the target in roughly that time.
        transform.position = Vector3.SmoothDamp(transform.position, targetCamPos, ref currentVelocity, smoothTime);
    }

    /// <summary>
    /// Each stage is eased by SmoothDamp. Speed and amplitude move toward their targets, then the
    /// applied tilt moves toward the raw sine value, which softens direction reversals.
    /// </summary>
    private void UpdateRockingLogic()
    {
        // Таймер зависания
        if (isFrozen)
        {
            freezeTimer -= Time.deltaTime;
            if (freezeTimer <= 0f) 
            { 
                isFrozen = false; 
                RollNewRockingParameters(); 
                nextFreezeCheckTime = Time.time + Random.Range(checkIntervalMin, checkIntervalMax); 
            }
        }
        else if (Time.time >= nextFreezeCheckTime)
        {
            if (Random.value < freezeChance)
            {
                isFrozen = true;
                freezeTimer = Random.Range(minFreezeDuration, maxFreezeDuration);
                targetSpeed = 0f;
            }
            else 
            { 
                RollNewRockingParameters(); 
                nextFreezeCheckTime = Time.time + Random.Range(checkIntervalMin, checkIntervalMax); 
            }
        }

        // Плавное SmoothDamp
        currentSpeed = Mathf.SmoothDamp(currentSpeed, targetSpeed, ref speedVelocity, speedSmoothTime);
        // Amplitude smoothing uses a fixed 0.3 s, not an inspector field.
        currentMaxAngle = Mathf.SmoothDamp(currentMaxAngle, targetMaxAngle, ref angleVelocity, 0.3f);

        currentPhase += Time.deltaTime * currentSpeed;
        float sineWave = Mathf.Sin(currentPhase) * currentMaxAngle;
        currentZRotation = Mathf.SmoothDamp(currentZRotation, sineWave, ref zRotationVelocity, rockingSmoothTime);

        // Нативный поворот камеры
        transform.localRotation = Quaternion.Euler(0f, 0f, currentZRotation);

        // --- СИНХРОНИЗАЦИЯ СОЛНЕЧНЫХ ЛУЧЕЙ ---
        if (deckRayLight != null && syncLightWithSun)
        {
            // Луч должен идти в том же направлении, что и корпус корабля (камера)
            // Чтобы работал ТОЛЬКО currentZRotation камеры, мы суммируем его 
            // с начальным поворотом луча.
            float finalLightZAngle = lightInitialZRotation + (currentZRotation * lightEffectMultiplier);
            
            // Sets world rotation, so the light's angle is exactly its initial angle plus the
            // scaled tilt, whatever its parent does.
            deckRayLight.rotation = Quaternion.Euler(0f, 0f, finalLightZAngle);
        }
    }

    private void RollNewRockingParameters()
    {
        targetSpeed = Random.Range(minSpeed, maxSpeed);
        targetMaxAngle = Random.Range(minAngle, maxAngle);
    }

    /// <summary>
    /// Draws the bounds in blue, and the deadzone in green around the camera's current position
    /// rather than its target. Full screen size times the percents matches the half-size maths in
    /// LateUpdate.
    /// </summary>
    void OnDrawGizmos()
    {
        // cam is only set in Start, so it is fetched here for drawing in edit mode.
        if (!cam) cam = GetComponent<Camera>();
        if (!cam) return;

        if (useBounds)
        {
            Gizmos.color = Color.blue;
            float mapMinX = Mathf.Min(minBounds.x, maxBounds.x);
            float mapMaxX = Mathf.Max(minBounds.x, maxBounds.x);
            float mapMinY = Mathf.Min(minBounds.y, maxBounds.y);
            float mapMaxY = Mathf.Max(minBounds.y, maxBounds.y);

            Vector3 center = new Vector3((mapMinX + mapMaxX) / 2f, (mapMinY + mapMaxY) / 2f, 0f);
            Vector3 size = new Vector3(mapMaxX - mapMinX, mapMaxY - mapMinY, 1f);
            Gizmos.DrawWireCube(center, size);
        }

        Gizmos.color = Color.green;
        float height = cam.orthographicSize * 2f;
        float width = height * cam.aspect;
        Gizmos.DrawWireCube(transform.position + new Vector3(deadzoneOffset.x, deadzoneOffset.y, 0), new Vector3(width * deadzoneWidthPercent, height * deadzoneHeightPercent, 0.1f));
    }
}
