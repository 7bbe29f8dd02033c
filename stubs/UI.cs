// Stand-in for the engine's UI parts: Canvas, CanvasGroup, UnityEngine.UI (Image, Button, Slider),
// UnityEngine.Events, UnityEngine.EventSystems and TextMeshPro's text, with the host playing the EventSystem for
// clicks and drags. Nothing is drawn. Not the engine or its packages.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Empty here; Unity's Canvas carries render mode, sorting order and scale factor settings.
    /// </summary>
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public static partial class EngineHost
    {
        /// <summary>Active, and under no CanvasGroup that blocks raycasts off.</summary>
        static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            for (Transform t = target.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<CanvasGroup>().Any(g => !g.blocksRaycasts)) return false;
            return true;
        }

        static T Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponents<Behaviour>().Where(b => b.isActiveAndEnabled).OfType<T>().FirstOrDefault();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A pointer click on an active object, as the EventSystem sends it; false when nothing takes it.</summary>
        public static bool Click(GameObject target)
        {
            if (!Reachable(target)) return false;
            IPointerClickHandler handler = Handler<IPointerClickHandler>(target);
            handler?.OnPointerClick(new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = target } });
            return handler != null;
        }

        /// <summary>A drag from one object to another (null: over the world, no UI hit): begin drag, drag, drop, end drag.</summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            if (!Reachable(from)) return false;
            if (!Reachable(to)) to = null;
            var data = new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = to } };
            IBeginDragHandler begin = Handler<IBeginDragHandler>(from);
            if (begin == null) return false;
            begin.OnBeginDrag(data);
            Handler<IDragHandler>(from)?.OnDrag(data);
            if (to != null) Handler<IDropHandler>(to)?.OnDrop(data);
            Handler<IEndDragHandler>(from)?.OnEndDrag(data);
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool preserveAspect;
        public bool raycastTarget = true;
        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        /// <summary>
        /// Fires onClick on every call; Unity's Button fires only for a left-button click while it
        /// is active and interactable, so a CanvasGroup with interactable off would stop it there
        /// but not here.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class Slider : Behaviour
    {
        [SerializeField] private float m_Value;
        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set
            {
                // Clamps to a fixed 0 to 1; Unity's Slider clamps to its minValue and maxValue,
                // which only default to 0 and 1, and can round to whole numbers.
                value = Mathf.Clamp01(value);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public Vector2 position;
        public RaycastResult pointerCurrentRaycast;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
