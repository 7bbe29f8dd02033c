/*
 * Drives the level's interactable objects in a freshly loaded GameLevel by walking, teleporting
 * and pressing E, Z or the mobile ActionButton, then reads the player's thought text, inventory
 * counts, sprites, log output and playing sounds. The loot chest must pay out once, the save point
 * must be repaired before it rests or crafts, the crate is grabbed, pushed and frozen on release,
 * and the door unlocks a single time.
 */
using UnityEngine;
using Xunit;

/// <summary>The loot chest, the save point, the crate and the door.</summary>
public class InteractableTests
{
    public InteractableTests() => Play.Scene("GameLevel");

    [Fact]
    public void LootChestOpensOnceWithE()
    {
        Play.Do("hold d 3.6");
        Assert.Equal("Я могу открыть сундук! Нажмите E", Play.Thought);
        Play.Do("press e");
        Assert.Equal(5, Play.Pockets.matchCount);
        Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { Play.Count(Assets.FatCandle), Play.Count(Assets.WaxCandle), Play.Count(Assets.Food), Play.Count(Assets.Bottle) });
        Assert.Equal("chest_opened", Play.Named("LootChest").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Play.Playing(SoundID.Chest_Open));
        Assert.Equal("О, припасы! Это спасет мне жизнь.", Play.Thought);

        // Reopening after walking away and back adds nothing, so matches stay 5 and Food stays 2.
        Play.Do("press e", "hold a 1", "hold d 1", "press e");
        Assert.Equal(5, Play.Pockets.matchCount);
        Assert.Equal(2, Play.Count(Assets.Food));
    }

    [Fact]
    public void SavePointIsRepairedThenRestsAndCrafts()
    {
        Play.Do("hold d 5");
        Assert.True(Play.Named("Repair_Prompt_TMP") != null);
        Assert.Contains("Лежанка успешно восстановлена!", Play.Log(() => Play.Do("press e")));
        Assert.True(Play.Named("OilLantern") != null && Play.Named("Bed_Craft_Button") != null);
        Assert.Equal(new[] { 2, 1 }, new[] { Play.Count(Assets.Fat), Play.Count(Assets.Rope) });

        Play.Do("press e");
        Assert.Equal("Прогресс сохранен. Можно передохнуть.", Play.Thought);
        Play.Do("press z");
        Assert.NotNull(Play.Named("CraftingPanel"));
    }

    [Fact]
    public void RepairWithoutResourcesSaysWhatIsMissing()
    {
        // Teleporting to the save point instead of walking is meant to arrive without the
        // materials, so the repair is refused and Z opens no crafting panel.
        Play.Teleport(15f);
        Play.Do("press e");
        Assert.Equal("Не хватает ресурсов! Нужно: 1 Жир и 1 Верёвка.", Play.Thought);
        Assert.False(Play.Find<SavePoint>().isActivated);
        Play.Do("press z");
        Assert.Null(Play.Named("CraftingPanel"));
    }

    [Fact]
    public void MobileButtonRepairsThenRests()
    {
        Play.Do("hold d 5");
        TMPro.TMP_Text prompt = Play.Named("ActionPrompt").GetComponent<TMPro.TMP_Text>();
        Assert.Equal("Починить", prompt.text);
        Play.Do("click ActionButton");
        Assert.True(Play.Find<SavePoint>().isActivated);
        Assert.Equal("Отдохнуть", prompt.text);
        Play.Do("click ActionButton");
        Assert.Equal("Прогресс сохранен. Можно передохнуть.", Play.Thought);
    }

    [Fact]
    public void CrateIsGrabbedPushedWithItsSoundAndReleased()
    {
        Transform crate = Play.Named("Crate").transform;
        Play.Teleport(35f);
        Play.Do("press e");
        Assert.True(Play.Player.isPushingBox);
        // Grabbing drops moveSpeed to 1.1; releasing restores 3.
        Assert.Equal(1.1f, Play.Player.moveSpeed);

        // D is pressed and released through EngineHost so the drag sound can be checked while the
        // key is still down.
        EngineHost.Press(UnityEngine.InputSystem.Key.D);
        EngineHost.Run(1f);
        Assert.Equal(1, Play.Playing(SoundID.Player_BoxDrag));
        EngineHost.Release(UnityEngine.InputSystem.Key.D);
        Assert.InRange(crate.position.x, 36.9f, 37.2f);

        Play.Do("press e", "wait 0.1");
        Assert.False(Play.Player.isPushingBox);
        Assert.Equal(3f, Play.Player.moveSpeed);
        Assert.Equal(0, Play.Playing(SoundID.Player_BoxDrag));
        // On release the crate is frozen on every axis, so it cannot be shoved afterwards.
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, crate.GetComponent<Rigidbody2D>().constraints);
    }

    [Fact]
    public void ClimbAssistLiftsThePlayerOntoTheCrate()
    {
        Play.Teleport(35f);
        Play.Do("hold w+d 0.6", "wait 1");
        // The last argument compares to one decimal place, so any y that rounds to 1.8 passes.
        Assert.Equal(1.8f, Play.Player.transform.position.y, 1);
        Assert.InRange(Play.Player.transform.position.x, 35.5f, 36.5f);
    }

    [Fact]
    public void DoorButtonUnlocksTheDoorOnce()
    {
        InteractiveDoor door = Play.Find<InteractiveDoor>();
        Assert.Contains("Дверь успешно отперта!", Play.Log(() => Play.Do("click DoorButton")));
        Assert.False(door.isLocked);
        Assert.Equal(1, Play.Playing(SoundID.Door_Unlock));
        Play.Do("wait 1.5");
        // A second click after 1.5 seconds writes nothing to the log and plays no unlock sound.
        Assert.Equal("", Play.Log(() => Play.Do("click DoorButton")));
        Assert.Equal(0, Play.Playing(SoundID.Door_Unlock));
    }
}
