/*
 * Runs a 2D rat enemy as a state machine over RatState. Each frame, Update counts down timers,
 * shows or hides the glowing eyes, and picks the next state. It bases that choice on distance,
 * line of sight, the player's height, the light the player holds and any lit save point nearby.
 * FixedUpdate then drives the Rigidbody2D for that state, jumps over steps and reacts to walls or
 * to being pinned. Ledge backoff, attack wind-up, leap, retreat and the panic dash are locked: the
 * chooser skips them and they end only through their own timers. HearNoise and TakeDamage are the
 * outside inputs, and a fatal hit disables the AI and destroys the object after a fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class RatAI : MonoBehaviour
{
    /// <summary>
    /// PreparingAttack, LeapAttacking, Retreating and LedgeBackingOff are entered only by the
    /// attack, hit and wall code, never picked by DetermineNextState. FleeResting is the pause that
    /// follows a flee.
    /// </summary>
    public enum RatState { Roaming, Chasing, Stalking, Fleeing, PreparingAttack, LeapAttacking, Retreating, LedgeBackingOff, FleeResting }
    
    [Header("=== ТЕКУЩЕЕ СОСТОЯНИЕ ===")]
    [Tooltip("Текущее поведение крысы (для дебага в инспекторе)")]
    public RatState currentState;

    [Header("=== НАСТРОЙКИ ТИПА КРЫСЫ ===")]
    [Tooltip("Агрессивная ли крыса по умолчанию?")]
    public bool isAggressive;

    [Tooltip("Максимальное здоровье крысы")]
    public float maxHealth = 2f;

    [Tooltip("Задержка перед началом регенерации здоровья (в секундах)")]
    public float regenDelay = 40f;
    private float currentHealth;
    /// <summary>
    /// Only grows while health is below maximum, and is reset to zero by every hit.
    /// </summary>
    private float regenTimer;

    [Header("=== ХАРАКТЕР И ХИТРОСТЬ ===")]
    [Tooltip("Шанс впасть в ярость при низком здоровье (в процентах)")]
    public float berserkChance = 35f;

    [Tooltip("Будет ли крыса преследовать игрока в темноте, если потеряет след?")]
    public bool willPursuePlayer = true;

    /// <summary>
    /// Never cleared once set. While set, the player's light is ignored and chaseSpeed stays raised
    /// by 25%.
    /// </summary>
    private bool isBerserkMode;
    /// <summary>
    /// Picked once in Start between minAttackRange and maxAttackRange. ChasePlayer tries to hold
    /// this X distance, and an attack may start within it plus 0.25.
    /// </summary>
    private float randomizedAttackRange;

    [Header("=== НАСТРОЙКИ ДИСТАНЦИИ АТАКИ ===")]
    [Tooltip("Минимальная дистанция по X, на которой крыса может остановиться и начать атаку")]
    public float minAttackRange = 0.9f;
    [Tooltip("Максимальная дистанция по X, на которой крыса может остановиться и начать атаку")]
    public float maxAttackRange = 1.5f;

    [Header("=== ПАРАМЕТРЫ АТАКИ ===")]
    [Tooltip("Урон, наносимый игроку за один укус")]
    public int damage = 1;
    [Tooltip("Базовая перезарядка между атаками (в секундах)")]
    public float attackCooldown = 2f;
    [Tooltip("Максимальный радиус атаки для обычной крысы")]
    public float normalAttackRadius = 1.3f;
    [Tooltip("Максимальный радиус атаки для агрессивной крысы")]
    public float aggressiveAttackRadius = 1.8f;
    [Tooltip("Штраф к перезарядке атаки, если крыса получила урон во время подготовки")]
    public float hitAttackCooldownPenalty = 1.5f;
    /// <summary>
    /// Set in Start from isAggressive. Read by the stuck test in HandleUnreachableCountdown and by
    /// the distance at which a retreat ends.
    /// </summary>
    private float currentAttackRadius;
    private float currentAttackCooldown;
    /// <summary>
    /// Time.time before which no new attack may start, written when a retreat ends and on each hit.
    /// </summary>
    private float nextAttackTime;

    [Header("=== ДВИЖЕНИЕ И СКОРОСТИ ===")]
    [Tooltip("Скорость спокойного патрулирования")]
    public float roamSpeed = 1.2f;
    [Tooltip("Скорость бега за игроком")]
    public float chaseSpeed = 2.5f;
    [Tooltip("Скорость панического бегства от света")]
    public float fleeSpeed = 3.2f;
    
    /// <summary>
    /// Shared movement sign, +1 or -1, written by most states. CheckObstaclesAndJump falls back on
    /// it when horizontal speed is near zero, and the panic dash and attack lunge move along it.
    /// </summary>
    private float currentDirection = 1f;
    /// <summary>
    /// Only Roam steers by this. Other code sets it so that, after giving up, the rat walks away
    /// from the player.
    /// </summary>
    private bool movingRight = true;

    [Header("=== ЗОНА ПАТРУЛЯ ===")]
    [Tooltip("Левая точка патрулирования (необязательно)")]
    public Transform leftPoint;
    [Tooltip("Правая точка патрулирования (необязательно)")]
    public Transform rightPoint;
    [Tooltip("Радиус автопатрулирования от начальной точки, если пустые точки выше")]
    public float autoPatrolRange = 3.5f;
    
    /// <summary>
    /// World X limits of the patrol, fixed once in Start, either from the two points or around the
    /// spawn position.
    /// </summary>
    private float localLeftX;
    private float localRightX;

    [Header("=== СИСТЕМА ШУМА ===")]
    [Tooltip("Время, в течение которого крыса проверяет место шума")]
    public float noiseAlertDuration = 5f;
    /// <summary>
    /// While set, the rat treats the player as engaging even without line of sight. Cleared by its
    /// timer, by starting to flee, and by giving up a chase.
    /// </summary>
    private bool isAlertedByNoise;
    private float noiseAlertTimer;

    [Header("=== ОГРАНИЧЕНИЕ ВИДИМОСТИ ГЛАЗ ===")]
    [Tooltip("Объект светящихся глаз крысы")]
    public GameObject eyeLights;
    [Tooltip("Максимальная дистанция по X, на которой видны глаза в темноте")]
    public float eyeMaxXDist = 9f;
    [Tooltip("Максимальная дистанция по Y, на которой видны глаза в темноте")]
    public float eyeMaxYDist = 2.2f;

    [Header("=== НАСТРОЙКИ 3D ЗВУКА ===")]
    [Tooltip("Дистанция полного 100% звука крысы для менеджера")]
    public float audioMinDistance = 1.5f;
    [Tooltip("Дистанция, на которой звук крысы полностью затухает в менеджере")]
    public float audioMaxDistance = 11f;

    [Header("=== ФИЗИКА И СЛОИ ===")]
    [Tooltip("Здесь должна быть ТОЛЬКО геометрия трюма/стены. Исключи отсюда слои ящиков!")]
    public LayerMask obstacleLayer;

    [Tooltip("Дистанция проверки препятствия перед собой")]
    public float obstacleCheckDist = 0.6f;
    [Tooltip("Сила обычного прыжка на уступ")]
    public float jumpForce = 4.5f;
    [Tooltip("Сила высокого прыжка, если препятствие высокое")]
    public float highJumpForce = 6.2f;

    [Header("=== ЛОГИКА ШУРМА УСТУПОВ ===")]
    [Tooltip("Время отката назад, если крыса уткнулась в стену")]
    public float ledgeBackoffDuration = 0.25f;

    /// <summary>
    /// Counts backoffs from a tall wall during a chase. The first MAX_WALL_RETRIES hits back off,
    /// and the next one makes the rat give up and roam. ResetLedgeRetries clears it whenever the
    /// chase context changes.
    /// </summary>
    private int wallRetryCount = 0;
    private const int MAX_WALL_RETRIES = 2;
    private float backoffTimer;
    /// <summary>
    /// Opposite of the direction the rat was moving when it hit the wall.
    /// </summary>
    private float backoffDirection = 1f;

    [Header("=== НАСТРОЙКИ ВЫСОТЫ ===")]
    [Tooltip("Максимальная высота игрока, при которой крыса считает его доступным на земле")]
    public float maxNormalAttackHeight = 1.2f;

    /// <summary>
    /// Set when a retreat ends while the player is still above ground height. It blocks further
    /// leaps at a raised player until the player comes back within ground height.
    /// </summary>
    private bool hasDoneDesperateAttack = false;
    /// <summary>
    /// Set by ChasePlayer while the player is at ground height. If the player then climbs, one leap
    /// upward is still allowed.
    /// </summary>
    private bool isActivelyChasingOnGround = false;

    [Header("=== ТАЙМИНГИ И БУФЕРЫ ===")]
    [Tooltip("Через сколько секунд крыса сдается, если игрок залез на недосягаемый ящик")]
    public float unreachableThreshold = 15f;
    [Tooltip("Время спокойствия крысы после того, как она потеряла игрока на ящике")]
    public float aggroCooldownDuration = 4f;
    [Tooltip("Радиус гарантированного обнаружения игрока (даже спиной или без линии взгляда)")]
    public float emergencyAggroRadius = 1.8f;
    [Tooltip("Буферная безопасная зона вокруг радиуса света игрока")]
    public float lightBufferZone = 1f;
    
    /// <summary>
    /// Grows while the player seems unreachable and decays at the same rate otherwise, so brief
    /// blocks do not add up quickly.
    /// </summary>
    private float unreachableTimer;
    private float aggroCooldownTimer;
    
    private float attackTimer;
    private float preAttackTimer;
    private float retreatMoveTimer;
    /// <summary>
    /// Counts time with the player beyond maxVerticalReach during a chase. It is reset only when
    /// the player is back within reach.
    /// </summary>
    private float forgetTimer;
    private float wallStuckTimer;

    /// <summary>
    /// While set, the rat dashes toward and past the player at 1.2 times flee speed, and
    /// DetermineNextState does nothing.
    /// </summary>
    private bool isPanicOverride;
    private float panicOverrideTimer;

    /// <summary>
    /// Keeps the rat fleeing for at least MIN_FLEE_DURATION after a flee starts, even if the light
    /// trigger is gone.
    /// </summary>
    private float minFleeTimer;
    private const float MIN_FLEE_DURATION = 2.0f;

    private float fleeRestTimer;
    /// <summary>
    /// Length of the stop after a flee before the rat returns to roaming, unless the light comes
    /// close again.
    /// </summary>
    private float fleeRestDuration = 1.5f;

    /// <summary>
    /// Set when the rat gives up on a player standing high. It blocks aggro until the player is
    /// within 0.8 vertically, a noise is heard, or the rat is hit.
    /// </summary>
    private bool isWaitingForPlayerToDescend;

    [Header("=== БОЕВОЙ ПРЫЖОК ===")]
    [Tooltip("Сила рывка атаки по горизонтали")]
    public float attackDashX = 5f;
    [Tooltip("Сила прыжка атаки по вертикали")]
    public float attackDashY = 2.5f;
    [Tooltip("Длительность фазы прыжка атаки")]
    public float attackDuration = 0.35f;

    [Header("=== ДИСТАНЦИИ ОБНАРУЖЕНИЯ ===")]
    [Tooltip("Дальность прямой видимости игрока глазами")]
    public float detectionRadius = 5f;
    [Tooltip("Максимальная высота игрока, на которой крыса еще пытается его замечать")]
    public float maxVerticalReach = 2.5f;
    /// <summary>
    /// Start overwrites this with 9 seconds for aggressive rats and 5 for others.
    /// </summary>
    private float currentForgetTimeDuration = 5f;

    [Header("=== ЛОКАЛЬНЫЕ ЗВУКИ ДВИЖЕНИЯ (Для симультанного шуршания) ===")]
    public AudioSource audioSource;
    public AudioClip soundWalk;
    public AudioClip soundRun;
    
    [Header("=== НАСТРОЙКИ ЗВУКОВ ДВИЖЕНИЯ КРЫСЫ (ТАЙМЕРЫ) ===")]
    [SerializeField] private float ratWalkStepInterval = 0.45f; 
    [SerializeField] private float ratRunStepInterval = 0.28f;  
    private float ratStepTimer;

    private Transform playerTransform;
    private PlayerMovement playerMovement;
    private PocketLightSystem playerPockets;
    private Rigidbody2D rb;
    /// <summary>
    /// Once true, Update, FixedUpdate, HearNoise, TakeDamage and FlipSprite all return at once.
    /// </summary>
    private bool isDead = false;

    /// <summary>
    /// Countdown until ChasePlayer picks a new random search direction under a raised player.
    /// </summary>
    private float searchTimer;
    private float searchDirection = 1f;

    /// <summary>
    /// Rolls this rat's random traits, sets up the patrol zone and finds the player. Later methods
    /// read these cached references and values.
    /// </summary>
    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource != null)
        {
            // Full 3D blend with logarithmic rolloff between the two audio distances, matching the
            // range passed to AudioManager.
            audioSource.spatialBlend = 1f; 
            audioSource.minDistance = audioMinDistance;
            audioSource.maxDistance = audioMaxDistance;
            audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
        }
        
        randomizedAttackRange = Random.Range(minAttackRange, maxAttackRange);
        
        // One factor scales both roamSpeed and autoPatrolRange. For example, 0.9 turns roamSpeed
        // 1.2 into 1.08 and range 3.5 into 3.15. Chase and flee speeds get separate ±10% rolls.
        float randomBioFactor = Random.Range(0.85f, 1.15f);
        roamSpeed *= randomBioFactor;
        chaseSpeed *= Random.Range(0.9f, 1.1f);
        fleeSpeed *= Random.Range(0.9f, 1.1f);
        autoPatrolRange *= randomBioFactor;

        movingRight = Random.value > 0.5f;
        currentHealth = maxHealth;
        currentAttackCooldown = attackCooldown;
        currentForgetTimeDuration = isAggressive ? 9f : 5f;

        currentAttackRadius = isAggressive ? aggressiveAttackRadius : normalAttackRadius;

        unreachableThreshold = isAggressive ? 10f : 5f;

        if (isAggressive)
        {
            willPursuePlayer = Random.value > 0.3f;
        }
        else
        {
            willPursuePlayer = true;
        }

        // Detaches the patrol points from the rat's hierarchy so they stay fixed in the world;
        // their X is still read once below.
        if (leftPoint != null) leftPoint.parent = null;
        if (rightPoint != null) rightPoint.parent = null;

        // If either point is missing, both are ignored and the zone is centred on the spawn. For
        // example, spawn X 10 with range 3.5 gives 6.5 to 13.5.
        if (leftPoint == null || rightPoint == null)
        {
            localLeftX = transform.position.x - autoPatrolRange;
            localRightX = transform.position.x + autoPatrolRange;
        }
        else
        {
            localLeftX = leftPoint.position.x;
            localRightX = rightPoint.position.x;
        }

        // Looks the player up by tag first and falls back to any PlayerMovement in the scene. If
        // neither is found, Update keeps the rat roaming.
        GameObject playerObj = GameObject.FindWithTag("Player");
        if (playerObj == null)
        {
            playerObj = FindAnyObjectByType<PlayerMovement>()?.gameObject;
        }

        if (playerObj != null)
        {
            playerTransform = playerObj.transform;
            playerMovement = playerObj.GetComponent<PlayerMovement>();
            playerPockets = playerObj.GetComponent<PocketLightSystem>();
        }
    }

    /// <summary>
    /// Timers and eye visibility run even without a live player. State choice and footsteps run
    /// only while a player exists and is alive; otherwise the rat is forced back to Roaming.
    /// </summary>
    private void Update()
    {
        if (isDead) return;

        UpdateTimers();
        UpdateEyeVisibility();

        if (playerTransform == null || (playerMovement != null && playerMovement.IsDead))
        {
            if (currentState != RatState.Roaming)
            {
                SetState(RatState.Roaming);
            }
            return;
        }

        DetermineNextState();
        UpdateAudio();
    }

    /// <summary>
    /// Runs after Update has chosen the state. The obstacle check comes after the state's movement,
    /// so a jump or a wall reaction can override the velocity set for this step.
    /// </summary>
    private void FixedUpdate()
    {
        if (isDead) return;

        ExecuteCurrentState();
        CheckObstaclesAndJump();
        HandleWallStuckCheck();
    }

    /// <summary>
    /// aggroCooldownTimer and minFleeTimer may drop below zero; callers only test them against
    /// zero.
    /// </summary>
    private void UpdateTimers()
    {
        if (aggroCooldownTimer > 0f)
        {
            aggroCooldownTimer -= Time.deltaTime;
        }

        if (minFleeTimer > 0f)
        {
            minFleeTimer -= Time.deltaTime;
        }

        if (isAlertedByNoise)
        {
            noiseAlertTimer -= Time.deltaTime;
            if (noiseAlertTimer <= 0f)
            {
                isAlertedByNoise = false;
            }
        }

        if (currentHealth < maxHealth)
        {
            regenTimer += Time.deltaTime;
            if (regenTimer >= regenDelay)
            {
                currentHealth = maxHealth;
                regenTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Example: with the player 8 units away in X and 2.5 in Y, the eyes turn off because 2.5
    /// exceeds eyeMaxYDist of 2.2.
    /// </summary>
    private void UpdateEyeVisibility()
    {
        if (eyeLights == null) return;

        if (playerTransform == null || isDead)
        {
            eyeLights.SetActive(false);
            return;
        }

        float xDist = Mathf.Abs(transform.position.x - playerTransform.position.x);
        float yDist = Mathf.Abs(transform.position.y - playerTransform.position.y);

        bool isClose = xDist <= eyeMaxXDist && yDist <= eyeMaxYDist;
        eyeLights.SetActive(isClose);
    }

    /// <summary>
    /// The radius is measured from the noise source to the rat, so each noise decides its own
    /// reach. The alert sound plays only when the rat was roaming.
    /// </summary>
    public void HearNoise(Vector2 noiseSourcePosition, float radius)
    {
        if (isDead) return;

        float distanceToNoise = Vector2.Distance(transform.position, noiseSourcePosition);
        
        if (distanceToNoise <= radius)
        {
            if (currentState == RatState.Roaming && AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Alert, transform.position, audioMinDistance, audioMaxDistance);
            }

            isAlertedByNoise = true;
            noiseAlertTimer = noiseAlertDuration;
            // Clearing this lets a noise pull a rat back into a chase it had given up because the
            // player was too high.
            isWaitingForPlayerToDescend = false;
        }
    }

    /// <summary>
    /// Checks run in priority order, and the first match returns: locked states; fleeing from a
    /// light or a lit save point; the minimum flee time; rest after fleeing; attack or chase;
    /// otherwise roam. It runs in Update, so its timers use Time.deltaTime.
    /// </summary>
    private void DetermineNextState()
    {
        if (
            currentState == RatState.LedgeBackingOff || 
            isPanicOverride ||
            currentState == RatState.PreparingAttack || 
            currentState == RatState.LeapAttacking || 
            currentState == RatState.Retreating)
        {
            return;
        }

        float distanceToPlayer = Vector2.Distance(transform.position, playerTransform.position);
        float xDistanceToPlayer = Mathf.Abs(playerTransform.position.x - transform.position.x);
        float yDistanceToPlayer = Mathf.Abs(playerTransform.position.y - transform.position.y);
        // Line of sight is blocked only by colliders on obstacleLayer.
        RaycastHit2D hit = Physics2D.Linecast(transform.position, playerTransform.position, obstacleLayer);
        bool hasDirectLOS = hit.collider == null;

        bool playerIsOnGround = (yDistanceToPlayer <= maxNormalAttackHeight);
        if (playerIsOnGround)
        {
            hasDoneDesperateAttack = false;

            // Resuming after giving up needs a tighter vertical match of 0.8 than the ground test.
            if (isWaitingForPlayerToDescend && yDistanceToPlayer <= 0.8f)
            {
                isWaitingForPlayerToDescend = false;
            }
        }

        // Aggressive rats are not scared by a match, and a berserk rat ignores every light.
        bool playerHoldsLight = playerPockets != null && playerPockets.currentLight != PocketLightSystem.LightType.None;
        if (playerHoldsLight && isAggressive && playerPockets.currentLight == PocketLightSystem.LightType.Match)
        {
            playerHoldsLight = false;
        }
        
        if (isBerserkMode) 
        {
            playerHoldsLight = false;
        }

        bool isWithinVerticalLimit = yDistanceToPlayer <= maxVerticalReach;
        float currentLightRadius = GetPlayerLightRadius();
        // Example: light radius 3 and buffer 1 give a flee threshold of 4. While already fleeing
        // it is 5.5, so the rat does not flicker in and out of fleeing at the edge.
        float dynamicFleeThreshold = currentLightRadius + lightBufferZone;

        if (currentState == RatState.Fleeing) dynamicFleeThreshold += 1.5f; 

        // The player counts as engaging when visible outside the aggro cooldown, inside the
        // emergency radius, or when a noise alert is active.
        bool playerIsAggressor = (hasDirectLOS && aggroCooldownTimer <= 0f) || (distanceToPlayer <= emergencyAggroRadius) || isAlertedByNoise;
        bool triggerFleeLogic = (playerIsAggressor && playerHoldsLight && distanceToPlayer <= dynamicFleeThreshold) && isWithinVerticalLimit;

        // A non-aggressive rat that is already fleeing keeps fleeing up to a further 1.5 units. In
        // the example above that makes 7.
        if (currentState == RatState.Fleeing && playerHoldsLight && isWithinVerticalLimit && !isAggressive && distanceToPlayer <= dynamicFleeThreshold + 1.5f)
        {
            triggerFleeLogic = true;
        }

        // Once stalking, an aggressive pursuer keeps stalking while the lit player is within
        // detectionRadius, even without line of sight.
        if (currentState == RatState.Stalking && playerHoldsLight && isWithinVerticalLimit && isAggressive && willPursuePlayer && distanceToPlayer <= detectionRadius)
        {
            triggerFleeLogic = true; 
        }

        float distToSavePoint;
        float savePointRadius;
        SavePoint nearestSavePoint = GetNearestActiveSavePoint(out distToSavePoint, out savePointRadius);
        // A lit save point scares every rat within its light radius plus the buffer, whether or
        // not the player is near.
        bool triggerSavePointFlee = (nearestSavePoint != null && distToSavePoint <= savePointRadius + lightBufferZone);

        if (triggerFleeLogic || triggerSavePointFlee)
        {
            ResetLedgeRetries();
            unreachableTimer = 0f;
            
            // Aggressive pursuers circle at the edge of the light instead of running. Every other
            // rat flees, and the minimum flee time is set only on entry so that repeated triggers
            // do not extend it.
            if (isAggressive && willPursuePlayer)
            {
                SetState(RatState.Stalking);
            }
            else
            {
                isAlertedByNoise = false;
                
                if (currentState != RatState.Fleeing)
                {
                    minFleeTimer = MIN_FLEE_DURATION;
                }
                
                SetState(RatState.Fleeing);
            }
            return;
        }

        // Keeps fleeing for the rest of the minimum time even after the light trigger has ended.
        if (minFleeTimer > 0f)
        {
            SetState(RatState.Fleeing);
            return;
        }

        // When the minimum time runs out, the rat stops once for fleeRestDuration before it may
        // roam again.
        if (currentState == RatState.Fleeing && minFleeTimer <= 0f)
        {
            SetState(RatState.FleeResting);
            fleeRestTimer = fleeRestDuration;
            return;
        }

        if (currentState == RatState.FleeResting)
        {
            // While resting, only the actual light radius plus 0.1 sends the rat fleeing again.
            // That is a smaller zone than the flee threshold.
            if ((playerIsAggressor || isAlertedByNoise) && playerHoldsLight && distanceToPlayer <= currentLightRadius + 0.1f)
            {
                SetState(RatState.Fleeing);
                minFleeTimer = MIN_FLEE_DURATION;
                return;
            }

            fleeRestTimer -= Time.deltaTime;
            rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);

            if (fleeRestTimer <= 0f)
            {
                SetState(RatState.Roaming);
            }
            
            UpdateAudio();
            return;
        }

        bool canAggroCurrently = !isWaitingForPlayerToDescend;

        // Aggressive rats that rolled no pursuit ignore a seen player unless a noise alerted them
        // or the player is inside the emergency radius.
        if (isAggressive && !willPursuePlayer && !isAlertedByNoise && distanceToPlayer > emergencyAggroRadius)
        {
            canAggroCurrently = false;
        }

        // Detection range is checked on X only, and the vertical limit is handled separately
        // below.
        if (canAggroCurrently && (playerIsAggressor) && xDistanceToPlayer <= detectionRadius)
        {
            if (isWithinVerticalLimit)
            {
                forgetTimer = 0f; 
                
                // An attack needs no scaring light, the player within the attack range plus 0.25
                // in X, and the cooldown to be over. For example, a range of 1.2 allows a lunge at
                // an X distance of 1.45 or less.
                if (!playerHoldsLight && xDistanceToPlayer <= randomizedAttackRange + 0.25f && Time.time >= nextAttackTime)
                {
                    // With the player above ground height, one desperate leap is allowed if the
                    // rat was chasing on the ground and has not leapt yet.
                    bool shouldExecuteAttack = playerIsOnGround || (isActivelyChasingOnGround && !hasDoneDesperateAttack);

                    if (shouldExecuteAttack)
                    {
                        ResetLedgeRetries();
                        unreachableTimer = 0f;
                        StartAttackSequence();
                        return;
                    }
                }

                // Engaging through the emergency radius or a noise also ends any running aggro
                // cooldown early.
                if (aggroCooldownTimer > 0f)
                {
                    ResetAggroCooldown(); 
                }

                SetState(RatState.Chasing);
                HandleUnreachableCountdown(yDistanceToPlayer);
            }
            else
            {
                forgetTimer += Time.deltaTime;
                
                if (forgetTimer >= currentForgetTimeDuration)
                {
                    ResetLedgeRetries();
                    SetState(RatState.Roaming);
                }
                else
                {
                    SetState(RatState.Chasing);
                    HandleUnreachableCountdown(yDistanceToPlayer);
                }
            }
        }
        else
        {
            // Losing the player clears every chase flag, so the next engagement starts fresh.
            ResetLedgeRetries();
            unreachableTimer = 0f; 
            isAlertedByNoise = false;
            hasDoneDesperateAttack = false;
            isActivelyChasingOnGround = false;
            SetState(RatState.Roaming);
        }
    }

    private void ResetAggroCooldown()
    {
        aggroCooldownTimer = 0f;
    }

    /// <summary>
    /// Runs in FixedUpdate. Locked states advance by their own timers here; the free states pick
    /// their movement routine.
    /// </summary>
    private void ExecuteCurrentState()
    {
        if (
            currentState == RatState.LedgeBackingOff || 
            isPanicOverride ||
            currentState == RatState.PreparingAttack || 
            currentState == RatState.LeapAttacking || 
            currentState == RatState.Retreating)
        {
            if (isPanicOverride)
            {
                // The panic dash runs toward the player's side. It ends after 1 second, or once
                // the rat is 0.6 past the player in the dash direction; for example, dashing right
                // past a player at X 5 ends beyond X 5.6.
                panicOverrideTimer -= Time.fixedDeltaTime;
                rb.linearVelocity = new Vector2(currentDirection * fleeSpeed * 1.2f, rb.linearVelocity.y);
                FlipSprite(currentDirection);
                
                float rightDist = transform.position.x - playerTransform.position.x;
                bool isSafe = (currentDirection > 0 && rightDist > 0.6f) || (currentDirection < 0 && rightDist < -0.6f);
                
                if (panicOverrideTimer <= 0f || isSafe)
                {
                    isPanicOverride = false;
                    SetState(RatState.Fleeing);
                }
            }
            else if (currentState == RatState.LedgeBackingOff)
            {
                // Backs away from the wall at chase speed for ledgeBackoffDuration, then returns
                // to Chasing to try again.
                backoffTimer -= Time.fixedDeltaTime;
                rb.linearVelocity = new Vector2(backoffDirection * chaseSpeed, rb.linearVelocity.y);
                
                FlipSprite(backoffDirection);
                
                if (backoffTimer <= 0f)
                {
                    SetState(RatState.Chasing);
                }
            }
            else
            {
                ExecuteAttackAndRetreatStates();
            }
            return;
        }

        float currentLightRadius = GetPlayerLightRadius();

        switch (currentState)
        {
            case RatState.Roaming:
                Roam();
                break;

            case RatState.Chasing:
                ChasePlayer();
                break;

            case RatState.Fleeing:
                FleeFromPlayer();
                break;

            case RatState.Stalking:
                StalkPlayer(currentLightRadius);
                break;

            case RatState.FleeResting:
                rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);
                break;

            case RatState.PreparingAttack:
            case RatState.LeapAttacking:
            case RatState.Retreating:
            case RatState.LedgeBackingOff:
                break;
        }
    }

    /// <summary>
    /// Only records the state. Callers must set the timers the new state needs, such as
    /// backoffTimer or preAttackTimer, themselves.
    /// </summary>
    private void SetState(RatState newState)
    {
        currentState = newState;
    }

    /// <summary>
    /// Called from DetermineNextState, so it counts with Time.deltaTime. The player is unreachable
    /// when high with no leap pending, or when the rat is stalled beyond attack radius plus 0.2.
    /// Reaching the threshold of 5 or 10 seconds makes the rat give up.
    /// </summary>
    private void HandleUnreachableCountdown(float yDistance)
    {
        float xTargetDistance = Mathf.Abs(playerTransform.position.x - transform.position.x);
        bool isBlockingHighPlatform = yDistance > maxNormalAttackHeight;
        bool isAgentStuckInPathway = xTargetDistance > (currentAttackRadius + 0.2f) && Mathf.Abs(rb.linearVelocity.x) < 0.1f;

        if ((isBlockingHighPlatform && (hasDoneDesperateAttack || !isActivelyChasingOnGround)) || isAgentStuckInPathway)
        {
            unreachableTimer += Time.deltaTime;
            
            if (unreachableTimer >= unreachableThreshold)
            {
                unreachableTimer = 0f;
                ResetLedgeRetries();
                
                aggroCooldownTimer = aggroCooldownDuration;
                SetState(RatState.Roaming);
                isAlertedByNoise = false;
                hasDoneDesperateAttack = false; 
                isActivelyChasingOnGround = false;

                if (isBlockingHighPlatform)
                {
                    // Only a height-based give-up waits for the player to come down. A rat stalled
                    // on flat ground can re-engage once the aggro cooldown ends.
                    isWaitingForPlayerToDescend = true;
                }
                
                // The rat roams away from the player after giving up.
                movingRight = transform.position.x > playerTransform.position.x;
            }
        }
        else
        {
            unreachableTimer = Mathf.Max(0f, unreachableTimer - Time.deltaTime);
        }
    }

    /// <summary>
    /// Reverses only on passing a bound in the current direction. A rat that starts outside the
    /// zone walks back toward it first.
    /// </summary>
    private void Roam()
    {
        currentDirection = movingRight ? 1f : -1f;
        rb.linearVelocity = new Vector2(currentDirection * roamSpeed, rb.linearVelocity.y);
        
        FlipSprite(currentDirection);

        if (movingRight && transform.position.x >= localRightX)
        {
            movingRight = false;
        }
        else if (!movingRight && transform.position.x <= localLeftX)
        {
            movingRight = true;
        }
    }

    /// <summary>
    /// Runs in one of two modes. With the player above ground height, the rat searches or heads
    /// under them. At ground height it holds randomizedAttackRange in X so that DetermineNextState
    /// can start a lunge.
    /// </summary>
    private void ChasePlayer()
    {
        float xDistance = Mathf.Abs(playerTransform.position.x - transform.position.x);
        float yDistance = Mathf.Abs(playerTransform.position.y - transform.position.y);

        if (yDistance > maxNormalAttackHeight)
        {
            if (hasDoneDesperateAttack || !isActivelyChasingOnGround)
            {
                // Beyond 3.8 units in X the rat heads toward the player. Closer than that it
                // wanders, picking a random direction every 1.5 to 3 seconds at roam speed.
                if (xDistance > 3.8f)
                {
                    currentDirection = Mathf.Sign(playerTransform.position.x - transform.position.x);
                }
                else
                {
                    searchTimer -= Time.fixedDeltaTime;
                    if (searchTimer <= 0f)
                    {
                        currentDirection = Random.value > 0.5f ? 1f : -1f;
                        searchTimer = Random.Range(1.5f, 3.0f);
                    }
                }
                rb.linearVelocity = new Vector2(currentDirection * roamSpeed, rb.linearVelocity.y);
            }
            else
            {
                // A leap is still available, so the rat runs under the player at chase speed.
                currentDirection = Mathf.Sign(playerTransform.position.x - transform.position.x);
                rb.linearVelocity = new Vector2(currentDirection * chaseSpeed, rb.linearVelocity.y);
            }
        }
        else
        {
            isActivelyChasingOnGround = true;
            
            float rawDirectionalDiff = playerTransform.position.x - transform.position.x;
            // The 0.05 dead zone keeps the facing steady when the player is almost directly above
            // or below.
            if (Mathf.Abs(rawDirectionalDiff) > 0.05f)
            {
                currentDirection = Mathf.Sign(rawDirectionalDiff);
            }

            float idealAttackDistanceX = randomizedAttackRange;
            float dynamicToleranceSnapbackZone = 0.08f; 

            // Example: with a range of 1.2 the rat advances beyond 1.28, backs off below 1.12 at
            // roam speed, and stands still in between.
            if (xDistance > idealAttackDistanceX + dynamicToleranceSnapbackZone)
            {
                rb.linearVelocity = new Vector2(currentDirection * chaseSpeed, rb.linearVelocity.y);
            }
            else if (xDistance < idealAttackDistanceX - dynamicToleranceSnapbackZone)
            {
                float pullBackDir = Mathf.Sign(transform.position.x - playerTransform.position.x);
                // With the two X positions almost equal, the sign of the difference is unreliable,
                // so the rat backs off opposite to its facing.
                if (Mathf.Abs(rawDirectionalDiff) <= 0.05f) pullBackDir = -currentDirection;
                rb.linearVelocity = new Vector2(pullBackDir * roamSpeed, rb.linearVelocity.y);
            }
            else
            {
                rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);
            }
        }

        FlipSprite(currentDirection);
    }

    /// <summary>
    /// Runs from the save point lantern when one is within its radius plus the buffer plus 1.5,
    /// otherwise from the player. Inside the light it uses full flee speed; outside, roam speed.
    /// </summary>
    private void FleeFromPlayer()
    {
        float distToSavePoint;
        float savePointRadius;
        SavePoint nearestSavePoint = GetNearestActiveSavePoint(out distToSavePoint, out savePointRadius);

        Vector3 referencePos = playerTransform.position;
        float currentRadius = GetPlayerLightRadius();

        if (nearestSavePoint != null && distToSavePoint <= savePointRadius + lightBufferZone + 1.5f)
        {
            referencePos = nearestSavePoint.oilLanternLight.transform.position;
            currentRadius = savePointRadius;
        }

        float distance = Vector2.Distance(transform.position, referencePos);
        currentDirection = Mathf.Sign(transform.position.x - referencePos.x);

        float runVelocity = (distance > currentRadius) ? roamSpeed : fleeSpeed;
        rb.linearVelocity = new Vector2(currentDirection * runVelocity, rb.linearVelocity.y);
        
        FlipSprite(currentDirection);
    }

    /// <summary>
    /// Despite its name, directionToPlayer points away from the player. The rat stays between light
    /// radius plus 0.3 and plus 1.8, always facing the player. For example, with a radius of 3 it
    /// retreats inside 3.3 and approaches beyond 4.8.
    /// </summary>
    private void StalkPlayer(float lightRadius)
    {
        float distance = Vector2.Distance(transform.position, playerTransform.position);
        float directionToPlayer = Mathf.Sign(transform.position.x - playerTransform.position.x);

        float safeRadiusInner = lightRadius + 0.3f; 
        float safeRadiusOuter = lightRadius + 1.8f;  

        if (distance < safeRadiusInner)
        {
            rb.linearVelocity = new Vector2(directionToPlayer * fleeSpeed, rb.linearVelocity.y);
            FlipSprite(-directionToPlayer);
        }
        else if (distance > safeRadiusOuter)
        {
            rb.linearVelocity = new Vector2(-directionToPlayer * chaseSpeed, rb.linearVelocity.y);
            FlipSprite(-directionToPlayer); 
        }
        else
        {
            rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);
            FlipSprite(-directionToPlayer);

            // In the hold band there is a small chance each physics step of a one-step nudge away
            // from the player.
            if (Random.value < 0.006f) 
            {
                rb.linearVelocity = new Vector2(directionToPlayer * roamSpeed, rb.linearVelocity.y);
            }
        }
    }

    private void ResetLedgeRetries()
    {
        wallRetryCount = 0;
    }

    /// <summary>
    /// Casts three rays 0.2 ahead, at heights 0.1, 0.5 and 1.1, in the direction of actual motion,
    /// or the facing when nearly stopped. A low hit without a chest hit is a step to jump; a chest
    /// hit is a wall. Skipped during the attack so the lunge is not altered.
    /// </summary>
    private void CheckObstaclesAndJump()
    {
        if (currentState == RatState.PreparingAttack || currentState == RatState.LeapAttacking)
        {
            return;
        }

        float moveDirection = currentDirection; 
        if (Mathf.Abs(rb.linearVelocity.x) > 0.1f)
        {
            moveDirection = Mathf.Sign(rb.linearVelocity.x);
        }

        float checkOffset = 0.2f * moveDirection; 
        
        Vector2 feetOrigin = (Vector2)transform.position + new Vector2(checkOffset, 0.1f);
        Vector2 shinOrigin = (Vector2)transform.position + new Vector2(checkOffset, 0.5f);
        Vector2 chestOrigin = (Vector2)transform.position + new Vector2(checkOffset, 1.1f);
        
        Vector2 direction = new Vector2(moveDirection, 0f);

        RaycastHit2D hitLow = Physics2D.Raycast(feetOrigin, direction, obstacleCheckDist, obstacleLayer);
        RaycastHit2D hitMidLow = Physics2D.Raycast(shinOrigin, direction, obstacleCheckDist, obstacleLayer);
        RaycastHit2D hitHigh = Physics2D.Raycast(chestOrigin, direction, obstacleCheckDist, obstacleLayer);

        bool hitsStepOrLedge = hitLow.collider != null || hitMidLow.collider != null;
        bool hitsATallWall = hitHigh.collider != null;
        // Defaults to 0 when there is no player, which picks the retry branch below.
        float yDistToPlayer = playerTransform != null ? Mathf.Abs(playerTransform.position.y - transform.position.y) : 0f;

        if (hitsStepOrLedge)
        {
            if (!hitsATallWall)
            {
                // The limit on vertical speed stops the rat jumping again every step while already
                // in the air.
                if (Mathf.Abs(rb.linearVelocity.y) < 0.6f)
                {
                    float actualForce = (hitMidLow.collider != null) ? highJumpForce : jumpForce;
                    rb.linearVelocity = new Vector2(rb.linearVelocity.x, actualForce);
                    
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Jump, transform.position, audioMinDistance, audioMaxDistance);
                    }
                }
            }
            else
            {
                if (currentState == RatState.Roaming)
                {
                    movingRight = !movingRight; 
                }
                else if (currentState == RatState.Fleeing || currentState == RatState.Stalking)
                {
                    // A fleeing or stalking rat pinned against a wall may dash past the player
                    // instead.
                    TriggerCorneredPanic();
                }
                else if (currentState == RatState.Chasing || currentState == RatState.LedgeBackingOff)
                {
                    // When the player is up high, the rat turns away from the wall and searches
                    // instead of backing off.
                    if (yDistToPlayer > maxNormalAttackHeight)
                    {
                        searchDirection = -moveDirection;
                        currentDirection = searchDirection;
                        searchTimer = Random.Range(1.5f, 2.5f);
                    }
                    else if (wallRetryCount < MAX_WALL_RETRIES)
                    {
                        // The first MAX_WALL_RETRIES wall hits each start a short backoff. The
                        // next hit makes the rat give up and roam away from the player.
                        wallRetryCount++;
                        backoffTimer = ledgeBackoffDuration;
                        backoffDirection = -moveDirection;
                        SetState(RatState.LedgeBackingOff);
                    }
                    else
                    {
                        ResetLedgeRetries();
                        SetState(RatState.Roaming);
                        movingRight = transform.position.x > playerTransform.position.x;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only within 2.8 units of the player; farther away the rat keeps pressing on. A dash
    /// already running is not restarted.
    /// </summary>
    private void TriggerCorneredPanic()
    {
        if (!isPanicOverride)
        {
            float distToPlayer = Vector2.Distance(transform.position, playerTransform.position);
            
            if (distToPlayer <= 2.8f)
            {
                isPanicOverride = true;
                panicOverrideTimer = 1.0f;
                currentDirection = Mathf.Sign(playerTransform.position.x - transform.position.x);
                
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Jump, transform.position, audioMinDistance, audioMaxDistance);
                }
            }
        }
    }

    /// <summary>
    /// Counts physics time with almost no horizontal speed while fleeing or stalking. Stalking's
    /// hold band also stops the rat, so after 0.6 seconds still near the player a panic may start.
    /// </summary>
    private void HandleWallStuckCheck()
    {
        if ((currentState == RatState.Fleeing || currentState == RatState.Stalking) && Mathf.Abs(rb.linearVelocity.x) < 0.05f)
        {
            wallStuckTimer += Time.fixedDeltaTime;
            if (wallStuckTimer >= 0.6f)
            {
                wallStuckTimer = 0f;
                TriggerCorneredPanic();
            }
        }
        else
        {
            wallStuckTimer = 0f;
        }
    }

    /// <summary>
    /// The wind-up is 0.10 seconds for aggressive rats and 0.22 for others. The facing is fixed
    /// here and reused for the lunge direction.
    /// </summary>
    private void StartAttackSequence()
    {
        SetState(RatState.PreparingAttack);

        preAttackTimer = isAggressive ? 0.10f : 0.22f; 
        
        rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);
        currentDirection = Mathf.Sign(playerTransform.position.x - transform.position.x);
        
        FlipSprite(currentDirection);
    }

    /// <summary>
    /// Called from FixedUpdate, where Time.deltaTime gives the fixed step. The leap hits if the rat
    /// comes within 0.75 of the player on any step; otherwise the leap ends when attackTimer runs
    /// out.
    /// </summary>
    private void ExecuteAttackAndRetreatStates()
    {
        if (currentState == RatState.PreparingAttack)
        {
            rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);
            
            preAttackTimer -= Time.deltaTime;
            if (preAttackTimer <= 0f)
            {
                SetState(RatState.LeapAttacking);
                attackTimer = attackDuration;
                
                rb.linearVelocity = new Vector2(currentDirection * attackDashX, attackDashY);
                
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Attack, transform.position, audioMinDistance, audioMaxDistance);
                }
            }
        }
        else if (currentState == RatState.LeapAttacking)
        {
            attackTimer -= Time.deltaTime;

            float distToPlayer = Vector2.Distance(transform.position, playerTransform.position);

            if (distToPlayer <= 0.75f)
            {
                HitPlayer();
                StartRetreat();
            }
            else if (attackTimer <= 0f)
            {
                StartRetreat();
            }
        }
        else if (currentState == RatState.Retreating)
        {
            retreatMoveTimer -= Time.deltaTime;

            float retreatDir = Mathf.Sign(transform.position.x - playerTransform.position.x);
            if (Mathf.Abs(transform.position.x - playerTransform.position.x) <= 0.05f)
            {
                retreatDir = -currentDirection;
            }

            rb.linearVelocity = new Vector2(retreatDir * fleeSpeed, rb.linearVelocity.y);
            FlipSprite(retreatDir);

            float distToPlayer = Vector2.Distance(transform.position, playerTransform.position);
            // A retreat ends after 0.6 seconds or at attack radius plus 0.4; with a normal radius
            // of 1.3 that is 1.7 units. Only then is the next attack time set.
            if (distToPlayer >= currentAttackRadius + 0.4f || retreatMoveTimer <= 0f)
            {
                nextAttackTime = Time.time + currentAttackCooldown;
                currentAttackCooldown = attackCooldown;
                
                // A retreat ending with the player still above ground height counts as the one
                // desperate leap.
                if (playerTransform != null && Mathf.Abs(playerTransform.position.y - transform.position.y) > maxNormalAttackHeight)
                {
                    hasDoneDesperateAttack = true;
                    isActivelyChasingOnGround = false;
                }
                
                SetState(RatState.Chasing);
            }
        }
    }

    private void HitPlayer()
    {
        if (playerMovement != null && !playerMovement.IsDead)
        {
            playerMovement.TakeDamage();
        }
    }

    private void StartRetreat()
    {
        SetState(RatState.Retreating);
        retreatMoveTimer = 0.6f;
    }

    /// <summary>
    /// A hit clears the wait for the player to come down, resets regeneration, and may start
    /// berserk mode. It knocks the rat away from the player, extends the attack cooldown and forces
    /// a retreat, even in the middle of a lunge.
    /// </summary>
    public void TakeDamage(float damageAmount)
    {
        if (isDead) return;

        currentHealth -= damageAmount;
        regenTimer = 0f;
        isWaitingForPlayerToDescend = false;

        if (currentHealth <= 0f)
        {
            Die();
            return;
        }

        // Example: with maxHealth 2, berserk can trigger once health is 0.667 or less.
        if (isAggressive && !isBerserkMode && currentHealth <= maxHealth / 3f)
        {
            if (Random.Range(0f, 100f) <= berserkChance)
            {
                isBerserkMode = true;
                chaseSpeed *= 1.25f; 
                
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Berserk, transform.position, audioMinDistance, audioMaxDistance);
                }
            }
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Hit, transform.position, audioMinDistance, audioMaxDistance);
        }

        float hitDir = Mathf.Sign(transform.position.x - playerTransform.position.x);
        // Clearing velocity first makes the knockback impulse the same whatever the rat was doing.
        rb.linearVelocity = Vector2.zero; 
        rb.AddForce(new Vector2(hitDir * 2.5f, 2.5f), ForceMode2D.Impulse); 
        
        currentAttackCooldown = attackCooldown + hitAttackCooldownPenalty;
        nextAttackTime = Time.time + currentAttackCooldown; 
        
        StartRetreat();
    }

    /// <summary>
    /// Marks the rat dead first, so Update and FixedUpdate stop at once. It then moves the rat to
    /// the Ignore Raycast layer, stops collisions with the player's colliders and removes Rigidbody
    /// constraints so the body can tumble. Finally it flips the rat upside down and starts the
    /// fade.
    /// </summary>
    private void Die()
    {
        isDead = true;

        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.AddRatKill();
        }

        SetState(RatState.Roaming);

        if (eyeLights != null) eyeLights.SetActive(false);

        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Death, transform.position, audioMinDistance, audioMaxDistance);
        }

        Collider2D myCollider = GetComponent<Collider2D>();
        if (myCollider != null && playerTransform != null)
        {
            Collider2D[] playerColliders = playerTransform.GetComponents<Collider2D>();
            foreach (Collider2D pCol in playerColliders)
            {
                if (pCol != null)
                {
                    Physics2D.IgnoreCollision(myCollider, pCol, true);
                }
            }
        }

        // Without a player the corpse is thrown opposite to the last movement direction.
        float hitDir = playerTransform != null ? Mathf.Sign(transform.position.x - playerTransform.position.x) : -currentDirection;
        
        rb.linearVelocity = Vector2.zero;
        rb.constraints = RigidbodyConstraints2D.None; 
        rb.AddForce(new Vector2(hitDir * 5f, 3.5f), ForceMode2D.Impulse);
        
        transform.rotation = Quaternion.Euler(0f, 0f, 180f);

        StartCoroutine(DeathFadeCoroutine());
    }

    /// <summary>
    /// Waits 2.5 seconds, fades the sprite's alpha from 1 to 0 over 1 second, then destroys the
    /// object. The object is destroyed even when there is no SpriteRenderer.
    /// </summary>
    private IEnumerator DeathFadeCoroutine()
    {
        yield return new WaitForSeconds(2.5f);

        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            float duration = 1.0f;
            float currentTime = 0f;
            Color startColor = sr.color;

            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                float alpha = Mathf.Lerp(1f, 0f, currentTime / duration);
                sr.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
                yield return null; 
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Plays a step sound each time the step timer runs out while moving faster than 0.15, using
    /// the walk interval when roaming and the run interval otherwise. When the rat stops, the timer
    /// is set to 0.05 so the first step plays soon after it moves again.
    /// </summary>
    private void UpdateAudio()
    {
        if (isDead || playerTransform == null) return;

        float distanceToPlayer = Vector2.Distance(transform.position, playerTransform.position);
        
        if (distanceToPlayer > audioMaxDistance)
        {
            return;
        }

        if (Mathf.Abs(rb.linearVelocity.x) > 0.15f && currentState != RatState.PreparingAttack && currentState != RatState.FleeResting)
        {
            ratStepTimer -= Time.deltaTime;
            if (ratStepTimer <= 0f)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Rat_Move, transform.position, audioMinDistance, audioMaxDistance);
                }

                if (currentState == RatState.Roaming)
                {
                    ratStepTimer = ratWalkStepInterval;
                }
                else
                {
                    ratStepTimer = ratRunStepInterval;
                }
            }
        }
        else
        {
            ratStepTimer = 0.05f;
        }
    }

    /// <summary>
    /// Returns 0 with no light, the outer radius of the player's Light2D when enabled, and 3 when a
    /// light type is held but that Light2D is missing or disabled.
    /// </summary>
    private float GetPlayerLightRadius()
    {
        if (playerPockets == null || playerPockets.currentLight == PocketLightSystem.LightType.None)
        {
            return 0f;
        }

        if (playerPockets.playerLight != null && playerPockets.playerLight.enabled)
        {
            return playerPockets.playerLight.pointLightOuterRadius;
        }
        return 3.0f;
    }

    /// <summary>
    /// A direction of exactly zero leaves the scale, and so the facing, unchanged.
    /// </summary>
    private void FlipSprite(float direction)
    {
        if (isDead) return;
        
        if (direction > 0f)
        {
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }
        else if (direction < 0f)
        {
            transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }
    }

    /// <summary>
    /// Scans every active SavePoint on each call, from both DetermineNextState and FleeFromPlayer.
    /// Only activated points with an active lantern count. The radius comes from a Light2D on the
    /// lantern or its children, or 4 if none is found. With no match it returns null and
    /// float.MaxValue.
    /// </summary>
    private SavePoint GetNearestActiveSavePoint(out float distance, out float lightRadius)
    {
        distance = float.MaxValue;
        lightRadius = 0f;
        SavePoint closest = null;

        SavePoint[] savePoints = UnityEngine.Object.FindObjectsByType<SavePoint>(FindObjectsInactive.Exclude);
        foreach (SavePoint sp in savePoints)
        {
            if (sp != null && sp.isActivated && sp.oilLanternLight != null && sp.oilLanternLight.activeInHierarchy)
            {
                float dist = Vector2.Distance(transform.position, sp.oilLanternLight.transform.position);
                if (dist < distance)
                {
                    distance = dist;
                    closest = sp;
                    
                    Light2D light = sp.oilLanternLight.GetComponent<Light2D>();
                    if (light == null) 
                    {
                        light = sp.oilLanternLight.GetComponentInChildren<Light2D>();
                    }
                    lightRadius = (light != null) ? light.pointLightOuterRadius : 4f;
                }
            }
        }
        return closest;
    }
}
