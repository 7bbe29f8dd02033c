/*
 * Plays the GameLevel scene to check the pocket light: a match lit from stock, its burn-down and
 * HUD, switching to a wax candle, the thoughts shown with no stock, the burn timer pausing while
 * the inventory is open, and the hanging lamp's flicker. Each test starts from a fresh load in the
 * constructor, reads PocketLightSystem fields and objects found by name, and moves time only
 * through Play.Do commands.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

/// <summary>PocketLightSystem with its HUD in UIManager, and the flickering lamp.</summary>
public class LightTests
{
    public LightTests() => Play.Scene("GameLevel");

    [Fact]
    public void MatchLightsFromStockBurnsDownAndGoesOut()
    {
        Play.Do("press 1");
        PocketLightSystem pockets = Play.Pockets;
        Assert.Equal(PocketLightSystem.LightType.Match, pockets.currentLight);
        Assert.Equal("2", Play.Named("MatchesText").GetComponent<TMPro.TMP_Text>().text);
        Assert.True(pockets.playerLight.enabled);
        Assert.Equal(2.2f, pockets.playerLight.pointLightOuterRadius);
        Assert.NotNull(Play.Named("Match"));
        Assert.Equal(1, Play.Playing(SoundID.Light_MatchBurn));

        // The icon is at half after 7.5 s, so the match lasts about 15 s, and the further 8 s
        // (15.5 s in all) is enough for it to go out.
        Play.Do("wait 7.5");
        Assert.Equal(0.5f, Play.Named("BurningIcon").GetComponent<Image>().fillAmount, 1);
        Play.Do("wait 8");
        Assert.Equal(PocketLightSystem.LightType.None, pockets.currentLight);
        Assert.False(pockets.playerLight.enabled);
        Assert.Null(Play.Named("LightUI"));
        Assert.Null(Play.Named("Match"));
        Assert.Equal(1, Play.Playing(SoundID.Light_Extinguish));
    }

    [Fact]
    public void SwitchingDiscardsTheOldLightAndRelightingTheSameIsIgnored()
    {
        // Walking 3.6 s right and pressing e picks up stock; the second press 1 must not light
        // another match, so only one match is used and 4 remain.
        Play.Do("hold d 3.6", "press e", "press 1", "press 1");
        Assert.Equal(4, Play.Pockets.matchCount);
        // After the 0.6 s wait the match is dropped without being returned (still 4), one wax
        // candle leaves the inventory, and only the candle's burn sound and its 5-unit radius
        // remain.
        Play.Do("press 3", "wait 0.6");
        Assert.Equal(PocketLightSystem.LightType.WaxCandle, Play.Pockets.currentLight);
        Assert.Equal(0, Play.Count(Assets.WaxCandle));
        Assert.Equal(4, Play.Pockets.matchCount);
        Assert.Equal(0, Play.Playing(SoundID.Light_MatchBurn));
        Assert.Equal(1, Play.Playing(SoundID.Light_WaxCandleBurn));
        Assert.Equal(5f, Play.Pockets.playerLight.pointLightOuterRadius);
    }

    [Fact]
    public void NoStockGivesAThought()
    {
        Play.Do("press 2");
        Assert.Equal("У меня нет жировых свечей", Play.Thought);
        // Setting the field directly empties the match stock for the second case.
        Play.Pockets.matchCount = 0;
        Play.Do("press 1");
        Assert.Equal("У меня закончились спички!", Play.Thought);
        Assert.Equal(PocketLightSystem.LightType.None, Play.Pockets.currentLight);
    }

    [Fact]
    public void BurnTimeStandsWhileTheInventoryIsOpen()
    {
        Play.Do("press 1", "press tab", "wait 2");
        // A fresh match starts at 15 s, and the two seconds waited with the inventory open must
        // not count, so it still reads 15 to one decimal.
        Assert.Equal(15f, Play.Pockets.currentItemLifetime, 1);
    }

    [Fact]
    public void LampFlickersWithinItsRange()
    {
        Light2D lamp = Play.Named("HangingLamp").GetComponent<Light2D>();
        Play.Do("wait 0.1");
        float first = lamp.intensity;
        // Two readings taken 0.3 s apart must differ, and the later one must lie between 1 and
        // 1.4.
        Play.Do("wait 0.3");
        Assert.NotEqual(first, lamp.intensity);
        Assert.InRange(lamp.intensity, 1f, 1.4f);
    }
}
