using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Moves the player from the keyboard: walk, jump, crawl and climb. Also takes rat bites, starts the
/// death screen, shows the held light in hand and lets rats hear a hard landing.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    [Header("Скорости")]
    [Tooltip("Скорость ходьбы (ящик на время толкания подменяет её своей)")]
    public float moveSpeed = 3f;
    [Tooltip("Скорость передвижения ползком")]
    public float crawlSpeed = 1.2f;
    [Tooltip("Скорость подъема при карабканье")]
    public float climbSpeed = 2f;
    [Tooltip("Сила прыжка")]
    public float jumpForce = 6f;

    [Header("Проверки окружения")]
    [Tooltip("Слои пола, стен и ящиков, по которым можно ходить и карабкаться")]
    public LayerMask groundLayer;
    [Tooltip("Как далеко перед собой Алекс ищет стену или уступ")]
    public float wallCheckDistance = 0.3f;

    [Header("Шум приземления")]
    [Tooltip("Скорость падения, начиная с которой приземление слышно крысам")]
    public float landingNoiseSpeed = 4f;
    [Tooltip("Радиус, в котором крысы слышат приземление")]
    public float landingNoiseRadius = 6f;

    [Header("Урон")]
    [Tooltip("Сколько здоровья отнимает один укус крысы")]
    [SerializeField] private float biteDamage = 10f;

    [Header("Предметы в руке")]
    [Tooltip("Дочерние объекты Match, FatCandle и WaxCandle")]
    [SerializeField] private GameObject[] heldItems;

    [HideInInspector] public bool isPushingBox = false;
    [HideInInspector] public bool hasCandle = false;

    public bool IsDead { get; private set; }
    public bool IsClimbing { get; private set; }
    public bool IsCrawling { get; private set; }

    private Rigidbody2D rb;
    private Collider2D bodyCollider;
    private Animator animator;
    private float normalGravity;
    private bool wasGrounded = true;
    /// <summary>
    /// The fastest downward speed since the feet left the ground.
    /// </summary>
    private float fallSpeed;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        bodyCollider = GetComponent<Collider2D>();
        animator = GetComponentInChildren<Animator>();
        normalGravity = rb.gravityScale;
    }

    void Update()
    {
        if (IsDead || Keyboard.current == null) return;
        Keyboard keyboard = Keyboard.current;

        float direction = 0f;
        if (keyboard.aKey.isPressed || keyboard.leftArrowKey.isPressed) direction -= 1f;
        if (keyboard.dKey.isPressed || keyboard.rightArrowKey.isPressed) direction += 1f;
        if (direction != 0f)
        {
            transform.localScale = new Vector3(direction * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }

        bool grounded = IsGrounded();
        if (!grounded)
        {
            fallSpeed = Mathf.Min(fallSpeed, rb.linearVelocity.y);
        }
        else
        {
            if (!wasGrounded && fallSpeed <= -landingNoiseSpeed) Land();
            fallSpeed = 0f;
        }
        wasGrounded = grounded;

        IsCrawling = grounded && keyboard.sKey.isPressed;

        // Climbing lasts while W is held and something stands right ahead at foot height, so it
        // ends once the feet are above the ledge.
        bool climbing = keyboard.wKey.isPressed && IsWallAhead();
        if (climbing != IsClimbing)
        {
            IsClimbing = climbing;
            rb.gravityScale = climbing ? 0f : normalGravity;
            if (animator != null) animator.Play(climbing ? "Climb" : "Idle");
        }

        if (IsClimbing)
        {
            rb.linearVelocity = new Vector2(0f, climbSpeed);
            return;
        }

        float speed = IsCrawling ? crawlSpeed : moveSpeed;
        rb.linearVelocity = new Vector2(direction * speed, rb.linearVelocity.y);

        if (keyboard.spaceKey.wasPressedThisFrame && grounded && !IsCrawling)
        {
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_Jump, transform.position);
        }
    }

    private bool IsGrounded()
    {
        Bounds body = bodyCollider.bounds;
        Vector2 feet = new Vector2(body.center.x, body.min.y - 0.05f);
        return Physics2D.OverlapBox(feet, new Vector2(body.size.x * 0.9f, 0.1f), 0f, groundLayer) != null;
    }

    private bool IsWallAhead()
    {
        Bounds body = bodyCollider.bounds;
        float facing = Mathf.Sign(transform.localScale.x);
        Vector2 origin = new Vector2(facing > 0f ? body.max.x : body.min.x, body.min.y + 0.1f);
        return Physics2D.Raycast(origin, new Vector2(facing, 0f), wallCheckDistance, groundLayer).collider != null;
    }

    /// <summary>
    /// A hard landing thuds, and every rat within landingNoiseRadius hears it.
    /// </summary>
    private void Land()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_Land, transform.position);

        foreach (RatAI rat in FindObjectsByType<RatAI>(FindObjectsInactive.Exclude))
        {
            rat.HearNoise(transform.position, landingNoiseRadius);
        }
    }

    /// <summary>
    /// A rat's bite. PlayerSurvival applies it and counts it toward breaking the bottle.
    /// </summary>
    public void TakeDamage()
    {
        PlayerSurvival survival = GetComponent<PlayerSurvival>();
        if (survival != null) survival.ApplyDamageFromAttack(biteDamage);
    }

    /// <summary>
    /// Called once health reaches zero; the body stops and the death screen starts.
    /// </summary>
    public void Die()
    {
        if (IsDead) return;
        IsDead = true;
        IsClimbing = false;
        IsCrawling = false;
        rb.gravityScale = normalGravity;
        rb.linearVelocity = Vector2.zero;

        DeathScreenController deathScreen = FindAnyObjectByType<DeathScreenController>();
        if (deathScreen != null) deathScreen.StartDeathSequence();
    }

    /// <summary>
    /// Shows the hand object named "Match", "FatCandle" or "WaxCandle" and hides the rest; "None"
    /// hides them all.
    /// </summary>
    public void ChangeHeldItem(string itemName)
    {
        if (heldItems == null) return;
        foreach (GameObject item in heldItems)
        {
            if (item != null) item.SetActive(item.name == itemName);
        }
    }
}
