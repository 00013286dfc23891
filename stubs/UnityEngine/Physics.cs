// A plain stand-in of UnityEngine (for running the game without Unity): box colliders, raycasts, triggers, a top-down camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    /// <summary>Axis-aligned box at the object's world position plus center, size scaled by the object's own scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal Vector3 Min => transform.position + center - Extents;
        internal Vector3 Max => transform.position + center + Extents;
        /// <summary>
        /// Only the object's own localScale is used and rotation is ignored, so the box always
        /// stays axis-aligned; Unity's BoxCollider turns with the transform and takes in the
        /// parents' scale too.
        /// </summary>
        Vector3 Extents { get { Vector3 s = Vector3.Scale(size, transform.localScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(BoxCollider, BoxCollider)> _touching = new HashSet<(BoxCollider, BoxCollider)>();

        static IEnumerable<BoxCollider> Boxes(int layerMask) => EngineLoop.AllGameObjects
            .Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
            .SelectMany(g => g._components.OfType<BoxCollider>()).Where(b => b.enabled);

        /// <summary>Distance along the ray to the box grown by margin; none when the origin is already inside, as in Unity.</summary>
        static float? Hit(BoxCollider box, Vector3 origin, Vector3 dir, float margin)
        {
            Vector3 min = box.Min - Vector3.one * margin, max = box.Max + Vector3.one * margin;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return null; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0f) return null;
            return near;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest box hit on the mask (a box around the origin is not hit, as in Unity).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (BoxCollider box in Boxes(layerMask))
                if (Hit(box, origin, dir, 0f) is float d && d <= best)
                {
                    if (found && d == best) continue;
                    best = d; found = true;
                    hitInfo = new RaycastHit { collider = box, distance = d };
                }
            return found;
        }

        /// <summary>Boxes within radius of the cast segment, nearest first.</summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (BoxCollider box in Boxes(layerMask))
                if (Hit(box, origin, dir, radius) is float d && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = box, distance = d });
            int n = 0;
            foreach (RaycastHit h in hits.OrderBy(h => h.distance).Take(results.Length)) results[n++] = h;
            return n;
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 amin = a.Min, amax = a.Max, bmin = b.Min, bmax = b.Max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        /// <summary>Sends OnTriggerEnter(other) to both objects' behaviours when boxes start overlapping a trigger.</summary>
        internal static void CheckTriggers()
        {
            // Pairs need no Rigidbody here, and only OnTriggerEnter is sent, unlike Unity, which
            // needs a Rigidbody on one side and also sends OnTriggerStay and OnTriggerExit.
            List<BoxCollider> boxes = Boxes(~0).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].gameObject != boxes[j].gameObject && Overlap(boxes[i], boxes[j]))
                        now.Add((boxes[i], boxes[j]));
            foreach (var (a, b) in now)
                if (!_touching.Contains((a, b)))
                {
                    foreach (MonoBehaviour m in a.GetComponents<MonoBehaviour>()) if (a != null && b != null) EngineLoop.Send(m, "OnTriggerEnter", b);
                    foreach (MonoBehaviour m in b.GetComponents<MonoBehaviour>()) if (a != null && b != null) EngineLoop.Send(m, "OnTriggerEnter", a);
                }
            _touching.Clear();
            _touching.UnionWith(now);
        }

        internal static void Reset() => _touching.Clear();
    }

    /// <summary>A top-down view: the screen centre shows the camera's world x/z, at PixelsPerUnit, x right and z up.</summary>
    public class Camera : Behaviour
    {
        public const float PixelsPerUnit = 50f;

        /// <summary>
        /// This stub takes the first active camera of any tag, while Unity's Camera.main looks for
        /// the camera tagged MainCamera.
        /// </summary>
        public static Camera main => EngineLoop.AllGameObjects.SelectMany(g => g._components.OfType<Camera>()).FirstOrDefault(c => c.isActiveAndEnabled);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * PixelsPerUnit, Screen.height / 2f + (position.z - c.z) * PixelsPerUnit, c.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 c = transform.position;
            // The ray always points straight down from at least height 100, whatever the camera's
            // rotation or projection, where Unity builds it from the camera's real view.
            return new Ray(new Vector3(c.x + (pos.x - Screen.width / 2f) / PixelsPerUnit, Mathf.Max(c.y, 100f), c.z + (pos.y - Screen.height / 2f) / PixelsPerUnit), Vector3.down);
        }
    }
}
