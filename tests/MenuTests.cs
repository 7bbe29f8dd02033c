/*
 * Drives the MainMenu scene by clicking buttons by name and checks which panels show, starting a
 * new game, quitting, the click sound, the mixer values the volume sliders set, and the credits
 * link. A panel counts as shown when Play.Named finds it, and console output is captured through
 * Play.Log. Each test starts from a freshly loaded menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The MainMenu scene: panels, new game, quit, click sound, volume sliders, the credits link.</summary>
public class MenuTests
{
    public MenuTests() => Play.Scene("MainMenu");

    /// <summary>
    /// Used by every panel check: a panel counts as shown only when Play.Named returns an object
    /// for it.
    /// </summary>
    static bool Active(string name) => Play.Named(name) != null;

    [Fact]
    public void StartsOnTheMainPanelAndSwapsPanels()
    {
        Assert.True(Active("MainMenuPanel") && !Active("CreditsPanel") && !Active("SettingsPanel"));
        Play.Do("click CreditsButton");
        Assert.True(Active("CreditsPanel") && !Active("MainMenuPanel"));
        Play.Do("click CreditsBackButton", "click SettingsButton");
        Assert.True(Active("SettingsPanel") && !Active("MainMenuPanel") && !Active("CreditsPanel"));
        Play.Do("click SettingsBackButton");
        Assert.True(Active("MainMenuPanel") && !Active("SettingsPanel"));
    }

    [Fact]
    public void NewGameLoadsTheLevelWithoutTheLastRunsInventory()
    {
        Play.Do("click PlayButton");
        // Runs twice, each time leaving the level through the pause menu and starting again, first
        // with NewGameButton and then with PlayButton, so that both ways in are checked for
        // clearing the inventory.
        foreach (string newGame in new[] { "NewGameButton", "PlayButton" })
        {
            Assert.Equal("GameLevel", SceneManager.GetActiveScene().name);
            // Walking and then respawning at the checkpoint leaves 2 fat in the inventory, which
            // gives the next new game something to clear.
            Play.Do("hold d 1");
            CheckpointManager.Instance.RespawnPlayer();
            Play.Do("wait 0.02");
            Assert.Equal(2, Play.Count(Assets.Fat));

            Play.Do("press escape", "click ExitToMenuButton", "click " + newGame);
            Assert.Equal("GameLevel", SceneManager.GetActiveScene().name);
            Assert.Equal(0, Play.Count(Assets.Fat));
        }
    }

    [Fact]
    public void QuitButtonsLogAndQuit()
    {
        Assert.Contains("Игра закрывается...", Play.Log(() => Play.Do("click QuitButton")));
        Assert.True(EngineHost.QuitRequested);
        // Reloads the menu so that the second quit button is clicked on a fresh scene.
        Play.Scene("MainMenu");
        Assert.Contains("Выход", Play.Log(() => Play.Do("click ExitButton")));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ButtonsHiddenAtStartStillClickOnTheMenuSource()
    {
        // The two clicks are 1.5 s apart; afterwards exactly one click clip is expected to be
        // playing, and the menu listener's own AudioSource must be busy.
        Play.Do("click SettingsButton", "wait 1.5", "click SettingsBackButton");
        Assert.Equal(1, Play.Playing(SoundID.UI_ButtonClick));
        Assert.True(Play.Find<LocalMenuUIListener>().GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void SlidersSetTheMixerInDecibels()
    {
        Assert.True(Assets.Mixer.GetFloat("MasterVol", out float start) && start == 0f);
        Play.Do("click SettingsButton", "slider MasterSlider 0.5", "slider AmbientSlider 0.1");
        Assets.Mixer.GetFloat("MasterVol", out float master);
        Assets.Mixer.GetFloat("AmbientVol", out float ambient);
        // The sliders map to decibels as 20·log10(value): 0.5 gives about -6.02 dB and 0.1 gives
        // -20 dB, measured against a mixer that starts at 0 dB.
        Assert.Equal(-6.02f, master, 2);
        Assert.Equal(-20f, ambient, 2);
    }

    [Fact]
    public void SliderAtZeroIsSilenceNotMinusInfinity()
    {
        Play.Do("click SettingsButton", "slider SoundsSlider 0");
        Assets.Mixer.GetFloat("SoundsVol", out float sounds);
        // A slider at zero would give log10(0), which is negative infinity, so the mixer is
        // expected to sit at -80 dB instead.
        Assert.Equal(-80f, sounds);
    }

    [Fact]
    public void CreditsLinkOpensTheAddress()
    {
        Play.Do("click CreditsButton");
        Assert.Contains("OpenURL: https://example.com/credits", Play.Log(() => Play.Do("click LinkButton")));
    }

    [Fact]
    public void EmptyLinkOnlyWarns()
    {
        // Calls the opener directly with an empty link; it must log the warning and never reach
        // the OpenURL call.
        string log = Play.Log(() => Play.Find<LinkOpener>().OpenURL(""));
        Assert.Contains("Ссылка не указана!", log);
        Assert.DoesNotContain("OpenURL", log);
    }
}
