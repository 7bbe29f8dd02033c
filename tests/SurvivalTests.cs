/*
 * Plays GameLevel to check PlayerSurvival: hunger and thirst draining, health lost or regained
 * from them, the eat, drink and bandage keys with their thoughts, rat bites breaking the water
 * bottle, and death leading to the death screen and then respawn, restart or the menu. Tests set
 * survival fields directly to reach a state quickly, and walk for fixed times to reach pickups and
 * the chest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>PlayerSurvival, and death with the death screen and CheckpointManager.</summary>
public class SurvivalTests
{
    public SurvivalTests() => Play.Scene("GameLevel");

    [Fact]
    public void StatsDrainAndTheKeysEatDrinkAndBandage()
    {
        Play.Do("wait 10");
        // After 10 s hunger reads 95 and thirst 92, to the nearest whole number, so thirst drains
        // faster than hunger.
        Assert.Equal(95f, Play.Survival.hunger, 0);
        Assert.Equal(92f, Play.Survival.thirst, 0);

        // Walking 3.6 s and pressing e picks up the supplies at that spot; eating then refills
        // hunger to 100 and uses one of the two food items.
        Play.Do("hold d 3.6", "press e", "press 4");
        Assert.Equal(100f, Play.Survival.hunger);
        Assert.Equal(1, Play.Count(Assets.Food));
        Assert.Equal("Поел немного припасов. Силы возвращаются.", Play.Thought);
        Play.Do("press q");
        // One sip leaves the bottle with 1 charge.
        Assert.Equal(1, Play.Pockets.waterBottleCharges);
        Assert.Equal("Утолил жажду. Осталось глотков : 1", Play.Thought);

        // Moves the chest item into the bag's Slot0 and closes the bag, so that x has a bandage to
        // use.
        Play.Do("hold d 2.7", "press tab", "drag ChestSlot1 Slot0", "press tab", "wait 0.3");
        Play.Survival.currentHealth = 50f;
        Play.Do("press x");
        // A bandage heals 25, so 50 becomes 75, and the last bandage is used up.
        Assert.Equal(75f, Play.Survival.currentHealth, 0);
        Assert.Equal(0, Play.Count(Assets.Bandage));
        Assert.Equal("Перевязал раны, кровь остановилась!", Play.Thought);
    }

    [Fact]
    public void EmptyStatsHurtAndFullOnesHeal()
    {
        Play.Survival.hunger = Play.Survival.thirst = 0f;
        Play.Do("wait 2");
        // With both stats at 0, health falls to 95 over 2 s.
        Assert.Equal(95f, Play.Survival.currentHealth, 0);

        Play.Survival.hunger = Play.Survival.thirst = 90f;
        Play.Do("wait 2");
        // At 90 for both stats, health climbs 2 in 2 s; with hunger dropped to 60 it stays at 97,
        // so healing needs both stats high.
        Assert.Equal(97f, Play.Survival.currentHealth, 0);
        Play.Survival.hunger = 60f;
        Play.Do("wait 2");
        Assert.Equal(97f, Play.Survival.currentHealth, 0);
    }

    [Fact]
    public void KeysWithNothingToUseGiveThoughts()
    {
        Play.Do("press 4");
        Assert.Equal("У меня нет еды...", Play.Thought);
        Play.Do("press q");
        Assert.Equal("У меня нет бутылки, чтобы пить на ходу.", Play.Thought);
        Play.Do("press x");
        Assert.Equal("У меня нет бандажей...", Play.Thought);
        // Picking up the bottle and then zeroing its charges reaches the empty-bottle case.
        Play.Do("hold d 3.6", "press e");
        Play.Pockets.waterBottleCharges = 0;
        Play.Do("press q");
        Assert.Equal("Бутылка пуста!", Play.Thought);
    }

    [Fact]
    public void SecondBiteInARowBreaksTheBottleButASipInBetweenSavesIt()
    {
        Play.Do("hold d 3.6", "press e");
        // The sip between these two bites keeps the bottle whole; the two bites leave health at
        // 80.
        Play.Player.TakeDamage();
        Play.Do("press q");
        Play.Player.TakeDamage();
        Assert.Equal(1, Play.Count(Assets.Bottle));
        Assert.Equal(80f, Play.Survival.currentHealth, 0);

        // A bite right after the last one, with no sip between them, breaks the bottle: it leaves
        // the inventory and its charges drop to 0.
        Play.Player.TakeDamage();
        Assert.Equal(0, Play.Count(Assets.Bottle));
        Assert.Equal(0, Play.Pockets.waterBottleCharges);
        Assert.Equal("О нет! Крысы разбили бутылку!", Play.Thought);
    }

    [Fact]
    public void DeathGrowsTheDarknessThenRespawnKeepsTheInventory()
    {
        Play.Do("hold d 1");
        // Health of 0.5 with hunger at 0 drains to death within the second waited.
        Play.Survival.currentHealth = 0.5f;
        Play.Survival.hunger = 0f;
        Play.Do("wait 1");
        Assert.True(Play.Player.IsDead);
        Play.Do("wait 3");
        Assert.NotNull(Play.Named("DeathPanel"));
        Assert.Null(Play.Named("DeathButtons"));
        // Three seconds after death the darkness oval is still growing, between 0.1 and 14, and
        // the buttons stay hidden; 2.5 s later it has reached its full 15.
        Assert.InRange(Play.Named("DarknessOval").transform.localScale.x, 0.1f, 14f);
        Play.Do("wait 2.5");
        Assert.Equal(15f, Play.Named("DarknessOval").transform.localScale.x);
        Assert.Equal("Растворился в темноте", Play.Named("DeathText").GetComponent<TMPro.TMP_Text>().text);
        // After 0.8 s more the buttons can be clicked; respawning puts the player back at x 0 with
        // the 2 fat still in the inventory.
        Play.Do("wait 0.8", "click RespawnButton");
        Assert.False(Play.Player.IsDead);
        Assert.Equal(0f, Play.Player.transform.position.x);
        Assert.Equal(2, Play.Count(Assets.Fat));
    }

    [Fact]
    public void RestartForgetsTheInventoryAndMenuLeavesTheLevel()
    {
        Play.Do("hold d 1");
        Play.Player.Die();
        // Waiting 6.5 s covers the death sequence up to the buttons; restart reloads build index 1
        // with an empty inventory.
        Play.Do("wait 6.5", "click RestartButton");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, Play.Count(Assets.Fat));
        Play.Player.Die();
        Play.Do("wait 6.5", "click MenuButton");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
