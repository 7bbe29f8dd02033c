// Stand-in for UnityEngine.Transform and RectTransform: a plain hierarchy where the parent's translation,
// scale and Z rotation carry over to the children. Not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a parent-child tree in which world position is the parent's position plus the local
    /// position scaled by the parent's accumulated scale, and world rotation adds up only Z angles;
    /// a parent's rotation never turns a child's position, unlike Unity's Transform.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Unscale(value - parentTransform.position, parentTransform.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : Quaternion.Euler(0f, 0f, parentTransform.rotation.eulerAngles.z + localRotation.eulerAngles.z);
            set => localRotation = parentTransform == null ? value : Quaternion.Euler(0f, 0f, value.eulerAngles.z - parentTransform.rotation.eulerAngles.z);
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            if (wasActive != gameObject.activeInHierarchy) EngineHost.ActivationChanged(gameObject, wasActive);
        }

        /// <summary>
        /// Only direct children are searched, by exact name; Unity's Transform.Find also follows a
        /// slash-separated path down the hierarchy.
        /// </summary>
        public Transform Find(string name) => children.Find(c => c.name == name);

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
                if (t == other) return true;
            return false;
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        static Vector3 Unscale(Vector3 v, Vector3 scale) => new Vector3(v.x / scale.x, v.y / scale.y, v.z / scale.z);

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>This transform and all below it, depth first.</summary>
        internal IEnumerable<Transform> Hierarchy()
        {
            yield return this;
            foreach (Transform child in children.ToArray())
                foreach (Transform t in child.Hierarchy()) yield return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal void CopyLayoutTo(RectTransform other)
        {
            other.anchoredPosition = anchoredPosition;
            other.anchorMin = anchorMin;
            other.anchorMax = anchorMax;
            other.offsetMin = offsetMin;
            other.offsetMax = offsetMax;
            other.pivot = pivot;
            other.sizeDelta = sizeDelta;
        }
    }
}
