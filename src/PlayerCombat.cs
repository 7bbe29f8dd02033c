using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem; // Библиотека нового Input System

/// <summary>
/// Knife attack that damages the nearest rats and destructibles inside a circle after a short
/// delay.
/// </summary>
public class PlayerCombat : MonoBehaviour
{
    [Header("Настройки хитбокса")]
    public Transform attackPoint;       
    [Tooltip("Выбери слои Rats и Destructible")]
    public LayerMask targetLayers;     
    
    [Header("Клавиша атаки")]
    [Tooltip("Выбирай любую кнопку прямо из выпадающего списка!")]
    public Key attackKey = Key.F; // Дефолтная атака — F
    
    public float attackRadius = 0.6f;   
    public float attackDamage = 1f;

    [Tooltip("Максимальное количество целей, которое можно поразить за один взмах")]
    public int maxTargets = 2;

    [Header("Тайминги")]
    [Tooltip("Задержка в секундах перед ударом, чтобы совпасть с кадром выпада ножа")]
    public float damageDelay = 0.15f; 
    [Tooltip("Общая перезарядка атаки (как часто можно махать ножом)")]
    public float attackCooldown = 0.4f; 

    private Animator animator;
    private PlayerMovement movement; 
    private float nextAttackTime;

    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
        movement = GetComponent<PlayerMovement>(); 

        // Only logged; the attack coroutine uses attackPoint without a check and throws if it
        // stays unassigned.
        if (attackPoint == null)
        {
            Debug.LogError("[PlayerCombat] Не назначен AttackPoint! Создай пустой объект перед ГГ и перетащи его сюда.");
        }
    }

    private void Update()
    {
        // Запрещаем атаковать, если мы мертвы или игра на паузе
        if ((movement != null && movement.IsDead) || Time.timeScale == 0f) return;

        // Проверяем нажатие через Input System
        if (Time.time >= nextAttackTime && Keyboard.current != null && Keyboard.current[attackKey].wasPressedThisFrame)
        {
            // ЗАПРЕТ АТАКИ: Если в состоянии карабканья, ползания или толкания ящика
            if (movement != null)
            {
                // These states block the attack before the cooldown begins, so the player can
                // attack again as soon as the state ends.
                if (movement.IsClimbing || movement.IsCrawling || movement.isPushingBox)
                {
                    return; // Отменяем махание ножом
                }
            }

            StartCoroutine(PerformAttackCoroutine());
        }
    }

    private IEnumerator PerformAttackCoroutine()
    {
        // The cooldown starts at the press, not when the damage lands, so the delay falls within
        // it.
        nextAttackTime = Time.time + attackCooldown;

        // =========================================================
        // Воспроизводим звук взмаха ножом мгновенно при начале махания!
        // =========================================================
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySound(SoundID.Player_AttackKnife);
        }

        // =========================================================
        // АГРЕССИВНЫЙ СБРОС АНИМАЦИИ (Чтобы атака ощущалась быстрой и отзывчивой!)
        // =========================================================
        if (animator != null)
        {
            // Restarting at time 0 on the attack layer replays the swing even if the last one is
            // still running.
            int attackLayerIndex = animator.GetLayerIndex("Attack Layer");
            if (attackLayerIndex != -1)
            {
                // Принудительно ставим анимацию в самый первый кадр (нормализованное время 0.0f) 
                // на указанном слое 'Attack Layer', даже если анимация заблокирована или в середине проигрывания!
                animator.Play("Attack_Knife", attackLayerIndex, 0f);
            }
            else
            {
                // На всякий случай, если слоя нет, запускаем стандартно
                animator.Play("Attack_Knife");
            }
        }

        yield return new WaitForSeconds(damageDelay);

        // Ищем все объекты в радиусе
        Collider2D[] hitObjects = Physics2D.OverlapCircleAll(attackPoint.position, attackRadius, targetLayers);

        // Сортируем найденные объекты по расстоянию до центра атаки (от самого ближнего)
        System.Array.Sort(hitObjects, (a, b) => {
            // Sorted by transform position, not the nearest point of the collider, so large
            // colliders can rank farther than they look.
            return Vector2.Distance(attackPoint.position, a.transform.position).CompareTo(
                   Vector2.Distance(attackPoint.position, b.transform.position));
        });

        int affectedCount = 0;
        foreach (Collider2D target in hitObjects)
        {
            // Если достигли лимита целей — выходим из цикла
            if (affectedCount >= maxTargets)
            {
                break;
            }

            bool wasHit = false;

            // Проверка на крыса
            RatAI rat = target.GetComponent<RatAI>();
            if (rat != null)
            {
                // Rats take whole-number damage; attackDamage is cut down, so 1.5 deals 1 and
                // anything under 1 deals 0.
                rat.TakeDamage((int)attackDamage);
                wasHit = true;
            }
            else
            {
                // Проверка на мусорный бак
                DestructibleObject trash = target.GetComponent<DestructibleObject>();
                if (trash != null)
                {
                    trash.TakeDamage(attackDamage);
                    wasHit = true;
                }
            }

            // Увеличиваем счетчик только если нанесли урон реальному объекту
            if (wasHit)
            {
                affectedCount++;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (attackPoint == null) return;
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(attackPoint.position, attackRadius);
    }
}
