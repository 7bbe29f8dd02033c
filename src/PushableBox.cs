/*
 * Lets the player grab a crate with E while inside its trigger, joining the crate to the player's
 * Rigidbody2D with a FixedJoint2D and lowering the player's move speed until E is pressed again.
 * While grabbed, Update picks the push idle or walk animation from the player's horizontal speed
 * and loops the drag sound only while moving. While not grabbed, FixedUpdate looks for a
 * Player-layer body near the crate. While that body's animator is in the climb state, FixedUpdate
 * disables the top platform's effector and sets the body's velocity up and toward the crate
 * centre. The crate stays fully frozen except while grabbed.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PushableBox : MonoBehaviour
{
    [Header("Настройки скорости")]
    public float playerPushSpeed = 1.1f;

    [Header("Аудио (Звук волочения ящика)")]
    public AudioSource audioSource;
    public AudioClip dragSound;

    [Header("Анимация Ящика (Имена состояний)")]
    public string pushIdleAnimationName = "Push_Hold";
    public string pushWalkAnimationName = "Push_Walk";
    public string releaseAnimationName = "Idle";

    [Header("Умный костыль подъема (Слежка за Анимацией ГГ)")]
    [Tooltip("Включить помощь при карабканьи через детекцию анимации")]
    public bool useClimbAssist = true;
    [Tooltip("ТОЧНОЕ имя анимации подъема/карабканья Алекса в его Аниматоре (например: Climb или LedgeClimb)")]
    public string playerClimbAnimationName = "Climb";
    [Tooltip("Ссылка на коллайдер дочерней крышки TopPlatform")]
    public Collider2D topPlatformCollider;
    [Tooltip("Сила физического подталкивания ВВЕРХ во время карабканья")]
    public float climbPushForceY = 4.5f;
    [Tooltip("Сила физического подталкивания ВПЕРЕД (к центру ящика) во время карабканья")]
    public float climbPushForceX = 1.5f;

    /// <summary>
    /// Changed through SetGrabbed, so the joint, player speed and constraints change together with
    /// it.
    /// </summary>
    [HideInInspector] public bool isGrabbed = false;

    private bool isPlayerNearby = false;
    private PlayerMovement playerMovement;
    private Rigidbody2D playerRb;    
    private Animator playerAnimator; 
    
    private Rigidbody2D boxRb;
    private FixedJoint2D physicsJoint;
    private PlatformEffector2D platformEffector;
    /// <summary>
    /// Player move speed saved at grab and written back at release.
    /// </summary>
    private float originalPlayerSpeed;
    
    /// <summary>
    /// Last state passed to Play, so Play runs only when the required state changes; reset to empty
    /// on release so the next grab plays its state again.
    /// </summary>
    private string currentAnimationState = ""; 

    /// <summary>
    /// Frame of the last release, so the same E press cannot grab another crate beside this one.
    /// </summary>
    private static int releaseFrame = -1;

    void Start()
    {
        boxRb = GetComponent<Rigidbody2D>();
        if (boxRb != null)
        {
            // Dynamic so the joint can drag it, while the freeze right after keeps it still until
            // grabbed.
            boxRb.bodyType = RigidbodyType2D.Dynamic;
            LockBoxPhysics();
        }

        // Авто-поиск ссылки на TopPlatform если забыл привязать
        if (topPlatformCollider == null)
        {
            Transform tp = transform.Find("TopPlatform");
            if (tp != null)
            {
                topPlatformCollider = tp.GetComponent<Collider2D>();
            }
        }

        if (topPlatformCollider != null)
        {
            platformEffector = topPlatformCollider.GetComponent<PlatformEffector2D>();
        }
    }

    void Update()
    {
        if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
        {
            // Every crate reads the same key press; the isPushingBox check keeps a second nearby
            // crate from being grabbed while the player already holds one.
            if (isGrabbed)
            {
                SetGrabbed(false);
                releaseFrame = Time.frameCount;
            }
            else if (isPlayerNearby && playerMovement != null && !playerMovement.isPushingBox && releaseFrame != Time.frameCount)
            {
                SetGrabbed(true);
            }
        }

        if (isGrabbed && boxRb != null && playerRb != null)
        {
            // Horizontal speed above 0.1 counts as moving; at or below it the idle push state
            // plays and the drag sound stops.
            bool isMoving = Mathf.Abs(playerRb.linearVelocity.x) > 0.1f;
            string requiredAnimation = isMoving ? pushWalkAnimationName : pushIdleAnimationName;
            
            if (playerAnimator != null)
            {
                if (currentAnimationState != requiredAnimation)
                {
                    playerAnimator.Play(requiredAnimation);
                    currentAnimationState = requiredAnimation;
                }
            }

            if (isMoving && audioSource != null && dragSound != null)
            {
                // Started only when not already playing, so the looped clip is not restarted every
                // frame.
                if (!audioSource.isPlaying)
                {
                    audioSource.clip = dragSound;
                    audioSource.loop = true;
                    audioSource.Play();
                }
            }
            else if (!isMoving && audioSource != null && audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }
    }

    void FixedUpdate()
    {
        if (useClimbAssist && !isGrabbed)
        {
            // The 2 by 2.5 box is centred on the crate and only hits Player-layer colliders; it is
            // separate from the trigger that sets isPlayerNearby.
            Collider2D hitPlayer = Physics2D.OverlapBox(transform.position, new Vector2(2f, 2.5f), 0f, LayerMask.GetMask("Player"));
            
            if (hitPlayer != null)
            {
                Rigidbody2D prb = hitPlayer.GetComponent<Rigidbody2D>();
                Animator panim = hitPlayer.GetComponentInChildren<Animator>();

                if (panim != null && prb != null)
                {
                    // Only animator layer 0 is read, so a climb state on another layer is not
                    // detected.
                    AnimatorStateInfo currentState = panim.GetCurrentAnimatorStateInfo(0);

                    // ПРИМЕНЯЕМ СИЛУ ТОЛЬКО В ТОТ МОМЕНТ, КОГДА ИГРАТЬ АНИМАЦИЮ ПОДЪЕМА
                    if (currentState.IsName(playerClimbAnimationName))
                    {
                        // Отключаем одностороннюю платформу эффектор, чтобы прошло подталкивание
                        if (platformEffector != null && platformEffector.enabled)
                        {
                            platformEffector.enabled = false;
                        }

                        // Mathf.Sign gives -1 or 1 toward the crate centre, and 1 when exactly
                        // aligned. Velocity is overwritten each physics step, so with the defaults
                        // the player moves at 1.5 sideways and 4.5 up for as long as the climb
                        // state lasts.
                        float dirToCenter = Mathf.Sign(transform.position.x - prb.position.x);
                        prb.linearVelocity = new Vector2(dirToCenter * climbPushForceX, climbPushForceY);
                    }
                    else
                    {
                        // Когда Алекс закончил анимацию подъема — включаем платформу обратно
                        if (platformEffector != null && !platformEffector.enabled)
                        {
                            platformEffector.enabled = true;
                        }
                    }
                }
            }
            else
            {
                // Если Алекс вообще не рядом — возвращаем крышку
                if (platformEffector != null && !platformEffector.enabled)
                {
                    platformEffector.enabled = true;
                }
            }
        }
    }

    public void LockBoxPhysics()
    {
        if (boxRb != null)
        {
            // FreezeAll keeps the player from shoving a crate that is not grabbed.
            boxRb.constraints = RigidbodyConstraints2D.FreezeAll;
        }
    }

    public void UnlockBoxPhysicsForPushing()
    {
        if (boxRb != null)
        {
            // Only rotation stays frozen while pushing, so the crate slides on both axes without
            // tipping over.
            boxRb.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
    }

    public void SetGrabbed(bool grabbed)
    {
        isGrabbed = grabbed;

        if (isGrabbed)
        {
            UnlockBoxPhysicsForPushing();

            // A joint is added only when the player body is known and none exists, so repeated
            // grabs do not stack joints.
            if (playerRb != null && physicsJoint == null)
            {
                physicsJoint = gameObject.AddComponent<FixedJoint2D>();
                physicsJoint.connectedBody = playerRb;
            }

            if (playerMovement != null)
            {
                playerMovement.isPushingBox = true;
                originalPlayerSpeed = playerMovement.moveSpeed; 
                playerMovement.moveSpeed = playerPushSpeed;     
            }
        }
        else
        {
            if (physicsJoint != null)
            {
                // Destroy takes effect later in the frame; clearing the reference now lets the
                // next grab add a new joint.
                Destroy(physicsJoint);
                physicsJoint = null;
            }

            if (playerMovement != null)
            {
                playerMovement.isPushingBox = false;
                playerMovement.moveSpeed = originalPlayerSpeed; 
            }

            LockBoxPhysics();

            if (audioSource != null && audioSource.isPlaying)
            {
                audioSource.Stop();
            }

            if (playerAnimator != null)
            {
                // Forces the player animator into the release state, replacing the push state set
                // in Update.
                playerAnimator.Play(releaseAnimationName);
            }
            currentAnimationState = ""; 
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerNearby = true;
            // References are refreshed on each entry, so the crate acts on the player that entered
            // last.
            playerRb = collision.GetComponent<Rigidbody2D>();
            playerAnimator = collision.GetComponentInChildren<Animator>(); 
            playerMovement = collision.GetComponent<PlayerMovement>();

            // The hint is shown only when this crate is not already held.
            if (!isGrabbed)
            {
                PlayerThoughts thoughts = collision.GetComponent<PlayerThoughts>();
                // Checked with ==, not ??: in the editor a missing component is a placeholder that
                // only == counts as null.
                if (thoughts == null) thoughts = collision.GetComponentInChildren<PlayerThoughts>();

                if (thoughts != null)
                {
                    thoughts.ShowThought("Этот ящик можно сдвинуть! Нажмите E", -1f);
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerNearby = false;

            // While grabbed the references are kept, so leaving the trigger mid-push neither stops
            // the drag nor loses the player whose speed is restored on release.
            if (!isGrabbed)
            {
                playerRb = null;
                playerAnimator = null;
                playerMovement = null;
            }
        }
    }
}
