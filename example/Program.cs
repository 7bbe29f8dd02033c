/*
 * Runs the game as a text loop. Register sets up the host, layers, the physics query setting, the
 * assets and the two scenes. Main loads MainMenu, runs 0.02 s so the first frames happen, then
 * reads commands until "quit", end of input or a quit request. Execute turns each command into key
 * presses, waits, clicks, drags or slider changes on EngineHost. Screen then summarises the
 * player, visible texts, panels, filled slots, rats and playing clips. The static sceneLoaded flag
 * links the two: SceneManager's event sets it, and Execute reads and clears it.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's host part. Registers the build list and the project's settings, starts in
/// MainMenu, reads one command a line from standard input and prints what the screen would show.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set by the sceneLoaded handler and cleared after each command, so it records whether that
    /// command caused a load.
    /// </summary>
    static bool sceneLoaded;

    /// <summary>The project's settings and build list: 0 MainMenu, 1 GameLevel.</summary>
    public static void Register()
    {
        EngineHost.Reset();
        EngineHost.DeclareLayers("Player", "Rats", "Destructible", "Ground");
        // With trigger hits off, raycasts and overlap queries ignore the many trigger boxes the
        // scenes add.
        Physics2D.queriesHitTriggers = false;
        // Assets must exist before the scenes are added, because both Create methods read them.
        Assets.Make();
        EngineHost.AddScene("MainMenu", MainMenuScene.Create);
        EngineHost.AddScene("GameLevel", GameLevelScene.Create);
        SceneManager.sceneLoaded += (scene, mode) => sceneLoaded = true;
    }

    public static void Main()
    {
        Register();
        SceneManager.LoadScene("MainMenu");
        Execute("wait 0.02");
        Console.WriteLine(Screen());
        string line;
        // The loop ends on a quit request from the game, on end of input, or on the line "quit".
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Blank lines are skipped without being echoed.
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            // An unreadable command prints the usage line instead of the screen.
            Console.WriteLine(Execute(line) ? Screen() : "? press KEY | hold KEY[+KEY] SECONDS | wait SECONDS | click NAME | drag NAME NAME|world | slider NAME VALUE | quit");
        }
    }

    /// <summary>Carries out one command as a player would; false when it can't be read.</summary>
    public static bool Execute(string line)
    {
        // Runs of spaces collapse, so "hold  D  1" still splits into three words.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        // "W+Space" yields two keys. A token starting with a digit gets "Digit" prefixed, so "1"
        // becomes Digit1. Key names are matched case-insensitively.
        Key[] Keys() => words[1].Split('+').Select(k => Enum.Parse<Key>(char.IsDigit(k[0]) ? "Digit" + k : k, true)).ToArray();
        try
        {
            switch (words[0])
            {
                case "press":
                    // Keys are down for exactly one frame, then released.
                    foreach (Key k in Keys()) EngineHost.Press(k);
                    EngineHost.Frame();
                    foreach (Key k in Keys()) EngineHost.Release(k);
                    break;
                case "hold":
                    foreach (Key k in Keys()) EngineHost.Press(k);
                    // For example, "hold D 1.5" keeps D down for 1.5 s of frames.
                    EngineHost.Run(Number(2));
                    foreach (Key k in Keys()) EngineHost.Release(k);
                    break;
                case "wait":
                    EngineHost.Run(Number(1));
                    break;
                case "click":
                    EngineHost.Click(Named(words[1]));
                    EngineHost.Frame();
                    break;
                case "drag":
                    // "world" as the target passes null, meaning a drop outside any named object.
                    EngineHost.Drag(Named(words[1]), words[2] == "world" ? null : Named(words[2]));
                    EngineHost.Frame();
                    break;
                case "slider":
                    // Setting the value directly raises the slider's onValueChanged, so the bound
                    // volume setter runs.
                    Named(words[1]).GetComponent<Slider>().value = Number(2);
                    EngineHost.Frame();
                    break;
                default:
                    return false;
            }
            // A scene loads at the end of a frame; the screen shows it after the next one, which runs its Starts.
            if (sceneLoaded) EngineHost.Frame();
            // Cleared whether or not it was set, so a load from an earlier command can't trigger
            // an extra frame later.
            sceneLoaded = false;
            return true;
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException) { }
        return false;
    }

    /// <summary>The active object of that name, as a player sees it.</summary>
    public static GameObject Named(string name) =>
        UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// Walks up from the component. Any ancestor with a CanvasGroup at alpha 0 or below hides it,
    /// and with no such group it counts as visible.
    /// </summary>
    static bool Visible(Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0f) return false;
        return true;
    }

    /// <summary>What the screen would show, in a few lines.</summary>
    public static string Screen()
    {
        // The header shows the scene name and the game time, for example "[MainMenu] t=0.0s".
        var lines = new System.Collections.Generic.List<string> { $"[{SceneManager.GetActiveScene().name}] t={Time.time:F1}s" };
        PlayerSurvival survival = UnityEngine.Object.FindAnyObjectByType<PlayerSurvival>();
        // The player line appears only while a PlayerSurvival exists, which means in GameLevel.
        if (survival != null)
        {
            PocketLightSystem pockets = survival.GetComponent<PocketLightSystem>();
            lines.Add($"player {survival.transform.position} health {survival.currentHealth:F0} hunger {survival.hunger:F0} thirst {survival.thirst:F0} " +
                      $"light {pockets.currentLight} {pockets.currentItemLifetime:F0}s{(survival.GetComponent<PlayerMovement>().IsDead ? " DEAD" : "")}");
        }
        // Only enabled, non-empty, visible texts are listed, with line breaks shown as " / ".
        var texts = UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsInactive.Exclude)
            .Where(t => t.enabled && t.text != "" && Visible(t)).Select(t => $"{t.name}: \"{t.text.Replace("\n", " / ")}\"");
        lines.Add("texts: " + string.Join("; ", texts));
        // Panels are matched by name, so any active, visible object whose name contains "Panel" or
        // "Popup" is listed.
        var panels = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude)
            .Where(t => (t.name.Contains("Panel") || t.name.Contains("Popup")) && Visible(t)).Select(t => t.name);
        lines.Add("panels: " + string.Join(", ", panels));
        // A slot is listed only while its icon is enabled, and its count is added only while the
        // count text is enabled.
        var slots = UnityEngine.Object.FindObjectsByType<InventorySlotUI>(FindObjectsInactive.Exclude)
            .Where(s => Visible(s) && s.itemIconImage.enabled)
            .Select(s => $"{s.name}={s.itemIconImage.sprite?.name}{(s.countText.enabled ? " x" + s.countText.text : "")}");
        lines.Add("slots: " + string.Join(", ", slots));
        var rats = UnityEngine.Object.FindObjectsByType<RatAI>(FindObjectsInactive.Exclude).Select(r => $"{r.name} {r.currentState} {r.transform.position}");
        lines.Add("rats: " + string.Join("; ", rats));
        lines.Add("playing: " + string.Join(", ", EngineHost.PlayingClips()));
        return string.Join(Environment.NewLine, lines);
    }
}
