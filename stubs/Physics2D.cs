// Stand-in for UnityEngine's 2D physics: Rigidbody2D, box colliders, FixedJoint2D, PlatformEffector2D,
// Physics2D queries on bounds and layer masks, trigger messages, and the layer table the host declares.
// Plain axis-aligned code: no rotation, friction, or contacts between two moving bodies. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public float gravityScale = 1f;
        public float linearDamping;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// Mass is ignored: both modes change velocity by the force as given, unlike Unity, which
        /// divides by the body's mass (1 by default, so results match only at that mass).
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            linearVelocity += force * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

        internal bool FrozenInPlace => (constraints & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Vector2 HalfSize(Vector3 scale);

        public Bounds bounds
        {
            get
            {
                var (min, max) = Box();
                return new Bounds { center = (min + max) / 2f, size = max - min };
            }
        }

        internal (Vector2 min, Vector2 max) Box()
        {
            Vector3 s = transform.lossyScale;
            Vector2 center = transform.position;
            Vector2 half = HalfSize(new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1f));
            return (center - half, center + half);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The box is centred on the transform, unlike Unity's BoxCollider2D, which also has an
        /// offset.
        /// </summary>
        internal override Vector2 HalfSize(Vector3 s) => new Vector2(size.x * s.x, size.y * s.y) / 2f;
    }

    public sealed class FixedJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        internal Vector2? heldOffset;
    }

    public sealed class PlatformEffector2D : Behaviour { }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Only the collider is filled in, unlike Unity, whose hit also gives point, normal,
        /// distance and fraction and converts to bool.
        /// </summary>
        public Collider2D collider;
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.Concat(new string[26]).ToArray();
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        /// <summary>A project setting: whether queries (overlaps, raycasts) see trigger colliders.</summary>
        public static bool queriesHitTriggers = true;
        internal static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        static List<Collider2D> Live() => EngineHost.Find<Collider2D>(false).Where(c => c.enabled).ToList();
        static IEnumerable<Collider2D> Live(int layerMask) =>
            Live().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && (queriesHitTriggers || !c.isTrigger));

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Live(layerMask).Where(c =>
            {
                var (min, max) = c.Box();
                var nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                return Vector2.Distance(nearest, point) <= radius;
            }).ToArray();

        /// <summary>
        /// The angle is ignored and the box stays axis-aligned, unlike Unity, which rotates it.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Live(layerMask).FirstOrDefault(c => Overlap(c.Box(), (point - size / 2f, point + size / 2f)));

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) =>
            Raycast(start, end - start, Vector2.Distance(start, end), layerMask);

        /// <summary>The nearest collider on the mask that the ray crosses, starting inside one included.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.magnitude > 0f ? direction / direction.magnitude : direction;
            RaycastHit2D best = default;
            float bestT = float.MaxValue;
            foreach (Collider2D c in Live(layerMask))
            {
                var (min, max) = c.Box();
                float tMin = 0f, tMax = distance;
                bool hit = true;
                for (int axis = 0; axis < 2 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, dir = axis == 0 ? d.x : d.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Math.Abs(dir) < 1e-9f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                    hit = tMin <= tMax;
                }
                if (hit && tMin < bestT) { bestT = tMin; best.collider = c; }
            }
            return best;
        }

        static bool IsObstacle(Collider2D c)
        {
            Rigidbody2D rb = c.attachedRigidbody;
            return !c.isTrigger && (rb == null || rb.bodyType != RigidbodyType2D.Dynamic || rb.FrozenInPlace);
        }

        /// <summary>Moves the bodies, pushes dynamic ones out of solid colliders, holds joints, then sends trigger messages.</summary>
        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Live();
            List<Collider2D> obstacles = colliders.Where(IsObstacle).ToList();
            foreach (Rigidbody2D rb in EngineHost.Find<Rigidbody2D>(false).ToArray())
            {
                if (rb.bodyType == RigidbodyType2D.Static) continue;
                bool freezeX = (rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0;
                bool freezeY = (rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
                Vector2 v = rb.linearVelocity;
                if (rb.bodyType == RigidbodyType2D.Dynamic) v = (v + gravity * (rb.gravityScale * dt)) / (1f + rb.linearDamping * dt);
                if (freezeX) v.x = 0f;
                if (freezeY) v.y = 0f;
                rb.position += v * dt;
                if (rb.bodyType == RigidbodyType2D.Dynamic && !rb.FrozenInPlace)
                    foreach (Collider2D own in rb.GetComponents<Collider2D>().Where(c => c.enabled && !c.isTrigger))
                        foreach (Collider2D other in obstacles)
                        {
                            if (other.attachedRigidbody == rb || ignored.Contains((own, other))) continue;
                            var a = own.Box();
                            var b = other.Box();
                            if (!Overlap(a, b)) continue;
                            float dx = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
                            float dy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
                            if (dx < dy)
                            {
                                float dir = Mathf.Sign(a.min.x + a.max.x - b.min.x - b.max.x);
                                rb.position += new Vector2(dir * dx, 0f);
                                if (v.x * dir < 0f) v.x = 0f;
                            }
                            else
                            {
                                float dir = Mathf.Sign(a.min.y + a.max.y - b.min.y - b.max.y);
                                rb.position += new Vector2(0f, dir * dy);
                                if (v.y * dir < 0f) v.y = 0f;
                            }
                        }
                rb.linearVelocity = v;
            }

            // The body is pinned rigidly at its first offset and given the connected body's
            // velocity, unlike Unity's spring-based joint; a joint without a connected body does
            // nothing here, whereas Unity anchors it to the world.
            foreach (FixedJoint2D joint in EngineHost.Find<FixedJoint2D>(false).Where(j => j.enabled && j.connectedBody != null))
            {
                Rigidbody2D body = joint.GetComponent<Rigidbody2D>();
                if (body == null) continue;
                joint.heldOffset ??= body.position - joint.connectedBody.position;
                body.position = joint.connectedBody.position + joint.heldOffset.Value;
                body.linearVelocity = joint.connectedBody.linearVelocity;
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Pairs passed to IgnoreCollision still get trigger messages here, unlike
                    // Unity, where ignoring a pair also stops its trigger callbacks.
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Overlap(a.Box(), b.Box()))
                        now.Add((a, b));
                }
            foreach (var (a, b) in now)
                Send(a, b, touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)))
                Send(a, b, "OnTriggerExit2D");
            touching = now;
        }

        static void Send(Collider2D a, Collider2D b, string message)
        {
            // A pair where either collider has been disabled or deactivated gets no
            // OnTriggerExit2D, unlike Unity, which by default sends it when a collider is
            // disabled.
            if (a && a.isActiveAndEnabled && b && b.isActiveAndEnabled) EngineHost.SendToObject(a.gameObject, message, b);
            if (a && a.isActiveAndEnabled && b && b.isActiveAndEnabled) EngineHost.SendToObject(b.gameObject, message, a);
        }
    }

    public static partial class EngineHost
    {
        /// <summary>Adds the project's layers to the layer table after the built-in ones.</summary>
        public static void DeclareLayers(params string[] names)
        {
            foreach (string n in names)
                LayerMask.names[Array.IndexOf(LayerMask.names, null, 6)] = n;
        }

        static void ResetPhysics()
        {
            Array.Clear(LayerMask.names, 6, 26);
            Physics2D.ignored.Clear();
            Physics2D.touching.Clear();
            Physics2D.queriesHitTriggers = true;
        }
    }
}
