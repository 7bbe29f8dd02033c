/*
 * Helpers that the scene builders call to create objects and components in code. Thing makes world
 * objects with a layer and a local position, and Ui makes objects with a RectTransform. Each other
 * helper adds one component on top of one of those and returns it, so the caller can wire its
 * fields. Set reaches fields through reflection, private ones included.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Helpers that make the objects a scene holds, as the editor would.</summary>
public static class Build
{
    /// <summary>Sets a field as the inspector does, private [SerializeField] ones too.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// SetParent with worldPositionStays false keeps the given values local, so with a null parent
    /// the local position is the world position. The layer name must be one that Unity knows, such
    /// as a built-in layer or one Program declares.
    /// </summary>
    public static GameObject Thing(string name, float x, float y, Transform parent = null, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// The trigger flag decides whether the box blocks other colliders or only reports overlaps.
    /// </summary>
    public static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A solid block of hold geometry on the Ground layer.</summary>
    public static GameObject Block(string name, float x, float y, float width, float height)
    {
        // Blocks go on the Ground layer, which is the layer that PlayerMovement's and RatAI's
        // masks are given in the scene builder.
        GameObject go = Thing(name, x, y, null, "Ground");
        Box(go, width, height);
        return go;
    }

    /// <summary>
    /// Passing active false creates a panel that starts hidden, as the pause settings panel does.
    /// </summary>
    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    public static Image Image(string name, Transform parent, Sprite sprite = null)
    {
        Image image = Ui(name, parent).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// The button gets an Image as its graphic. A listener is added only when one is supplied, so a
    /// bag-style button stays without a handler.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        Button button = Ui(name, parent).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A canvas in the world, for prompts and buttons that hang over objects.</summary>
    public static GameObject WorldCanvas(string name, Transform parent, bool active = true)
    {
        // The world canvas sits 1.5 units above its parent's origin.
        GameObject canvas = Ui(name, parent, active);
        canvas.AddComponent<Canvas>();
        canvas.transform.localPosition = new Vector3(0f, 1.5f);
        return canvas;
    }
}
