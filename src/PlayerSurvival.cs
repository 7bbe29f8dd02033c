/*
 * Runs the player's hunger, thirst and health each frame and voices their state through thought
 * bubbles. Update drains both needs, picks the critical or the low-level thought branch, applies
 * starvation and dehydration damage, regenerates health, then reads keys 4, Q and X for eating,
 * drinking and bandaging. Item counts and the bottle live on the PocketLightSystem of the same
 * object, whose properties write through to the inventory. Health reaching 0 calls
 * PlayerMovement.Die, and once IsDead is reported, Update and damage stop.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerSurvival : MonoBehaviour
{
    [Header("Параметры Здоровья")]
    public float maxHealth = 100f;
    /// <summary>
    /// Start overwrites this with maxHealth, so the inspector value has no effect once the game
    /// runs.
    /// </summary>
    public float currentHealth = 100f;
    
    [Tooltip("Сколько ХП восстанавливается в секунду, если сытость и вода выше порога регенерации")]
    public float regenRate = 1f;
    
    [Range(0, 100)]
    [Tooltip("Процент голода и жажды (например, 60), выше которого начинается регенерация")]
    public float regenThreshold = 60f;

    /// <summary>
    /// Counts attack hits taken while a bottle is carried. Only a successful sip or the bottle
    /// breaking resets it; time and other damage do not.
    /// </summary>
    private int consecutiveRatHits = 0;

    [Header("Параметры Жизнеобеспечения (0 - 100)")]
    public float hunger = 100f;
    public float thirst = 100f;

    [Range(0, 100)]
    [Tooltip("Порог в %, ниже которого Алекс начинает ворчать о голоде/жажде")]
    public float atmosphericThreshold = 30f; 

    [Header("Скорость падения ресурсов (единиц в секунду)")]
    public float hungerDecreaseRate = 0.5f;
    public float thirstDecreaseRate = 0.8f;

    [Header("Урон от истощения (в секунду)")]
    public float starvationDamage = 1f;
    public float dehydrationDamage = 1.5f;

    [Header("=== НАСТРОЙКИ БУТЫЛКИ ===")]
    [Tooltip("Сколько ударов крысы подряд разбивают бутылку")]
    public int ratHitsToBreakBottle = 2;

    [Tooltip("Сколько жажды восстанавливает один глоток из бутылки")]
    public float thirstRestoredPerSip = 35f;

    [Tooltip("Сколько сытости восстанавливает одна порция еды")]
    public float hungerRestoredPerFood = 40f;

    [Header("Настройки КД мыслей (в секундах)")]
    [Tooltip("Как часто Алекс ворчит, когда показатели просто низкие (< 30%)")]
    public float atmosphericThoughtInterval = 120f;

    [Tooltip("Как часто Алекс паникует, когда показатели уже на нулю (0%)")]
    public float criticalThoughtInterval = 7f;

    [Header("Пул фраз: Низкий уровень (Голод < 20%)")]
    public string[] hungerThoughts = {
        "Живот урчит от голода...",
        "Мне бы хоть сухарь червивый..."
    };

    [Header("Пул фраз: Низкий уровень (Жажда < 20%)")]
    public string[] thirstThoughts = {
        "В горле пересохло...",
        "Мне нужен глоток рома..."
    };

    [Header("Пул фраз: КРИТИЧЕСКИЙ (Голод на 0%)")]
    public string[] criticalHungerThoughts = {
        "Я подыхаю с голоду...",
        "В животе пусто, силы покидают меня!"
    };

    [Header("Пул фраз: КРИТИЧЕСКИЙ (Жажда на 0%)")]
    public string[] criticalThirstThoughts = {
        "Смертельно хочется пить...",
        "Обезвоживание прикончит меня быстрее крыс..."
    };

    [Header("Пул фраз: КРИТИЧЕСКИЙ (И Голод, и Жажда на 0%)")]
    public string[] criticalBothThoughts = {
        "Трюм прикончит меня... Ни глотка, ни крошки...",
        "Конец близок. Ни воды, ни еды..."
    };

    private PlayerMovement playerMovement;
    private PocketLightSystem playerPockets; 
    private PlayerThoughts thoughts;

    /// <summary>
    /// Each timer holds the seconds accumulated toward the next thought of its kind.
    /// </summary>
    private float hungerThoughtTimer;
    private float thirstThoughtTimer;
    private float criticalThoughtTimer;

    void Start()
    {
        playerMovement = GetComponent<PlayerMovement>();
        playerPockets = GetComponent<PocketLightSystem>();
        thoughts = GetComponentInChildren<PlayerThoughts>();
        currentHealth = maxHealth;

        // The timers are preloaded so the first grumble comes 3 s after a need drops below the
        // threshold (117 + 3 = 120 with defaults). The critical timer starts 1 s short, so the
        // first panic line comes 1 s after a need reaches zero.
        hungerThoughtTimer = atmosphericThoughtInterval - 3f;
        thirstThoughtTimer = atmosphericThoughtInterval - 3f;
        criticalThoughtTimer = criticalThoughtInterval - 1f;
    }

    void Update()
    {
        if (playerMovement != null && playerMovement.IsDead) return;

        hunger = Mathf.Max(0, hunger - hungerDecreaseRate * Time.deltaTime);
        thirst = Mathf.Max(0, thirst - thirstDecreaseRate * Time.deltaTime);

        bool isStarving = hunger <= 0f;
        bool isDehydrated = thirst <= 0f;

        // The two branches exclude each other within a frame: while either need is empty, only
        // critical lines play, even if the other need is merely low.
        if (isStarving || isDehydrated)
        {
            HandleCriticalThoughts(isStarving, isDehydrated);
        }
        else
        {
            HandleAtmosphericThoughts();
        }

        // Damage is per second, scaled by frame time. With only thirst empty, 100 health lasts
        // about 67 s (100 / 1.5); with both empty it lasts 40 s (100 / 2.5).
        if (isStarving) ApplyDirectDamage(starvationDamage * Time.deltaTime);
        if (isDehydrated) ApplyDirectDamage(dehydrationDamage * Time.deltaTime);

        // Regeneration runs after damage in the same frame but never offsets it, because an empty
        // need fails the regeneration threshold.
        HandleRegeneration();

        if (Keyboard.current != null)
        {
            if (Keyboard.current.digit4Key.wasPressedThisFrame)
            {
                EatFood();
            }

            if (Keyboard.current.qKey.wasPressedThisFrame) 
            {
                DrinkFromBottle();
            }

            if (Keyboard.current.xKey.wasPressedThisFrame) 
            {
                HealFromBandage();
            }
        }
    }

    private void HandleAtmosphericThoughts()
    {
        // The critical timer is re-armed on every normal frame, so each new drop to zero gets the
        // same 1 s lead-in, whatever was left over from an earlier episode.
        criticalThoughtTimer = criticalThoughtInterval - 1f;

        if (hunger < atmosphericThreshold)
        {
            hungerThoughtTimer += Time.deltaTime;
            if (hungerThoughtTimer >= atmosphericThoughtInterval)
            {
                ShowRandomThought(hungerThoughts);
                hungerThoughtTimer = 0f;
            }
        }
        else
        {
            hungerThoughtTimer = atmosphericThoughtInterval - 3f;
        }

        if (thirst < atmosphericThreshold)
        {
            thirstThoughtTimer += Time.deltaTime;
            if (thirstThoughtTimer >= atmosphericThoughtInterval)
            {
                ShowRandomThought(thirstThoughts);
                thirstThoughtTimer = 0f;
            }
        }
        else
        {
            thirstThoughtTimer = atmosphericThoughtInterval - 3f;
        }
    }

    private void HandleCriticalThoughts(bool starving, bool dehydrated)
    {
        hungerThoughtTimer = 0f;
        thirstThoughtTimer = 0f;

        criticalThoughtTimer += Time.deltaTime;

        // When the interval is reached, one line is picked from the pool that matches which needs
        // are empty; both empty takes priority.
        if (criticalThoughtTimer >= criticalThoughtInterval)
        {
            criticalThoughtTimer = 0f;

            if (starving && dehydrated)
            {
                ShowRandomThought(criticalBothThoughts);
            }
            else if (starving)
            {
                ShowRandomThought(criticalHungerThoughts);
            }
            else if (dehydrated)
            {
                ShowRandomThought(criticalThirstThoughts);
            }
        }
    }

    private void HandleRegeneration()
    {
        // Both needs must be strictly above the threshold. At defaults, thirst falls from 100 to
        // 60 in 50 s, so regeneration stops about 50 s after thirst was last at 100.
        if (hunger > regenThreshold && thirst > regenThreshold)
        {
            if (currentHealth < maxHealth)
            {
                currentHealth += regenRate * Time.deltaTime;
                currentHealth = Mathf.Min(maxHealth, currentHealth);
            }
        }
    }

    /// <summary>
    /// Public entry point for hits from attackers. Unlike need damage, it also counts toward
    /// breaking a carried bottle; hits taken without a bottle are not counted.
    /// </summary>
    public void ApplyDamageFromAttack(float amount) 
    {
        ApplyDirectDamage(amount);
        if (playerPockets != null && playerPockets.hasBottle)
        {
            consecutiveRatHits++;
            if (consecutiveRatHits >= ratHitsToBreakBottle)
            {
                // Setting hasBottle to false removes the bottle item through PocketLightSystem.
                // The sip count is kept outside the inventory, so it has to be cleared separately.
                playerPockets.hasBottle = false;
                playerPockets.waterBottleCharges = 0;
                consecutiveRatHits = 0;

                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("О нет! Крысы разбили бутылку!", -1f);
                }
            }
        }
    }

    /// <summary>
    /// Shared by attacks and need damage. Health is clamped at 0 and Die is called when it reaches
    /// 0; once IsDead is reported, further damage is ignored.
    /// </summary>
    private void ApplyDirectDamage(float amount)
    {
        if (playerMovement != null && playerMovement.IsDead) return;
        currentHealth = Mathf.Max(0, currentHealth - amount);
        if (currentHealth <= 0f) 
        {
            if (playerMovement != null) playerMovement.Die();
        }
    }

    private void ShowRandomThought(string[] pool)
    {
        if (thoughts != null && pool != null && pool.Length > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays within
            // 0..Length-1.
            string phrase = pool[Random.Range(0, pool.Length)];
            thoughts.ShowThought(phrase, -1f);
        }
    }
    /// <summary>
    /// Trades one rope and one fat for one fat candle. Each -= or += on these properties reads the
    /// inventory count and writes back the new total, which becomes a one-unit remove or add. If
    /// either item is missing, nothing is consumed and a message states the recipe.
    /// </summary>
    private void CraftFatCandle() 
    {
        if (playerPockets != null) 
        {
            if (playerPockets.ropeCount >= 1 && playerPockets.fatCount >= 1) 
            {
                playerPockets.ropeCount -= 1;
                playerPockets.fatCount -= 1;
                playerPockets.fatCandleCount += 1;
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                if (thoughtScript != null) thoughtScript.ShowThought("Скрутил жировую свечу из веревки и жира!", -1f);
            } 
            else 
            {
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                if (thoughtScript != null) thoughtScript.ShowThought("Не из чего крафтить. Нужна 1 веревка и 1 жир.", -1f);
            }
        }
    }

    /// <summary>
    /// Consumes one food item and adds hungerRestoredPerFood, capped at 100: hunger 70 becomes 100,
    /// not 110. When playerPockets is null, nothing happens and no message is shown.
    /// </summary>
    public void EatFood()
    {
        if (playerPockets != null)
        {
            if (playerPockets.foodCount > 0)
            {
                playerPockets.foodCount -= 1;
                hunger = Mathf.Min(100f, hunger + hungerRestoredPerFood);
                
                
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_Eat, transform.position);
                    
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("Поел немного припасов. Силы возвращаются.", -1f);
                }
            }
            else
            {
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("У меня нет еды...", -1f);
                }
            }
        }
    }

    /// <summary>
    /// Needs the bottle item in the inventory and a sip charge on PocketLightSystem. Each sip
    /// spends one charge, adds thirstRestoredPerSip capped at 100, and clears the rat-hit run, so
    /// the bottle only breaks from hits with no drink between them. Example: 3 charges at thirst 80
    /// become 2 charges at thirst 100.
    /// </summary>
    public void DrinkFromBottle()
    {
        if (playerPockets != null)
        {
            if (!playerPockets.hasBottle)
            {
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("У меня нет бутылки, чтобы пить на ходу.", -1f);
                }
                return;
            }
            if (playerPockets.waterBottleCharges > 0)
            {
                playerPockets.waterBottleCharges--; 
                
                thirst = Mathf.Min(100f, thirst + thirstRestoredPerSip);
                consecutiveRatHits = 0;
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_Drink, transform.position);

                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought($"Утолил жажду. Осталось глотков : {playerPockets.waterBottleCharges}", -1f);
                }
            }
            else
            {
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("Бутылка пуста!", -1f);
                }
            }
        }
    }

    /// <summary>
    /// The heal amount comes from the bandage ItemData, and health is capped at maxHealth. With no
    /// bandageItem assigned, nothing happens and no message is shown.
    /// </summary>
    public void HealFromBandage()
    {
        if (playerPockets != null && playerPockets.bandageItem != null)
        {
            if (playerPockets.bandageCount > 0)
            {
                playerPockets.bandageCount -= 1;
                float restoreAmount = playerPockets.bandageItem.healthRestoreAmount;
                currentHealth = Mathf.Min(maxHealth, currentHealth + restoreAmount);
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_Heal, transform.position);
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("Перевязал раны, кровь остановилась!", -1f);
                }
            }
            else
            {
                PlayerThoughts thoughtScript = GetComponent<PlayerThoughts>();
                if (thoughtScript == null) thoughtScript = GetComponentInChildren<PlayerThoughts>();
                
                if (thoughtScript != null) 
                {
                    thoughtScript.ShowThought("У меня нет бандажей...", -1f);
                }
            }
        }
    }
}
