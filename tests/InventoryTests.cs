/*
 * Covers picking items up from the ground, their toast notifications, the inventory panel with its
 * fade, slot drag and drop, and the home chest, each from a freshly loaded GameLevel. Tests move
 * the player with timed walks, open panels with tab or buttons, and drag between slots named Slot
 * and ChestSlot or onto the world. Results are read from InventoryManager's slots and chestSlots,
 * Play.Count, the ItemObjects left lying and the panels' CanvasGroup alpha.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Ground items and toasts, the inventory panel, drag and drop, the home chest.</summary>
public class InventoryTests
{
    public InventoryTests() => Play.Scene("GameLevel");

    static NotificationItem[] Toasts => Play.Named("Notifications").GetComponentsInChildren<NotificationItem>();
    /// <summary>
    /// Yields the count text only while its component is enabled and an empty string otherwise, so
    /// a hidden count and a blank one compare alike; the is var pattern only names the component.
    /// </summary>
    static string SlotCount(string slot) => Play.Named(slot + "_Count").GetComponent<TMP_Text>() is var t && t.enabled ? t.text : "";
    static float InventoryAlpha => Play.Named("Inventory").GetComponent<CanvasGroup>().alpha;

    [Fact]
    public void WalkingOverItemsTakesThemOnOneToastPerItem()
    {
        Play.Do("hold d 1.5");
        Assert.Equal(3, Play.Count(Assets.Fat));
        Assert.Null(Play.Named("Fat"));
        NotificationItem toast = Toasts.Single(t => t.itemSprite == Assets.Fat.icon);
        // The three Fat are reported by one toast reading +3, not three toasts.
        Assert.Equal("+3", toast.amountText.text);
        Assert.Equal(Assets.Fat.icon, toast.iconImage.sprite);
        Play.Do("wait 3");
        Assert.Empty(Toasts);
    }

    [Fact]
    public void FullBackpackTakesWhatFitsAndLeavesTheRestLying()
    {
        Assets.Fat.maxStackSize = 1;
        // With Fat stacking to one and the backpack filled with Food, only one Fat fits and the
        // rest stays lying; freeing ten Food lets the lying Fat be taken within 0.1 seconds.
        for (int i = 0; i < 5; i++) InventoryManager.Instance.AddItem(Assets.Food, 10);
        Play.Do("hold d 1.2");
        Assert.Equal(1, Play.Count(Assets.Fat));
        Assert.Equal(1, Play.Named("Fat").GetComponent<ItemObject>().amount);

        InventoryManager.Instance.RemoveItem(Assets.Food, 10);
        Play.Do("wait 0.1");
        Assert.Equal(2, Play.Count(Assets.Fat));
        Assert.Null(Play.Named("Fat"));
    }

    [Fact]
    public void DroppedItemWaitsThreeSecondsBeforeItCanBeTakenAgain()
    {
        Play.Do("hold d 1.2", "press tab", "drag Slot0 world", "wait 1");
        Assert.Equal(0, Play.Count(Assets.Fat));
        Play.Teleport(Object.FindObjectsByType<ItemObject>(FindObjectsInactive.Exclude).Single(i => i.name == "GroundItem").transform.position.x);
        // Timeline from the drop: 1 second of waiting plus 1.3 more is 2.3 seconds, still too
        // soon; after another second, 3.3 in all, the Fat is taken back.
        Play.Do("wait 1.3");
        Assert.Equal(0, Play.Count(Assets.Fat));
        Play.Do("wait 1");
        Assert.Equal(3, Play.Count(Assets.Fat));
    }

    [Fact]
    public void PanelTogglesWithAFadeShowsSlotsAndDescriptions()
    {
        Play.Do("hold d 3.6", "press e", "press tab");
        Assert.InRange(InventoryAlpha, 0.01f, 0.99f);
        Play.Do("wait 0.3");
        Assert.Equal(1f, InventoryAlpha);
        Assert.Equal(Assets.Fat.icon, Play.Named("Slot0_Icon").GetComponent<UnityEngine.UI.Image>().sprite);
        // Slot0 shows the count 3, while a single FatCandle in Slot2 shows no count.
        Assert.Equal("3", SlotCount("Slot0"));
        Assert.Equal(Assets.FatCandle.icon, Play.Named("Slot2_Icon").GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Equal("", SlotCount("Slot2"));

        Play.Do("click Slot0");
        TMP_Text description = Play.Named("DescriptionText").GetComponent<TMP_Text>();
        Assert.Equal(Assets.Fat.description, description.text);
        Play.Do("wait 5");
        Assert.Equal("", description.text);

        Play.Do("press escape", "wait 0.3");
        Assert.Equal(0f, InventoryAlpha);
        Assert.Null(Play.Named("PausePanel"));
        Play.Do("click BagButton", "wait 0.3");
        Assert.Equal(1f, InventoryAlpha);
    }

    [Fact]
    public void DragSwapsMergesAcrossChestAndDropsToTheGround()
    {
        Play.Do("hold d 6.7", "press tab");
        // Worked sequence: the three Fat move whole into the empty ChestSlot2; ChestSlot0's stack
        // ends in Slot1 with 3; then Slot1 and ChestSlot1 hold different items, so they swap and
        // Slot1 gets the chest's Bandage.
        Play.Do("drag Slot0 ChestSlot2");
        Assert.Equal(3, InventoryManager.Instance.chestSlots[2].amount);
        Assert.Null(InventoryManager.Instance.slots[0].item);
        Play.Do("drag ChestSlot0 Slot1");
        Assert.Equal(3, InventoryManager.Instance.slots[1].amount);
        Assert.Null(InventoryManager.Instance.chestSlots[0].item);
        Play.Do("drag Slot1 ChestSlot1");
        Assert.Equal(Assets.Bandage, InventoryManager.Instance.slots[1].item);
        Assert.Equal(3, InventoryManager.Instance.chestSlots[1].amount);

        Play.Do("drag Slot1 world");
        Assert.Equal(0, Play.Count(Assets.Bandage));
        Assert.Contains(Object.FindObjectsByType<ItemObject>(FindObjectsInactive.Exclude), i => i.itemData == Assets.Bandage);
        // A chest slot dragged to the world drops nothing; ChestSlot2 keeps its 3.
        Play.Do("drag ChestSlot2 world");
        Assert.Equal(3, InventoryManager.Instance.chestSlots[2].amount);
    }

    [Fact]
    public void MergeStopsAtTheStackSizeAndAFullStackSwaps()
    {
        InventoryManager.Instance.AddItem(Assets.Food, 15);
        InventoryManager.Instance.chestSlots[1].item = Assets.Food;
        InventoryManager.Instance.chestSlots[1].amount = 3;
        Play.Do("hold d 6.7", "press tab", "drag ChestSlot1 Slot1");
        // Merging: adding 15 Food fills Slot0 with 10 and puts 5 in Slot1, and the 3 from
        // ChestSlot1 join them to make 8.
        Assert.Equal(new[] { 10, 8 }, InventoryManager.Instance.slots.Take(2).Select(s => s.amount));
        Assert.Equal(0, InventoryManager.Instance.chestSlots[1].amount);
        Play.Do("drag Slot1 Slot0");
        // Slot0 is a full stack of 10, so the 8 from Slot1 swap with it instead of merging, giving
        // 8 and 10.
        Assert.Equal(new[] { 8, 10 }, InventoryManager.Instance.slots.Take(2).Select(s => s.amount));
    }

    [Fact]
    public void DraggingAnEmptySlotDoesNothing()
    {
        Play.Do("hold d 1.2", "press tab", "wait 0.3");
        int lying = Object.FindObjectsByType<ItemObject>(FindObjectsInactive.Exclude).Length;
        // Slot3 holds nothing, so neither drag changes Slot0's 3 or the number of lying items.
        Play.Do("drag Slot3 world", "drag Slot3 Slot0");
        Assert.Equal(3, InventoryManager.Instance.slots[0].amount);
        Assert.Equal(lying, Object.FindObjectsByType<ItemObject>(FindObjectsInactive.Exclude).Length);
    }

    [Fact]
    public void HomeChestOpensBesideTheBackpackAndClosesOnLeaving()
    {
        Play.Do("hold d 6.7");
        TMP_Text prompt = Play.Named("ActionPrompt").GetComponent<TMP_Text>();
        Assert.Equal("Открыть сундук", prompt.text);
        Play.Do("click ActionButton", "wait 0.3");
        Assert.True(InventoryController.IsAnyInventoryOpen);
        // With the chest open the backpack sits at x -360 and the chest panel at 360, side by
        // side.
        Assert.Equal(-360f, ((RectTransform)Play.Named("BackpackPanel").transform).anchoredPosition.x);
        Assert.Equal(360f, ((RectTransform)Play.Named("ChestPanel").transform).anchoredPosition.x);
        Assert.Equal("Закрыть сундук", prompt.text);

        Play.Do("hold d 1");
        Assert.False(InventoryController.IsAnyInventoryOpen);
        Assert.Null(Play.Named("ActionButton"));
        Play.Do("wait 0.3", "press tab", "wait 0.3");
        Assert.Null(Play.Named("ChestPanel"));
    }

    [Fact]
    public void LeavingTheChestClosesAnInventoryOpenedWithTab()
    {
        Play.Do("hold d 6.7", "press tab", "wait 0.3");
        Assert.NotNull(Play.Named("ChestPanel"));
        Play.Do("hold d 1", "wait 0.3");
        Assert.False(InventoryController.IsAnyInventoryOpen);
        Assert.Null(Play.Named("ChestPanel"));
    }

    [Fact]
    public void LeavingOneOfTwoOverlappingChestsKeepsTheOthersButtonAndPanel()
    {
        // A second WorldChest at x 22 overlaps the first, so stepping out of one still leaves the
        // player inside the other.
        Build.Box(Build.Thing("SecondChest", 22f, 0.5f), 3f, 2f, true).gameObject.AddComponent<WorldChest>();
        Play.Do("hold d 6.9", "press tab", "hold d 0.4", "wait 0.3");
        Assert.True(InventoryController.IsAnyInventoryOpen);
        Assert.NotNull(Play.Named("ChestPanel"));
        Assert.NotNull(Play.Named("ActionButton"));
    }
}
