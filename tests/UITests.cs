/*
 * Checks pausing in GameLevel: Escape stops time and input, opens a settings submenu and returns
 * from it, resumes, and gives way to an open inventory. It also checks a PauseMenu built by hand
 * in the main menu and the click sound on level buttons. Each test loads its scene itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Pause with UIManager (and PauseMenu where a scene holds it), and the level's click sounds.</summary>
public class UITests
{
    [Fact]
    public void EscapePausesStacksASubmenuAndResumes()
    {
        Play.Scene("GameLevel");
        Play.Do("press escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Play.Named("PauseMain_Panel"));
        float x = Play.Player.transform.position.x;
        Play.Do("hold d 1");
        // With the time scale at 0, holding the key must not move the player.
        Assert.Equal(x, Play.Player.transform.position.x);

        Play.Do("click PauseSettingsButton");
        // The settings submenu hides the main pause panel, and Back shows it again.
        Assert.True(Play.Named("PauseSettings_Panel") != null && Play.Named("PauseMain_Panel") == null);
        Play.Do("click PauseBackButton");
        Assert.NotNull(Play.Named("PauseMain_Panel"));
        Play.Do("press escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Play.Named("PausePanel"));

        Play.Do("click PauseButton", "click ExitToMenuButton");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Leaving through the pause menu puts the time scale back to 1, so the menu scene does not
        // start frozen.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EscapeWithTheInventoryOpenOnlyClosesIt()
    {
        Play.Scene("GameLevel");
        // The 0.3 s wait lets the inventory open; Escape then only closes it, and a second press
        // also leaves time running.
        Play.Do("press tab", "wait 0.3", "press escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(InventoryController.IsAnyInventoryOpen);
        Play.Do("press escape");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseMenuPausesWhereASceneHoldsIt()
    {
        Play.Scene("GameLevel");
        // Leaves the level for the menu, where the test adds a PauseMenu with a bare panel of its
        // own.
        Play.Do("press escape", "click ExitToMenuButton");
        PauseMenu pause = new GameObject("PauseMenu").AddComponent<PauseMenu>();
        pause.pauseMenuPanel = new GameObject("PausePanel");
        // The 0.1 s wait lets the new component start before Escape turns it on here and off
        // below.
        Play.Do("wait 0.1", "press escape");
        Assert.True(pause.IsPaused && Time.timeScale == 0f && pause.pauseMenuPanel.activeSelf);
        Play.Do("press escape");
        Assert.True(!pause.IsPaused && Time.timeScale == 1f && !pause.pauseMenuPanel.activeSelf);
    }

    [Fact]
    public void LevelButtonsClickExceptTheMarkedOnes()
    {
        Play.Scene("GameLevel");
        Play.Do("click BagButton");
        Assert.Equal(1, Play.Playing(SoundID.UI_ButtonClick));
        // Opens crafting directly, so the only click after the bag's is the one on the close
        // button.
        CraftingManager.Instance.OpenCraftingMenu();
        Play.Do("wait 1.5", "click CloseCraftingButton");
        Assert.Equal(1, Play.Playing(SoundID.UI_ButtonClick));
    }
}
