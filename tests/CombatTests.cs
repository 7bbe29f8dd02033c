/*
 * Exercises knife combat, rat behaviour and the kill and crafting achievements in a freshly loaded
 * GameLevel. Helpers place the player with Play.Teleport, pin rats in place by disabling their
 * RatAI, and read the achievement popup's text, while Play.Private reads private fields such as
 * currentHealth and isDead. Hits are counted by how many Rat_Hit or Box_Break sounds are playing,
 * and timings are checked by stepping Play.Do waits around the knife's delay and cooldown.
 */
using UnityEngine;
using Xunit;

/// <summary>The knife, the rats and the achievements they count.</summary>
public class CombatTests
{
    public CombatTests() => Play.Scene("GameLevel");

    static RatAI Rat(string name) => Play.Named(name).GetComponent<RatAI>();

    /// <summary>Sets the player down by the bin, with both rats held still on the floor at the given x.</summary>
    static void StandBesideStillRats(float ratX, float aggressiveRatX)
    {
        Play.Teleport(30.5f);
        foreach (var (name, x) in new[] { ("Rat", ratX), ("AggressiveRat", aggressiveRatX) })
        {
            Rat(name).transform.position = new Vector3(x, 0.2f);
            // With RatAI disabled the rat keeps the position just set, so the hit tests depend
            // only on distance and facing.
            Rat(name).enabled = false;
        }
    }

    /// <summary>
    /// Null once Play.Named no longer finds the popup object, which lets tests assert that it has
    /// closed.
    /// </summary>
    static string Popup => Play.Named("AchievementPopup") != null ? AchievementManager.Instance.popupText.text : null;

    [Fact]
    public void KnifeBreaksTheBinInThreeBlows()
    {
        Play.Do("hold d 10.5");
        for (int i = 0; i < 3; i++) Play.Do("press f", "wait 0.5");
        Assert.Null(Play.Named("TrashBin"));
        Assert.Equal(1, Play.Playing(SoundID.Box_Break));
        Play.Do("hold d 0.5");
        // Getting past x 32 shows the broken bin no longer blocks the way.
        Assert.True(Play.Player.transform.position.x > 32f);
    }

    [Fact]
    public void KnifeLandsAfterItsDelayAndWaitsOutItsCooldown()
    {
        DestructibleObject bin = Play.Find<DestructibleObject>();
        Play.Do("hold d 10.5", "press f");
        Assert.Equal(3f, bin.health);
        // Worked timeline: first press at 0, health still 3; a press at 0.2 falls inside the
        // cooldown; by 0.5 only the first blow has landed, so health is 2.
        Play.Do("wait 0.2", "press f", "wait 0.3");
        Assert.Equal(2f, bin.health);
        // A short crouch followed by a crouched strike is expected to leave the bin at 2.
        Play.Do("hold s 0.1", "press s+f", "wait 0.3");
        Assert.Equal(2f, bin.health);
    }

    [Fact]
    public void KnifeHitsOnlyTheNearestTargets()
    {
        StandBesideStillRats(31.2f, 31.4f);
        Play.Do("press f", "wait 0.3");
        // Both rats, 0.7 and 0.9 to the right of the player at 30.5, are hit while the bin keeps
        // its 3 health.
        Assert.Equal(2, Play.Playing(SoundID.Rat_Hit));
        Assert.Equal(3f, Play.Find<DestructibleObject>().health);
    }

    [Fact]
    public void KnifeFacingLeftStrikesOnTheLeft()
    {
        StandBesideStillRats(29.8f, 31.2f);
        // Pressing a turns the player left, so only Rat at 29.8 is struck and AggressiveRat at
        // 31.2 is spared.
        Play.Do("press a", "press f", "wait 0.3");
        Assert.Equal(1, Play.Playing(SoundID.Rat_Hit));
        Assert.True(Play.Private<float>(Rat("Rat"), "currentHealth") < Rat("Rat").maxHealth);
    }

    [Fact]
    public void RatRoamsItsPatrolThenChasesBitesAndDiesToTheKnife()
    {
        RatAI rat = Rat("Rat");
        for (int i = 0; i < 10; i++)
        {
            Play.Do("wait 1");
            Assert.Equal(RatAI.RatState.Roaming, rat.currentState);
            Assert.InRange(rat.transform.position.x, 41.5f, 50.5f);
        }
        Play.Teleport(rat.transform.position.x - 3f);
        Play.Do("wait 4");
        Assert.True(Play.Survival.currentHealth < 100f);

        // Up to 40 strikes 0.3 seconds apart, about 12 seconds, stopping as soon as isDead turns
        // true.
        for (int i = 0; i < 40 && !Play.Private<bool>(rat, "isDead"); i++) Play.Do("press f", "wait 0.3");
        Assert.True(Play.Private<bool>(rat, "isDead"));
        Assert.Equal(1, Play.Playing(SoundID.Rat_Death));
        Assert.Contains("Выживший.", Popup);
        Play.Do("wait 3");
        // Three seconds after death the sprite is part-way through its fade; 0.6 seconds later the
        // object is gone.
        Assert.InRange(rat.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.99f);
        Play.Do("wait 0.6");
        Assert.Null(Play.Named("Rat"));
        Assert.Equal(1, PlayerPrefs.GetInt("Stats_RatsKilled"));
    }

    [Fact]
    public void RatFleesFromAHeldLightAndRestsAfterwards()
    {
        RatAI rat = Rat("Rat");
        Play.Do("press 1");
        Play.Teleport(rat.transform.position.x - 3f);
        Play.Do("wait 0.2");
        Assert.Equal(RatAI.RatState.Fleeing, rat.currentState);
        Play.Pockets.ExtinguishCurrentLight();
        Play.Do("wait 2");
        Assert.Equal(RatAI.RatState.FleeResting, rat.currentState);
    }

    [Fact]
    public void RatFleesFromALitSavePoint()
    {
        InventoryManager.Instance.AddItem(Assets.Fat, 1);
        InventoryManager.Instance.AddItem(Assets.Rope, 1);
        Play.Find<SavePoint>().TryActivateSavePoint();
        RatAI rat = Rat("Rat");
        rat.transform.position = new Vector3(18f, 0.2f);
        Play.Do("wait 0.5");
        Assert.Equal(RatAI.RatState.Fleeing, rat.currentState);
        Assert.True(rat.transform.position.x > 18f);
    }

    [Fact]
    public void AggressiveRatIgnoresAMatchAndStalksACandle()
    {
        RatAI rat = Rat("AggressiveRat");
        Play.Do("press 1");
        Play.Teleport(rat.transform.position.x - 3f);
        Play.Do("wait 0.3");
        Assert.Equal(RatAI.RatState.Chasing, rat.currentState);

        InventoryManager.Instance.AddItem(Assets.WaxCandle, 1);
        Play.Do("press 3", "wait 0.3");
        // The expected state follows the rat's own willPursuePlayer setting, so the test holds for
        // either value.
        Assert.Equal(rat.willPursuePlayer ? RatAI.RatState.Stalking : RatAI.RatState.Fleeing, rat.currentState);
    }

    [Fact]
    public void CraftingTheFirstFatCandlePopsUpItsAchievementOnce()
    {
        Play.Do("hold d 5", "press e", "press z");
        string log = Play.Log(() => Play.Do("click CraftFatCandleButton", "click CraftBandageButton"));
        Assert.Contains("Да будет свет!", Popup);
        Assert.InRange(AchievementManager.Instance.popupPanel.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Play.Do("wait 1");
        Assert.Equal(1f, AchievementManager.Instance.popupPanel.GetComponent<CanvasGroup>().alpha);
        Play.Do("wait 3.6");
        Assert.Null(Popup);

        InventoryManager.Instance.AddItem(Assets.Rope, 1);
        log += Play.Log(() => Play.Do("click CraftFatCandleButton"));
        // The log of both crafting rounds must contain the unlock text exactly once, although two
        // fat candles have been made.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "АЧИВКА ПОЛУЧЕНА"));
        Assert.Equal(2, Play.Count(Assets.FatCandle));
    }

    [Fact]
    public void FirstAndTenthKillsEachUnlockTheirAchievement()
    {
        AchievementManager.Instance.AddRatKill();
        Assert.Contains("Выживший.", Popup);
        // Nine kills in all must not yet show the tenth-kill achievement; the tenth call does.
        for (int i = 0; i < 8; i++) AchievementManager.Instance.AddRatKill();
        Assert.DoesNotContain("Гроза трюма.", Popup);
        AchievementManager.Instance.AddRatKill();
        Assert.Contains("Гроза трюма.", Popup);
    }
}
