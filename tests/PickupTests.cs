using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PickupTests
{
    readonly ItemData fat = ScriptableObject.CreateInstance<ItemData>();
    readonly ItemData rope = ScriptableObject.CreateInstance<ItemData>();

    public PickupTests()
    {
        World.Reset();
        fat.itemId = "fat";
        fat.icon = new Sprite { name = "fat" };
        rope.itemId = "rope";
        fat.maxStackSize = rope.maxStackSize = 5;
    }

    static GameObject GroundItem(string name, ItemData item, int amount, float x)
    {
        var go = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.transform.position = new Vector3(x, 0.5f);
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        ItemObject pickup = go.AddComponent<ItemObject>();
        pickup.itemData = item;
        pickup.amount = amount;
        return go;
    }

    static InventoryManager Inventory(PlayerMovement player)
    {
        var toast = new GameObject("Toast");
        EngineHost.MarkPrefab(toast);
        toast.AddComponent<NotificationItem>().amountText = toast.AddComponent<TextMeshProUGUI>();
        NotificationManager notifications = new GameObject("Notifications").AddComponent<NotificationManager>();
        notifications.notificationPrefab = toast;
        notifications.notificationContainer = new GameObject("Toasts").transform;
        InventoryManager inventory = new GameObject("Inventory").AddComponent<InventoryManager>();
        inventory.playerTransform = player.transform;
        return inventory;
    }

    [Fact]
    public void TakesWhatFitsAndLeavesTheRestLying()
    {
        PlayerMovement player = World.Player(0f);
        InventoryManager inventory = Inventory(player);
        for (int i = 0; i < 5; i++) inventory.AddItem(rope, 5);
        GameObject pile = GroundItem("Fat", fat, 8, 0f);

        EngineHost.Run(0.2f);
        Assert.Equal(5, inventory.GetItemCount(fat));
        Assert.Equal(3, pile.GetComponent<ItemObject>().amount);

        inventory.RemoveItem(fat, 5);
        EngineHost.Run(0.1f);
        Assert.Equal(3, inventory.GetItemCount(fat));
        Assert.True(pile == null);
    }

    [Fact]
    public void TwoPickupsOfOneItemShareOneToast()
    {
        PlayerMovement player = World.Player(0f);
        InventoryManager inventory = Inventory(player);
        GroundItem("Fat", fat, 2, 0f);
        GroundItem("MoreFat", fat, 1, 0.5f);
        EngineHost.Run(0.2f);

        NotificationItem[] toasts = NotificationManager.Instance.notificationContainer.GetComponentsInChildren<NotificationItem>();
        Assert.Single(toasts);
        Assert.Equal("+3", toasts[0].amountText.text);
    }

    [Fact]
    public void DroppedItemWaitsThreeSecondsBeforePickup()
    {
        PlayerMovement player = World.Player(0f);
        InventoryManager inventory = Inventory(player);
        GameObject prefab = GroundItem("GroundItem", null, 1, 0f);
        EngineHost.MarkPrefab(prefab);
        inventory.itemObjectPrefab = prefab;
        inventory.AddItem(fat, 2);

        inventory.DropItem(0);
        EngineHost.Run(2.5f);
        Assert.Equal(0, inventory.GetItemCount(fat));
        EngineHost.Run(1f);
        Assert.Equal(2, inventory.GetItemCount(fat));
    }

    [Fact]
    public void NewGameAfterARespawnStartsWithAnEmptyBackpack()
    {
        EngineHost.AddScene("MainMenu", () =>
        {
            var menu = new GameObject("Menu").AddComponent<MainMenuController>();
            menu.mainMenuPanel = new GameObject("Main");
        });
        EngineHost.AddScene("GameLevel", () =>
        {
            new GameObject("Inventory").AddComponent<InventoryManager>();
            new GameObject("Checkpoint").AddComponent<CheckpointManager>();
        });
        SceneManager.LoadScene("GameLevel");
        EngineHost.Frame();
        InventoryManager.Instance.AddItem(fat, 2);
        CheckpointManager.Instance.RespawnPlayer();
        EngineHost.Frame();
        Assert.Equal(2, InventoryManager.Instance.GetItemCount(fat));

        SceneManager.LoadScene("MainMenu");
        Object.FindAnyObjectByType<MainMenuController>().PlayGame();
        EngineHost.Run(0.1f);
        Assert.Equal(0, InventoryManager.Instance.GetItemCount(fat));
    }
}
