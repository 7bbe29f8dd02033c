// Stand-in for the rest of the engine the scripts touch: Animator, SpriteRenderer, Sprite, Camera, URP's Light2D,
// PlayerPrefs (kept in memory), Debug (prints to the console), Application, Gizmos (editor drawing: empty) and the
// inspector attributes. Not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string state;
        /// <summary>
        /// Only an exact match with the stored state name counts here, unlike Unity, where IsName
        /// also accepts the layer-qualified path such as "Base Layer.Idle".
        /// </summary>
        public bool IsName(string name) => state == name;
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>The controller's layer names, in order; the host sets them.</summary>
        public string[] layerNames = { "Base Layer" };
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// The state is recorded at once, so GetCurrentAnimatorStateInfo reports it in the same
        /// frame, unlike Unity, where Play takes effect on the next animator update; a negative
        /// layer is stored as layer 0.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => states[Math.Max(layer, 0)] = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = states.GetValueOrDefault(layerIndex) };
        public void SetBool(string name, bool value) => bools[name] = value;
        public int GetLayerIndex(string layerName) => Array.IndexOf(layerNames, layerName);
    }

    public sealed class Sprite : Object { }

    public sealed class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// A fixed ratio, unlike Unity, where the camera computes its aspect from its viewport
        /// size.
        /// </summary>
        public float aspect = 16f / 9f;
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        internal static bool quitRequested;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => quitRequested = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static partial class EngineHost
    {
        /// <summary>True once the game has asked to quit.</summary>
        public static bool QuitRequested => Application.quitRequested;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : Behaviour
    {
        public float intensity = 1f;
        public float pointLightOuterRadius = 1f;
        public Color color = Color.white;
    }
}
