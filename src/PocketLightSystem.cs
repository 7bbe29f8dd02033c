/*
 * Runs the player's handheld light and exposes item counts stored in the InventoryManager
 * singleton. Keys 1 to 3, or the HUD_Use methods, light a match, fat candle or wax candle. The
 * current light is put out silently, one unit is spent, a burn time is set, and ApplyLightSettings
 * updates the animator, the held item on PlayerMovement, the Light2D and its flicker. Update
 * counts the burn time down and puts the light out with a sound when it expires or the player
 * dies. Food, water and bandage HUD calls are passed on to PlayerSurvival.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.InputSystem; 

public class PocketLightSystem : MonoBehaviour
{
    /// <summary>
    /// Inside this class, the name LightType refers to this nested enum rather than to
    /// UnityEngine.LightType.
    /// </summary>
    public enum LightType
    {
        None = 0,
        Match = 1,
        FatCandle = 2,
        WaxCandle = 3
    }

    [Header("Ссылки на компоненты")]
    public Light2D playerLight;           
    public LightFlicker flickerScript;    
    private Animator animator;            
    private PlayerMovement movementScript; 

    [Header("=== ScriptableObjects предметов ===")]
    public ItemData fatCandleItem;
    public ItemData waxCandleItem;
    public ItemData bottleItem;
    public ItemData ropeItem;
    public ItemData fatItem;
    public ItemData foodItem;
    [Tooltip("Перетащи сюда ScriptableObject Бандажа")]
    public ItemData bandageItem; 

    [Header("Карманы Алекса (Только Спички)")]
    public int matchCount = 5;       

    [Header("Глобальное состояние Бутылки")]
    public int waterBottleCharges = 0; 
    public int maxBottleCharges = 5;

    [Header("Время горения (в секундах)")]
    public float matchDuration = 15f;
    public float fatCandleDuration = 60f;
    public float waxCandleDuration = 180f;

    [Header("Текущее состояние фитиля")]
    public LightType currentLight = LightType.None;
    /// <summary>
    /// Seconds of burn left for currentLight; 0 while nothing is lit.
    /// </summary>
    public float currentItemLifetime = 0f;

    /// <summary>
    /// Each count property reads from InventoryManager, returning 0 when it is absent. Assignment
    /// is treated as a target total, so fatCandleCount -= 1 becomes a read followed by a one-unit
    /// removal in AdjustItemCount.
    /// </summary>
    public int fatCandleCount 
    {
        get 
        {
            if (InventoryManager.Instance == null) return 0;
            return InventoryManager.Instance.GetItemCount(fatCandleItem);
        }
        set 
        {
            // Вызываем наш безопасный метод
            AdjustItemCount(fatCandleItem, value);
        }
    }

    public int waxCandleCount 
    {
        get 
        {
            if (InventoryManager.Instance == null) return 0;
            return InventoryManager.Instance.GetItemCount(waxCandleItem);
        }
        set 
        {
            AdjustItemCount(waxCandleItem, value);
        }
    }

    public int foodCount 
    {
        get 
        {
            if (InventoryManager.Instance == null) return 0;
            return InventoryManager.Instance.GetItemCount(foodItem);
        }
        set 
        {
            AdjustItemCount(foodItem, value);
        }
    }

    public int ropeCount 
    {
        get 
        {
            if (InventoryManager.Instance == null) return 0;
            return InventoryManager.Instance.GetItemCount(ropeItem);
        }
        set 
        {
            AdjustItemCount(ropeItem, value);
        }
    }

    public int fatCount 
    {
        get 
        {
            if (InventoryManager.Instance == null) return 0;
            return InventoryManager.Instance.GetItemCount(fatItem);
        }
        set 
        {
            AdjustItemCount(fatItem, value);
        }
    }

    public int bandageCount 
    {
        get 
        {
            if (InventoryManager.Instance == null) return 0;
            return InventoryManager.Instance.GetItemCount(bandageItem);
        }
        set 
        {
            AdjustItemCount(bandageItem, value);
        }
    }

    /// <summary>
    /// Treats the bottle as present or absent. Setting true adds one only when none is held, and
    /// setting false removes one only when one is held. Both are ignored when InventoryManager or
    /// bottleItem is missing.
    /// </summary>
    public bool hasBottle
    {
        get 
        {
            return InventoryManager.Instance != null && 
                   InventoryManager.Instance.HasItem(bottleItem);
        }
        set 
        {
            if (InventoryManager.Instance == null || bottleItem == null) return;
            
            bool alreadyHas = InventoryManager.Instance.HasItem(bottleItem);
            if (value == true && !alreadyHas)
            {
                InventoryManager.Instance.AddItem(bottleItem, 1);
            }
            else if (value == false && alreadyHas)
            {
                InventoryManager.Instance.RemoveItem(bottleItem, 1);
            }
        }
    }

    /// <summary>
    /// Ignores both arguments and returns false.
    /// </summary>
    public bool TriggerIgnitionFromMovement(object arg1, object arg2)
    {
        return false;
    }

    /// <summary>
    /// Turns a target total into a difference. With 3 held, a target of 1 removes 2 and a target of
    /// 5 adds 2. An equal target does nothing, as does a missing manager or item.
    /// </summary>
    private void AdjustItemCount(ItemData item, int targetValue)
    {
        if (InventoryManager.Instance == null || item == null) return;

        int currentCount = InventoryManager.Instance.GetItemCount(item);

        if (targetValue > currentCount)
        {
            int amountToAdd = targetValue - currentCount;
            InventoryManager.Instance.AddItem(item, amountToAdd);
        }
        else if (targetValue < currentCount)
        {
            int amountToRemove = currentCount - targetValue;
            InventoryManager.Instance.RemoveItem(item, amountToRemove);
        }
    }

    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        movementScript = GetComponent<PlayerMovement>();
        // Starts with no light, so the animator, held item and Light2D all begin unlit.
        ApplyLightSettings(LightType.None);
    }

    void Update()
    {
        // While any inventory is open, input is ignored and the burn timer pauses.
        if (InventoryController.IsAnyInventoryOpen) return;

        if (movementScript != null && movementScript.IsDead)
        {
            // After death the light goes out once, with a sound. On later frames currentLight is
            // None, so it is not repeated.
            if (currentLight != LightType.None) ExtinguishCurrentLight(true);
            return;
        }

        HandleInput();

        if (currentLight != LightType.None)
        {
            currentItemLifetime -= Time.deltaTime;
            // Example: a match set to 15 s is put out on the first frame its remaining time
            // reaches 0 or below, with the extinguish sound.
            if (currentItemLifetime <= 0f)
            {
                ExtinguishCurrentLight(true);
            }
        }
    }

    private void HandleInput()
    {
        if (Keyboard.current == null) return;

        if (Keyboard.current[Key.Digit1].wasPressedThisFrame) HUD_UseMatch();
        if (Keyboard.current[Key.Digit2].wasPressedThisFrame) HUD_UseFatCandle();
        if (Keyboard.current[Key.Digit3].wasPressedThisFrame) HUD_UseWaxCandle();
    }

    public void HUD_UseMatch()
    {
        // Asking for the light that is already burning does nothing, so no item is spent and the
        // timer does not restart.
        if (currentLight == LightType.Match) return;

        if (matchCount > 0)
        {
            // The old light is put out before currentLight changes, which lets
            // ExtinguishCurrentLight stop the old burn sound. The old source's remaining time is
            // discarded: a wax candle with 100 s left is lost when a 15 s match replaces it.
            ExtinguishCurrentLight(false);
            matchCount--; 
            currentLight = LightType.Match;
            currentItemLifetime = matchDuration;

            ApplyLightSettings(LightType.Match);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlaySound(SoundID.Light_Ignite);
            StartBurnSound(LightType.Match);
        }
        else
        {
             ShowGGThought("У меня закончились спички!");
        }
    }

    public void HUD_UseFatCandle()
    {
        if (currentLight == LightType.FatCandle) return;
        // Candles are checked and removed directly through InventoryManager, not through the count
        // properties.
        if (InventoryManager.Instance != null && 
            InventoryManager.Instance.GetItemCount(fatCandleItem) > 0)
        {
            ExtinguishCurrentLight(false);
            InventoryManager.Instance.RemoveItem(fatCandleItem, 1);
            currentLight = LightType.FatCandle;
            currentItemLifetime = fatCandleDuration;

            ApplyLightSettings(LightType.FatCandle);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlaySound(SoundID.Light_Ignite);
            StartBurnSound(LightType.FatCandle);
        }
        else
        {
            ShowGGThought("У меня нет жировых свечей");
        }
    }

    public void HUD_UseWaxCandle()
    {
        if (currentLight == LightType.WaxCandle) return;

        if (InventoryManager.Instance != null && 
            InventoryManager.Instance.GetItemCount(waxCandleItem) > 0)
        {
            ExtinguishCurrentLight(false);
            InventoryManager.Instance.RemoveItem(waxCandleItem, 1);
            currentLight = LightType.WaxCandle;
            currentItemLifetime = waxCandleDuration;

            ApplyLightSettings(LightType.WaxCandle);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlaySound(SoundID.Light_Ignite);
            StartBurnSound(LightType.WaxCandle);
        }
        else
        {
            ShowGGThought("У меня нет восковых свечек");
        }
    }
    /// <summary>
    /// These three pass the action to PlayerSurvival on the same object and do nothing if it is
    /// absent.
    /// </summary>
    public void HUD_UseFood()
    {
        PlayerSurvival stats = GetComponent<PlayerSurvival>();
        if (stats != null) stats.EatFood();
    }

    public void HUD_UseWater()
    {
        PlayerSurvival stats = GetComponent<PlayerSurvival>();
        if (stats != null) stats.DrinkFromBottle();
    }

    public void HUD_UseBandage() 
    {
        PlayerSurvival stats = GetComponent<PlayerSurvival>();
        if (stats != null) stats.HealFromBandage();
    }

    public void ExtinguishCurrentLight(bool playSound = true)
    {
        // With nothing lit there is no sound and no state change, so repeated calls have no
        // further effect.
        if (currentLight == LightType.None) return;

        // currentLight selects which burn sound to stop, so this call must come before
        // currentLight is reset below.
        StopBurnSound(currentLight); 

        if (playSound && AudioManager.Instance != null)
            AudioManager.Instance.PlaySound(SoundID.Light_Extinguish);

        currentLight = LightType.None;
        currentItemLifetime = 0f;
        ApplyLightSettings(LightType.None);
    }

    /// <summary>
    /// Removes one bottle and clears its sips only when a bottle is held. PlayerSurvival breaks the
    /// bottle through hasBottle instead.
    /// </summary>
    public void BreakBottleByRat() 
    {
        if (InventoryManager.Instance != null && 
            InventoryManager.Instance.HasItem(bottleItem))
        {
            InventoryManager.Instance.RemoveItem(bottleItem, 1);
            waterBottleCharges = 0;
            Debug.Log("Крысы разбили бутылку с РОМОМ!");
        }
    }
    private void ApplyLightSettings(LightType type)
    {
        // The animator and PlayerMovement are updated before the Light2D null check, so the
        // held-item state still changes when no light or flicker script is assigned.
        bool isHolding = type != LightType.None;

        if (animator != null)
        {
            animator.SetBool("isHoldingLight", isHolding);
        }
        if (movementScript != null)
        {
            movementScript.hasCandle = isHolding;
            string itemName = "None";
            if (type == LightType.Match) itemName = "Match";
            else if (type == LightType.FatCandle) itemName = "FatCandle";
            else if (type == LightType.WaxCandle) itemName = "WaxCandle";

            // The held item is passed as a name string: None, Match, FatCandle or WaxCandle.
            movementScript.ChangeHeldItem(itemName);
        }

        if (playerLight == null || flickerScript == null) return;

        if (!isHolding)
        {
            playerLight.enabled = false;
            flickerScript.enabled = false;
        }
        else
        {
            playerLight.enabled = true;
            flickerScript.enabled = true;

            // Radius grows with the default burn time: 2.2 for the 15 s match, 3.5 for the 60 s
            // fat candle and 5 for the 180 s wax candle. Both ends of the flicker intensity range
            // also rise at each step.
            switch (type)
            {
                case LightType.Match:
                    playerLight.pointLightOuterRadius = 2.2f;
                    playerLight.color = new Color(1f, 0.55f, 0.2f);
                    
                    flickerScript.minIntensity = 0.8f;
                    flickerScript.maxIntensity = 1.3f;
                    flickerScript.flickerSpeed = 0.07f;
                    break;

                case LightType.FatCandle:
                    playerLight.pointLightOuterRadius = 3.5f;
                    playerLight.color = new Color(1f, 0.65f, 0.35f);
                    
                    flickerScript.minIntensity = 1.1f;
                    flickerScript.maxIntensity = 1.5f;
                    flickerScript.flickerSpeed = 0.12f;
                    break;

                case LightType.WaxCandle:
                    playerLight.pointLightOuterRadius = 5f;
                    playerLight.color = new Color(1f, 0.75f, 0.5f);
                    
                    flickerScript.minIntensity = 1.4f;
                    flickerScript.maxIntensity = 1.7f;
                    flickerScript.flickerSpeed = 0.15f;
                    break;
            }
        }
    }

    private void ShowGGThought(string text)
    {
        // Searches the whole scene for any PlayerThoughts rather than this object's hierarchy, and
        // uses its default display time.
        PlayerThoughts thought = FindAnyObjectByType<PlayerThoughts>();
        if (thought != null) thought.ShowThought(text);
    }
    private void StartBurnSound(LightType type)
    {
        if (AudioManager.Instance == null) return;

        // LightType.None matches no case, so no burn sound starts.
        switch (type)
        {
            case LightType.Match: AudioManager.Instance.PlaySound(SoundID.Light_MatchBurn); break;
            case LightType.FatCandle: AudioManager.Instance.PlaySound(SoundID.Light_FatCandleBurn); break;
            case LightType.WaxCandle: AudioManager.Instance.PlaySound(SoundID.Light_WaxCandleBurn); break;
        }
    }

    private void StopBurnSound(LightType type)
    {
        if (AudioManager.Instance == null) return;

        switch (type)
        {
            case LightType.Match: AudioManager.Instance.StopSound(SoundID.Light_MatchBurn, true); break;
            case LightType.FatCandle: AudioManager.Instance.StopSound(SoundID.Light_FatCandleBurn, true); break;
            case LightType.WaxCandle: AudioManager.Instance.StopSound(SoundID.Light_WaxCandleBurn, true); break;
        }
    }
}
