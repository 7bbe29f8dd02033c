/*
 * Builds the whole gameplay scene in code. This covers the hold geometry, the audio and ambience
 * managers, the player with its light and survival components, the pickups, props, rats and lights
 * along the floor, the camera, and the screen UI with its inventory, crafting, death and mobile
 * panels. It reads the objects that Assets.Make created, so Make must run first. Order matters
 * wherever a later object points at an earlier one. The ground item prefab exists before
 * InventoryManager takes it, pockets exist before the HUD buttons bound to it, and the checkpoint
 * exists before the respawn button. Both inventory displays exist before the chest slots are
 * copied.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The GameLevel scene, built in code as the scene file would hold it: a floor from x = -3 to 70 with walls,
/// the player at 0, and the level's objects along the floor (README has the table).
/// </summary>
public static class GameLevelScene
{
    public static void Create()
    {
        // The floor is 75 wide and centred at 33.5, so it spans x = -3 to 70 with its top at y =
        // 0. Each 1-wide wall is centred half a unit outside that span.
        Build.Block("Floor", 33.5f, -0.5f, 75f, 1f);
        Build.Block("LeftWall", -3.5f, 5f, 1f, 10f);
        Build.Block("RightWall", 70.5f, 5f, 1f, 10f);

        AudioManager audioManager = new GameObject("AudioManager").AddComponent<AudioManager>();
        audioManager.defaultMixerGroup = Assets.SoundsGroup;
        // Every clip becomes one registry entry. An entry loops when its ID is in Assets.Loops.
        // IDs whose names start with "Amb_" go to the ambient group, so Amb_Skrip goes to
        // AmbientGroup and Light_MatchBurn goes to SoundsGroup.
        audioManager.soundRegistry = Assets.Clips.Select(c => new AudioManager.SoundSettings
        {
            id = c.Key,
            clip = c.Value,
            volume = 1f,
            pitch = 1f,
            isLooping = Assets.Loops.Contains(c.Key),
            mixerGroup = c.Key.ToString().StartsWith("Amb_") ? Assets.AmbientGroup : Assets.SoundsGroup
        }).ToList();
        // The private continuousAmbientLoops field is set through reflection to the wave loop and
        // the swaying-rope loop.
        Build.Set(new GameObject("AmbientManager").AddComponent<AmbientManager>(), "continuousAmbientLoops",
                  new[] { SoundID.Amb_Volna_Loop, SoundID.Amb_SwayingRope });
        new GameObject("AmbientSceneLoader").AddComponent<AmbientSceneLoader>();
        AmbientRandomizer randomizer = new GameObject("AmbientRandomizer").AddComponent<AmbientRandomizer>();
        randomizer.moduleName = "Скрипы и капли";
        // The private soundPool field gets the four one-shot ambience sounds that the randomizer
        // draws from.
        Build.Set(randomizer, "soundPool", new[] { SoundID.Amb_WaterDrop, SoundID.Amb_ObjectFall, SoundID.Amb_Seagulls, SoundID.Amb_DeckCreak });

        // The achievement popup lives under its own Canvas on the manager's object, separate from
        // the screen canvas below.
        GameObject achievementObject = new GameObject("AchievementManager");
        achievementObject.AddComponent<Canvas>();
        AchievementManager achievements = achievementObject.AddComponent<AchievementManager>();
        achievements.survivorIcon = Assets.Sprite("ach_survivor");
        achievements.terrorIcon = Assets.Sprite("ach_terror");
        achievements.lightIcon = Assets.Sprite("ach_light");
        achievements.popupPanel = Build.Ui("AchievementPopup", achievementObject.transform);
        achievements.popupText = Build.Text("AchievementText", achievements.popupPanel.transform);
        achievements.popupIcon = Build.Image("AchievementIcon", achievements.popupPanel.transform);

        // The screen canvas carries the GlobalUIListener, and it is the parent of the HUD and of
        // every screen panel built later.
        GameObject canvas = Build.Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GlobalUIListener>();
        Transform ui = canvas.transform;
        GameObject hud = Build.Ui("HUD", ui);

        // The player.
        GameObject player = Build.Thing("Player", 0f, 0.8f, null, "Player");
        player.tag = "Player";
        player.AddComponent<SpriteRenderer>();
        // Freezing rotation keeps the physics body upright while it moves and collides.
        player.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        Build.Box(player, 0.6f, 1.6f);
        player.AddComponent<Animator>().layerNames = new[] { "Base Layer", "Attack Layer" };
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        // The mask covers both Ground and Default. The blocks are on Ground, and the crate, which
        // is created without a layer name, is on Default.
        movement.groundLayer = LayerMask.GetMask("Ground", "Default");
        // Three held-item objects are created as children at (0.3, 0.2), in the order Match,
        // FatCandle, WaxCandle, and stored in the private heldItems array.
        Build.Set(movement, "heldItems", new[] { "Match", "FatCandle", "WaxCandle" }.Select(n => Build.Thing(n, 0.3f, 0.2f, player.transform)).ToArray());
        PlayerCombat combat = player.AddComponent<PlayerCombat>();
        combat.attackPoint = Build.Thing("AttackPoint", 0.6f, 0f, player.transform).transform;
        // Attacks target the Rats and Destructible layers, which are the layers the rats and the
        // trash bin are placed on.
        combat.targetLayers = LayerMask.GetMask("Rats", "Destructible");
        player.AddComponent<PlayerSurvival>();
        PocketLightSystem pockets = player.AddComponent<PocketLightSystem>();
        GameObject playerLight = Build.Thing("PlayerLight", 0f, 0.5f, player.transform);
        pockets.playerLight = playerLight.AddComponent<Light2D>();
        pockets.flickerScript = playerLight.AddComponent<LightFlicker>();
        pockets.fatCandleItem = Assets.FatCandle;
        pockets.waxCandleItem = Assets.WaxCandle;
        pockets.bottleItem = Assets.Bottle;
        pockets.ropeItem = Assets.Rope;
        pockets.fatItem = Assets.Fat;
        pockets.foodItem = Assets.Food;
        pockets.bandageItem = Assets.Bandage;
        // The player starts with three matches and two charges of water in the bottle.
        pockets.matchCount = 3;
        pockets.waterBottleCharges = 2;
        PlayerThoughts thoughts = player.AddComponent<PlayerThoughts>();
        // The thought bubble sits on the screen canvas, not on the player.
        thoughts.bubbleContainer = Build.Ui("ThoughtBubble", ui);
        thoughts.textComponent = Build.Text("ThoughtText", thoughts.bubbleContainer.transform);

        // Along the floor, left to right.
        GameObject groundItemPrefab = GroundItem("GroundItem", null, 1, 0f);
        EngineHost.MarkPrefab(groundItemPrefab);
        // Pickups lie at x = 3, 4 and 5 and hold 2 fat, 1 fat and 2 rope.
        GroundItem("Fat", Assets.Fat, 2, 3f);
        GroundItem("MoreFat", Assets.Fat, 1, 4f);
        GroundItem("Rope", Assets.Rope, 2, 5f);

        // The hint is a 1 × 3 trigger at x = 8 that plays the player's thinking sound through a
        // private field.
        GameObject hint = Build.Thing("HintZone", 8f, 1f);
        Build.Box(hint, 1f, 3f, true);
        Build.Set(hint.AddComponent<OneTimeThoughtTrigger>(), "thoughtSound", SoundID.Player_Hmm);

        // The loot chest is a 3 × 2 trigger at x = 12. Opening it gives one fat candle, two
        // matches and two food, and switches its sprite to the opened one.
        GameObject lootChest = Build.Thing("LootChest", 12f, 0.5f);
        lootChest.AddComponent<SpriteRenderer>().sprite = Assets.Sprite("chest_closed");
        Build.Box(lootChest, 3f, 2f, true);
        InteractiveChest loot = lootChest.AddComponent<InteractiveChest>();
        loot.fatCandleItem = Assets.FatCandle;
        loot.waxCandleItem = Assets.WaxCandle;
        loot.foodItem = Assets.Food;
        loot.bottleItem = Assets.Bottle;
        loot.fatCandlesToGive = 1;
        loot.matchesToGive = 2;
        loot.foodToGive = 2;
        loot.openedChestSprite = Assets.Sprite("chest_opened");

        // A 0.9-tall solid box centred at y = 0.45 rests on the floor. A larger 2.2 × 1.2 trigger
        // box surrounds it, and a thin child box half a unit above the crate's centre carries a
        // PlatformEffector2D.
        GameObject crate = Build.Thing("Crate", 36f, 0.45f);
        crate.AddComponent<SpriteRenderer>();
        crate.AddComponent<Rigidbody2D>();
        Build.Box(crate, 1f, 0.9f);
        Build.Box(crate, 2.2f, 1.2f, true);
        GameObject top = Build.Thing("TopPlatform", 0f, 0.5f, crate.transform);
        Build.Box(top, 1f, 0.1f);
        top.AddComponent<PlatformEffector2D>();
        PushableBox pushable = crate.AddComponent<PushableBox>();
        pushable.audioSource = crate.AddComponent<AudioSource>();
        pushable.dragSound = Assets.Clips[SoundID.Player_BoxDrag];

        // The bed save point at x = 16 takes fat and rope, and its lantern light has an outer
        // radius of 4.
        GameObject bed = Build.Thing("SavePoint", 16f, 0.5f);
        Build.Box(bed, 3f, 2f, true);
        SavePoint savePoint = bed.AddComponent<SavePoint>();
        savePoint.tallowItem = Assets.Fat;
        savePoint.ropeItem = Assets.Rope;
        savePoint.oilLanternLight = Build.Thing("OilLantern", 0f, 1f, bed.transform);
        savePoint.oilLanternLight.AddComponent<Light2D>().pointLightOuterRadius = 4f;
        Transform bedCanvas = Build.WorldCanvas("BedCanvas", bed.transform).transform;
        savePoint.repairPromptUI = Build.Text("Repair_Prompt_TMP", bedCanvas, "E — починить лежанку: 1 Жир и 1 Верёвка").gameObject;
        // The craft button calls the save point's own OnCraftButtonClick. Its label is a child of
        // the button, so it shows and hides with the button.
        savePoint.worldActionButtonsCanvas = Build.Button("Bed_Craft_Button", bedCanvas, savePoint.OnCraftButtonClick).gameObject;
        Build.Text("Bed_Craft_Label", savePoint.worldActionButtonsCanvas.transform, "E — отдохнуть, Z — крафт");

        GameObject homeChest = Build.Thing("HomeChest", 20f, 0.5f);
        homeChest.AddComponent<SpriteRenderer>();
        Build.Box(homeChest, 3f, 2f, true);
        // The private interactionHintUI field gets the hint text that sits on the chest's world
        // canvas.
        Build.Set(homeChest.AddComponent<WorldChest>(), "interactionHintUI",
                  Build.Text("ChestHint", Build.WorldCanvas("ChestCanvas", homeChest.transform).transform, "Tab — открыть сундук").gameObject);

        // The quiet zone is 4 wide and centred at x = 24, so it covers x = 22 to 26. Inside it,
        // the zone component is given -40 as the ambient volume for the shared mixer.
        GameObject quietZone = Build.Thing("QuietZone", 24f, 1f);
        Build.Box(quietZone, 4f, 3f, true);
        AudioZone audioZone = quietZone.AddComponent<AudioZone>();
        audioZone.mixer = Assets.Mixer;
        audioZone.ambientVolumeInZone = -40f;

        // The bin is on the Destructible layer so that it falls inside PlayerCombat's target mask.
        GameObject bin = Build.Thing("TrashBin", 32f, 0.5f, null, "Destructible");
        bin.AddComponent<SpriteRenderer>();
        Build.Box(bin, 0.8f, 1f);
        bin.AddComponent<DestructibleObject>();

        GameObject door = Build.Thing("Door", 28f, 1f);
        door.AddComponent<SpriteRenderer>();
        InteractiveDoor interactiveDoor = door.AddComponent<InteractiveDoor>();
        // The door's only opening path built here is the world-space button, which calls
        // TryOpenDoor.
        Build.Button("DoorButton", Build.WorldCanvas("DoorCanvas", door.transform).transform, interactiveDoor.TryOpenDoor);

        // The plain rat stands at x = 46 with patrol points at 42 and 50. The aggressive rat
        // stands at 60 with points at 55 and 65.
        Rat("Rat", 46f, 42f, 50f, false);
        Rat("AggressiveRat", 60f, 55f, 65f, true);

        GameObject background = Build.Thing("Background", 33f, 4f);
        background.AddComponent<SpriteRenderer>();
        background.AddComponent<ShipRocking>();
        GameObject sunRay = Build.Thing("SunRay", 20f, 6f);
        // The sun ray is tilted 30 degrees about the z axis.
        sunRay.transform.rotation = Quaternion.Euler(0f, 0f, 30f);
        sunRay.AddComponent<Light2D>();
        sunRay.AddComponent<SunRayCompensator>();
        GameObject lamp = Build.Thing("HangingLamp", 16f, 4f);
        lamp.AddComponent<Light2D>();
        lamp.AddComponent<LightFlicker>();

        // The camera starts at the player's position. Its bound anchors at (-4, -1) and (71, 9)
        // lie just outside the walls and below the floor.
        GameObject cameraObject = Build.Thing("Main Camera", 0f, 0.8f);
        SmartCamera smartCamera = cameraObject.AddComponent<SmartCamera>();
        smartCamera.player = player.transform;
        smartCamera.boundsMinAnchor = Build.Thing("LevelMin", -4f, -1f).transform;
        smartCamera.boundsMaxAnchor = Build.Thing("LevelMax", 71f, 9f).transform;
        GameObject deckRay = Build.Thing("DeckRayLight", 30f, 8f);
        deckRay.AddComponent<Light2D>();
        smartCamera.deckRayLight = deckRay.transform;

        // Managers and screen UI.
        UIManager uiManager = new GameObject("UIManager").AddComponent<UIManager>();
        // UIManager reads counts from the same PocketLightSystem that the HUD buttons below call
        // into. Each light source has its own HUD sprite and size.
        uiManager.playerInventory = pockets;
        uiManager.matchesText = Build.Text("MatchesText", hud.transform);
        uiManager.fatCandleText = Build.Text("FatCandleText", hud.transform);
        uiManager.waxCandleText = Build.Text("WaxCandleText", hud.transform);
        uiManager.lightUIContainer = Build.Ui("LightUI", hud.transform);
        uiManager.burningIconImage = Build.Image("BurningIcon", uiManager.lightUIContainer.transform);
        uiManager.matchUI = new UIManager.LightUI_Settings { sprite = Assets.Sprite("ui_match"), width = 30f, height = 60f };
        uiManager.fatCandleUI = new UIManager.LightUI_Settings { sprite = Assets.Sprite("ui_fat_candle"), width = 40f, height = 70f };
        uiManager.waxCandleUI = new UIManager.LightUI_Settings { sprite = Assets.Sprite("ui_wax_candle"), width = 40f, height = 80f };
        // Each HUD use-button calls a PocketLightSystem method directly, with nothing in between.
        Build.Button("MatchButton", hud.transform, pockets.HUD_UseMatch);
        Build.Button("FatCandleButton", hud.transform, pockets.HUD_UseFatCandle);
        Build.Button("WaxCandleButton", hud.transform, pockets.HUD_UseWaxCandle);
        Build.Button("EatButton", hud.transform, pockets.HUD_UseFood);
        Build.Button("DrinkButton", hud.transform, pockets.HUD_UseWater);
        Build.Button("BandageButton", hud.transform, pockets.HUD_UseBandage);

        uiManager.pausePanelContainer = Build.Ui("PausePanel", ui);
        Transform pause = uiManager.pausePanelContainer.transform;
        uiManager.pauseMenuPanel = Build.Ui("PauseMain_Panel", pause);
        // The settings sub-panel starts inactive. It is opened through OpenMenu from the pause
        // panel and closed again with CloseTopMenu.
        GameObject pauseSettings = Build.Ui("PauseSettings_Panel", pause, false);
        Build.Button("ResumeButton", uiManager.pauseMenuPanel.transform, uiManager.ResumeGame);
        Build.Button("PauseSettingsButton", uiManager.pauseMenuPanel.transform, () => uiManager.OpenMenu(pauseSettings));
        Build.Button("ExitToMenuButton", uiManager.pauseMenuPanel.transform, uiManager.ExitToMenu);
        Build.Button("PauseBackButton", pauseSettings.transform, uiManager.CloseTopMenu);
        Build.Button("PauseButton", hud.transform, () => uiManager.OpenMenu(uiManager.pauseMenuPanel));

        // The bag button gets no listener here. InventoryController receives the button and its
        // Image through private fields.
        Button bagButton = Build.Button("BagButton", hud.transform);
        GameObject inventoryRoot = Build.Ui("Inventory", ui);
        InventoryController inventoryController = inventoryRoot.AddComponent<InventoryController>();
        var backpackPanel = (RectTransform)Build.Ui("BackpackPanel", inventoryRoot.transform).transform;
        var chestPanel = (RectTransform)Build.Ui("ChestPanel", inventoryRoot.transform).transform;
        var description = Build.Text("DescriptionText", inventoryRoot.transform);
        // Both displays write to the same description text field.
        InventoryDisplayUI backpackDisplay = Display(backpackPanel, "Slot", InventoryDisplayUI.DisplayType.PlayerInventory, description);
        InventoryDisplayUI chestDisplay = Display(chestPanel, "ChestSlot", InventoryDisplayUI.DisplayType.ChestStorage, description);
        Build.Set(inventoryController, "bagButton", bagButton);
        Build.Set(inventoryController, "bagButtonImage", bagButton.GetComponent<Image>());
        Build.Set(inventoryController, "closedBagSprite", Assets.Sprite("bag_closed"));
        Build.Set(inventoryController, "openedBagSprite", Assets.Sprite("bag_opened"));
        Build.Set(inventoryController, "displayUI", backpackDisplay);
        Build.Set(inventoryController, "playerInventoryPanel", backpackPanel);
        Build.Set(inventoryController, "chestUIPanel", chestPanel);

        InventoryManager inventory = new GameObject("InventoryManager").AddComponent<InventoryManager>();
        inventory.itemObjectPrefab = groundItemPrefab;
        inventory.playerTransform = player.transform;
        // The chest array's length comes from the component's chestSlotCount. Slots 0 and 1 are
        // filled afterwards, with one rope and one bandage.
        inventory.chestSlots = Enumerable.Range(0, inventory.chestSlotCount).Select(i => new InventorySlot()).ToArray();
        inventory.chestSlots[0].item = Assets.Rope;
        inventory.chestSlots[0].amount = 1;
        inventory.chestSlots[1].item = Assets.Bandage;
        inventory.chestSlots[1].amount = 1;
        inventory.chestUIPanel = chestPanel.gameObject;
        // The chest UI slots are copied out of the chest display, which Display has already filled
        // with six slots.
        inventory.chestLifeUISlots = chestDisplay.uiSlots.ToArray();

        CraftingManager crafting = new GameObject("CraftingManager").AddComponent<CraftingManager>();
        GameObject craftingPanel = Build.Ui("CraftingPanel", ui);
        Build.Set(crafting, "craftingPanel", craftingPanel);
        // Each crafting button carries IgnoreGlobalClick as well as its click handler.
        Build.Button("CraftFatCandleButton", craftingPanel.transform, () => crafting.TryCraft(Assets.FatCandleRecipe))
            .gameObject.AddComponent<IgnoreGlobalClick>();
        Build.Button("CraftBandageButton", craftingPanel.transform, () => crafting.TryCraft(Assets.BandageRecipe))
            .gameObject.AddComponent<IgnoreGlobalClick>();
        Build.Button("CloseCraftingButton", craftingPanel.transform, crafting.CloseCraftingMenu)
            .gameObject.AddComponent<IgnoreGlobalClick>();

        // The checkpoint manager is created before the death screen so that the respawn button can
        // bind to RespawnPlayer.
        CheckpointManager checkpoint = new GameObject("CheckpointManager").AddComponent<CheckpointManager>();

        NotificationManager notifications = new GameObject("NotificationManager").AddComponent<NotificationManager>();
        notifications.notificationContainer = Build.Ui("Notifications", ui).transform;
        // The toast template is a root object, not a child of the canvas, and it is marked as a
        // prefab for NotificationManager to use.
        GameObject toast = Build.Ui("PickupToast", null);
        EngineHost.MarkPrefab(toast);
        NotificationItem toastItem = toast.AddComponent<NotificationItem>();
        toastItem.iconImage = Build.Image("ToastIcon", toast.transform);
        toastItem.amountText = Build.Text("ToastAmount", toast.transform);
        notifications.notificationPrefab = toast;

        GameObject deathPanel = Build.Ui("DeathPanel", ui);
        // The controller sits on its own object and refers to the separate death panel.
        DeathScreenController death = Build.Ui("DeathScreen", ui).AddComponent<DeathScreenController>();
        death.deathCanvasPanel = deathPanel;
        death.darknessOval = Build.Image("DarknessOval", deathPanel.transform);
        death.deathText = Build.Text("DeathText", deathPanel.transform);
        death.buttonsGroup = Build.Ui("DeathButtons", deathPanel.transform);
        Build.Button("RespawnButton", death.buttonsGroup.transform, checkpoint.RespawnPlayer);
        Build.Button("RestartButton", death.buttonsGroup.transform, death.RestartLevel);
        Build.Button("MenuButton", death.buttonsGroup.transform, death.ReturnToMenu);

        MobileInteractionHUD mobile = Build.Ui("MobileHUD", ui).AddComponent<MobileInteractionHUD>();
        Button actionButton = Build.Button("ActionButton", mobile.transform, mobile.OnActionButtonTapped);
        mobile.actionButtonGameObject = actionButton.gameObject;
        mobile.promptText = Build.Text("ActionPrompt", actionButton.transform);
        // The mobile action button is hidden only after it has been wired, so it starts invisible
        // but fully set up.
        actionButton.gameObject.SetActive(false);

        // The start fade is the last child of the screen canvas.
        Build.Ui("StartFade", ui).AddComponent<GameplayStartFade>();
    }

    /// <summary>
    /// The item sits on the Ignore Raycast layer. It has a 0.4 solid box whose bottom rests on the
    /// floor when centred at y = 0.2, plus a 0.8 trigger box. Damping of 3 slows it after it is
    /// thrown or dropped.
    /// </summary>
    static GameObject GroundItem(string name, ItemData item, int amount, float x)
    {
        GameObject go = Build.Thing(name, x, 0.2f, null, "Ignore Raycast");
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.constraints = RigidbodyConstraints2D.FreezeRotation;
        body.linearDamping = 3f;
        Build.Box(go, 0.4f, 0.4f);
        Build.Box(go, 0.8f, 0.8f, true);
        ItemObject itemObject = go.AddComponent<ItemObject>();
        itemObject.itemData = item;
        itemObject.amount = amount;
        return go;
    }

    /// <summary>
    /// Each rat has a frozen-rotation body, a 0.6 × 0.4 box and an AudioSource, and it sees
    /// obstacles only on Ground.
    /// </summary>
    static void Rat(string name, float x, float left, float right, bool aggressive)
    {
        GameObject rat = Build.Thing(name, x, 0.2f, null, "Rats");
        rat.AddComponent<SpriteRenderer>();
        rat.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        Build.Box(rat, 0.6f, 0.4f);
        rat.AddComponent<AudioSource>();
        RatAI ai = rat.AddComponent<RatAI>();
        ai.isAggressive = aggressive;
        ai.obstacleLayer = LayerMask.GetMask("Ground");
        // Patrol points are children, so they are placed as offsets from the rat. For the rat at x
        // = 46 with left = 42, the offset is -4, which puts the point at world x = 42 at the
        // start.
        ai.leftPoint = Build.Thing(name + "_Left", left - x, 0f, rat.transform).transform;
        ai.rightPoint = Build.Thing(name + "_Right", right - x, 0f, rat.transform).transform;
        ai.eyeLights = Build.Thing(name + "_Eyes", 0.25f, 0.1f, rat.transform);
        ai.eyeLights.AddComponent<Light2D>();
        ai.soundWalk = Assets.Clips[SoundID.Rat_Step];
        ai.soundRun = Assets.Clips[SoundID.Rat_Step_Fast];
    }

    /// <summary>
    /// Adds six slot objects, indexed 0 to 5, each with an Image and an icon and count child, named
    /// from the prefix, for example "Slot0" or "ChestSlot3". The slot type follows the display
    /// type.
    /// </summary>
    static InventoryDisplayUI Display(RectTransform panel, string prefix, InventoryDisplayUI.DisplayType type, TMPro.TMP_Text description)
    {
        InventoryDisplayUI display = panel.gameObject.AddComponent<InventoryDisplayUI>();
        display.displayType = type;
        display.descriptionTextField = description;
        for (int i = 0; i < 6; i++)
        {
            GameObject slot = Build.Ui(prefix + i, panel);
            slot.AddComponent<Image>();
            InventorySlotUI slotUI = slot.AddComponent<InventorySlotUI>();
            slotUI.slotType = type == InventoryDisplayUI.DisplayType.PlayerInventory
                ? InventorySlotUI.SlotType.PlayerInventory : InventorySlotUI.SlotType.ChestStorage;
            slotUI.slotIndex = i;
            slotUI.itemIconImage = Build.Image(prefix + i + "_Icon", slot.transform);
            slotUI.countText = Build.Text(prefix + i + "_Count", slot.transform);
            display.uiSlots.Add(slotUI);
        }
        return display;
    }
}
