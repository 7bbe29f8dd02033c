/*
 * Builds the main menu scene in code. The canvas's click listener plays the button-click clip. The
 * Menu object carries both menu controllers, the link opener and the audio settings. The main,
 * credits and settings panels hold buttons and sliders wired to those components.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The MainMenu scene, built in code as the scene file would hold it.</summary>
public static class MainMenuScene
{
    public static void Create()
    {
        GameObject canvas = Build.Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        // The listener gets its own AudioSource on the canvas and the button-click clip.
        LocalMenuUIListener clicks = canvas.AddComponent<LocalMenuUIListener>();
        clicks.localAudioSource = canvas.AddComponent<AudioSource>();
        clicks.clickSoundClip = Assets.Clips[SoundID.UI_ButtonClick];

        GameObject menuObject = new GameObject("Menu");
        MainMenuController menu = menuObject.AddComponent<MainMenuController>();
        MainMenu simpleMenu = menuObject.AddComponent<MainMenu>();
        LinkOpener link = menuObject.AddComponent<LinkOpener>();
        AudioSettingsController audioSettings = menuObject.AddComponent<AudioSettingsController>();
        // Both controllers load GameLevel, the second scene in the build list.
        menu.gameplaySceneName = simpleMenu.gameplaySceneName = "GameLevel";

        // The main panel has two start buttons and two exit buttons. Within each pair, one button
        // goes to MainMenuController and the other to MainMenu.
        menu.mainMenuPanel = Build.Ui("MainMenuPanel", canvas.transform);
        Transform main = menu.mainMenuPanel.transform;
        Build.Text("Title", main, "Трюм");
        Build.Button("PlayButton", main, menu.PlayGame);
        Build.Button("NewGameButton", main, simpleMenu.StartGame);
        Build.Button("CreditsButton", main, menu.OpenCredits);
        Build.Button("SettingsButton", main, menu.OpenSettings);
        Build.Button("QuitButton", main, menu.QuitGame);
        Build.Button("ExitButton", main, simpleMenu.ExitGame);

        menu.creditsPanel = Build.Ui("CreditsPanel", canvas.transform);
        Transform credits = menu.creditsPanel.transform;
        Build.Text("CreditsText", credits, "Создатели игры");
        Build.Button("LinkButton", credits, () => link.OpenURL("https://example.com/credits"));
        Build.Button("CreditsBackButton", credits, menu.BackToMainMenu);

        menu.settingsPanel = Build.Ui("SettingsPanel", canvas.transform);
        Transform settings = menu.settingsPanel.transform;
        // A local helper that puts a slider under the settings panel and sends its value changes
        // to the given setter.
        Slider Volume(string name, UnityEngine.Events.UnityAction<float> setter)
        {
            Slider slider = Build.Ui(name, settings).AddComponent<Slider>();
            slider.onValueChanged.AddListener(setter);
            return slider;
        }
        // The mixer and the three sliders go into AudioSettingsController's private fields through
        // reflection.
        Build.Set(audioSettings, "mainMixer", Assets.Mixer);
        Build.Set(audioSettings, "masterSlider", Volume("MasterSlider", audioSettings.SetMasterVolume));
        Build.Set(audioSettings, "soundsSlider", Volume("SoundsSlider", audioSettings.SetSoundsVolume));
        Build.Set(audioSettings, "ambientSlider", Volume("AmbientSlider", audioSettings.SetAmbientVolume));
        Build.Button("SettingsBackButton", settings, menu.BackToMainMenu);
    }
}
