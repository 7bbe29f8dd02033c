/*
 * Drives the game for tests through Program and EngineHost. Scene resets checkpoint data and loads
 * a scene, Do runs typed commands such as press, hold, wait, click and slider, and the other
 * members find objects or read game state. Tests call Scene before anything else, then read
 * results as soon as Do returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the start's scenes through its build list and plays them with its typed commands.</summary>
static class Play
{
    public static void Scene(string name)
    {
        Program.Register();
        // Cleared before the load so that a checkpoint reached in an earlier test cannot carry
        // into the new scene.
        CheckpointManager.ResetCheckpointData();
        SceneManager.LoadScene(name);
        // A short wait lets the new scene's objects start before the test reads them.
        Do("wait 0.02");
    }

    public static void Do(params string[] commands)
    {
        // Each command must report success, with the command text as the failure message; a
        // failing command stops the rest of the list.
        foreach (string command in commands) Assert.True(Program.Execute(command), command);
    }

    public static GameObject Named(string name) => Program.Named(name);
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();
    public static PlayerMovement Player => Find<PlayerMovement>();
    public static PlayerSurvival Survival => Find<PlayerSurvival>();
    public static PocketLightSystem Pockets => Find<PocketLightSystem>();
    public static string Thought => Named("ThoughtBubble") != null ? Find<PlayerThoughts>().textComponent.text : null;
    public static int Count(ItemData item) => InventoryManager.Instance.GetItemCount(item);
    public static int Playing(SoundID id) => EngineHost.PlayingClips().Count(c => c == id.ToString());

    /// <summary>Sets the player down at x on the floor, as if they had walked there.</summary>
    public static void Teleport(float x, float y = 0.8f)
    {
        Player.transform.position = new Vector3(x, y);
        // Running for 0.1 s lets the player settle after being placed directly.
        EngineHost.Run(0.1f);
    }

    /// <summary>Console lines the game writes while the action runs.</summary>
    public static string Log(Action action)
    {
        // The old writer is put back in finally, so an action that throws still leaves console
        // output going where it was before.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>
    /// Reads a non-public instance field by reflection; a misspelt name gives a null FieldInfo, and
    /// the call then throws a NullReferenceException.
    /// </summary>
    public static T Private<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
