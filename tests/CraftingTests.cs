/*
 * Tests crafting in a freshly loaded GameLevel where the constructor repairs the save point and
 * opens its crafting panel, checking recipe costs, the backpack-before-chest order of taking
 * materials and refusal when materials run short.
 */
using Xunit;

/// <summary>CraftingManager at the repaired save point.</summary>
public class CraftingTests
{
    public CraftingTests()
    {
        Play.Scene("GameLevel");
        // Five seconds of walking right reach the save point, E repairs it and Z opens the
        // crafting panel.
        Play.Do("hold d 5", "press e", "press z");
    }

    [Fact]
    public void RecipeButtonCraftsFromTheBackpack()
    {
        Play.Do("click CraftFatCandleButton");
        // One candle costs one Fat and one Rope: the repair leaves 2 Fat and 1 Rope, so this gives
        // 1, 1, 0.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { Play.Count(Assets.FatCandle), Play.Count(Assets.Fat), Play.Count(Assets.Rope) });
        Assert.Equal("Получилось!", Play.Thought);
        Play.Do("press escape");
        Assert.Null(Play.Named("CraftingPanel"));
    }

    [Fact]
    public void BackpackGoesFirstThenTheChest()
    {
        Play.Do("click CraftBandageButton");
        Assert.Equal(0, Play.Count(Assets.Rope));
        Assert.Equal(1, InventoryManager.Instance.chestSlots[0].amount);
        Play.Do("click CraftBandageButton");
        Assert.Null(InventoryManager.Instance.chestSlots[0].item);
        Assert.Equal(2, Play.Count(Assets.Bandage));
    }

    [Fact]
    public void MissingMaterialsTakeNothing()
    {
        Play.Do("click CraftBandageButton", "click CraftBandageButton", "click CraftFatCandleButton");
        Assert.Equal("Не хватает материалов!", Play.Thought);
        Assert.Equal(2, Play.Count(Assets.Fat));
        Assert.Equal(0, Play.Count(Assets.FatCandle));
    }
}
