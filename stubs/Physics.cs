// Stand-in for Unity's physics and navigation (UnityEngine, UnityEngine.AI): axis-aligned box
// colliders, rays, trigger contacts and a flat navmesh. Not Unity: only what the game calls.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A box of the size the host gives, centred on its object.</summary>
    public class Collider : Behaviour
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        Vector3 min => transform.position - size * 0.5f;
        Vector3 max => transform.position + size * 0.5f;

        internal bool Overlaps(Collider other)
        {
            Vector3 a = min, b = max, c = other.min, d = other.max;
            return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
        }

        /// <summary>How far along the ray it enters the box; null when it misses or starts inside.</summary>
        internal float? Enter(Vector3 origin, Vector3 direction)
        {
            Vector3 a = min, b = max;
            float near = 0, far = Mathf.Infinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= origin[i] > a[i] && origin[i] < b[i];
                if (direction[i] == 0)
                {
                    if (origin[i] < a[i] || origin[i] > b[i]) return null;
                    continue;
                }
                float t1 = (a[i] - origin[i]) / direction[i], t2 = (b[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && !inside ? near : null;
        }
    }

    public class CharacterController : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Transform transform;
    }

    public static class LayerMask
    {
        /// <summary>The layer names the host defines, by index.</summary>
        public static string[] names = { "Default" };

        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << Array.IndexOf(names, n));
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, Mathf.Infinity, -1);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (var c in Host.Live<Collider>())
                if (c.enabled && (layerMask >> c.gameObject.layer & 1) == 1 && c.Enter(origin, direction) is float t && t <= nearest)
                {
                    nearest = t;
                    hitInfo = new RaycastHit { point = origin + direction * t, distance = t, transform = c.transform };
                }
            return hitInfo.transform;
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    /// <summary>The walkable surface is the plane y = 0.</summary>
    public static class NavMesh
    {
        /// <summary>
        /// The areaMask is ignored in this stub, unlike Unity, which only finds positions on areas
        /// included in the mask.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return Math.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    /// <summary>Moves straight to its destination at speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        Vector3 target;

        /// <summary>
        /// In this stub pathPending is always false and pathStatus always PathComplete, unlike
        /// Unity, where paths are computed asynchronously and can be partial or invalid.
        /// </summary>
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0;

        public Vector3 destination
        {
            get => target;
            set { target = value; hasPath = true; }
        }

        /// <summary>
        /// Warp always succeeds in this stub, unlike Unity, which returns false when the position
        /// is not near the navmesh.
        /// </summary>
        public bool Warp(Vector3 position)
        {
            transform.position = position;
            hasPath = false;
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Advance()
        {
            Vector3 from = transform.position, left = target - from;
            float step = speed * Time.deltaTime;
            if (hasPath && left.magnitude <= step)
            {
                transform.position = target;
                hasPath = false;
            }
            else if (hasPath) transform.position = from + left * (step / left.magnitude);
            velocity = (transform.position - from) * (1 / Time.deltaTime);
        }
    }
}
