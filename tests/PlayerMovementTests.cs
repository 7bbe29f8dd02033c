using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerMovementTests
{
    public PlayerMovementTests() => World.Reset();

    [Fact]
    public void WalksJumpsCrawlsAndClimbsAWall()
    {
        PlayerMovement player = World.Player(0f);
        World.Block("Ledge", 8f, 1f, 5f, 2f);

        World.Hold(Key.D, 1f);
        Assert.InRange(player.transform.position.x, 2.8f, 3.1f);

        EngineHost.Press(Key.Space);
        EngineHost.Run(0.3f);
        EngineHost.Release(Key.Space);
        Assert.True(player.transform.position.y > 1.5f);
        EngineHost.Run(1f);
        Assert.Equal(0.8f, player.transform.position.y, 2);

        EngineHost.Press(Key.S);
        World.Hold(Key.D, 0.5f);
        Assert.True(player.IsCrawling);
        Assert.InRange(player.transform.position.x, 3.5f, 3.7f);
        EngineHost.Release(Key.S);

        World.Hold(Key.D, 1f);
        Assert.False(player.IsClimbing);
        EngineHost.Press(Key.W);
        World.Hold(Key.D, 0.3f);
        Assert.True(player.IsClimbing);
        Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Climb"));
        World.Hold(Key.D, 1f);
        EngineHost.Release(Key.W);
        EngineHost.Run(0.5f);
        Assert.False(player.IsClimbing);
        Assert.Equal(2.8f, player.transform.position.y, 1);
    }

    [Fact]
    public void SecondBiteInARowBreaksTheBottle()
    {
        PlayerMovement player = World.Player(0f);
        var bottle = ScriptableObject.CreateInstance<ItemData>();
        bottle.itemId = "bottle";
        new GameObject("Inventory").AddComponent<InventoryManager>().AddItem(bottle, 1);
        player.gameObject.AddComponent<PocketLightSystem>().bottleItem = bottle;
        PlayerSurvival survival = player.gameObject.AddComponent<PlayerSurvival>();
        EngineHost.Frame();

        player.TakeDamage();
        Assert.Equal(1, InventoryManager.Instance.GetItemCount(bottle));
        player.TakeDamage();
        Assert.Equal(0, InventoryManager.Instance.GetItemCount(bottle));
        Assert.True(survival.currentHealth < survival.maxHealth);
    }

    [Fact]
    public void HealthAtZeroStartsTheDeathScreen()
    {
        PlayerMovement player = World.Player(0f);
        PlayerSurvival survival = player.gameObject.AddComponent<PlayerSurvival>();
        var screen = new GameObject("DeathScreen").AddComponent<DeathScreenController>();
        screen.deathCanvasPanel = new GameObject("Panel");
        screen.buttonsGroup = new GameObject("Buttons");
        screen.deathText = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        EngineHost.Frame();

        survival.currentHealth = 5f;
        player.TakeDamage();
        Assert.True(player.IsDead);
        EngineHost.Run(7f);
        Assert.True(screen.deathCanvasPanel.activeSelf && screen.buttonsGroup.activeSelf);
        Assert.Equal("Растворился в темноте", screen.deathText.text);
    }

    [Fact]
    public void HardLandingAlertsOnlyRatsInRange()
    {
        PlayerMovement player = World.Player(0f);
        RatAI Rat(float x)
        {
            var go = new GameObject("Rat") { layer = LayerMask.NameToLayer("Rats") };
            go.transform.position = new Vector3(x, 0.2f);
            go.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.4f);
            return go.AddComponent<RatAI>();
        }
        RatAI near = Rat(-4f), far = Rat(-30f);
        player.transform.position = new Vector3(0f, 4f);
        EngineHost.Run(1f);

        FieldInfo alerted = typeof(RatAI).GetField("isAlertedByNoise", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.True((bool)alerted.GetValue(near));
        Assert.False((bool)alerted.GetValue(far));
    }

    [Fact]
    public void KnifeBreaksABin()
    {
        PlayerMovement player = World.Player(0f);
        var attackPoint = new GameObject("AttackPoint");
        attackPoint.transform.SetParent(player.transform, false);
        attackPoint.transform.localPosition = new Vector3(0.5f, 0f);
        PlayerCombat combat = player.gameObject.AddComponent<PlayerCombat>();
        combat.attackPoint = attackPoint.transform;
        combat.targetLayers = LayerMask.GetMask("Rats", "Destructible");
        GameObject bin = World.Block("Bin", 1f, 0.5f, 0.8f, 1f, "Destructible");
        bin.AddComponent<DestructibleObject>().health = 2f;
        EngineHost.Frame();

        for (int i = 0; i < 2; i++)
        {
            EngineHost.Press(Key.F);
            EngineHost.Run(0.5f);
            EngineHost.Release(Key.F);
        }
        Assert.True(bin == null);
    }
}
