// Stand-in for Unity's physics module (UnityEngine.Physics, Collider family, Rigidbody, CharacterController, RaycastHit,
// Collision, ControllerColliderHit and enums): there is no physics world, so every query answers "nothing hit" and
// rigidbodies only keep their values. CharacterController.Move moves the transform; it stands on an invisible floor at
// the height where it was last placed (downward moves stop there and report CollisionFlags.Below).
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool autoSimulation { get; set; } = true;
        public static void Simulate(float step) { }
        internal static void ResetAll() { gravity = new Vector3(0f, -9.81f, 0f); autoSimulation = true; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            return false;
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            return false;
        }
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results,
            int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => 0;
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => false;
    }

    public struct RaycastHit
    {
        public Vector3 normal => Vector3.zero;
        public float distance => 0f;
    }

    public class Collider : Component
    {
        internal override bool EnabledFlag => m_Enabled;
        public bool enabled { get => m_Enabled; set => SetEnabled(value); }
    }

    public class BoxCollider : Collider
    {
    }

    public class SphereCollider : Collider
    {
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public class MeshCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        /// <summary>
        /// Velocity changes at once here, while Unity applies added forces during the next physics
        /// step, so its velocity read right after AddForce has not changed yet.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // Mass 1: a force acts as an acceleration, an impulse as a velocity change.
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }
    }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        /// <summary>
        /// Stored but not used by Move here, while Unity's controller climbs steps up to this
        /// height.
        /// </summary>
        public float stepOffset { get; set; } = 0.3f;

        public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded => (collisionFlags & CollisionFlags.Below) != 0;
        public Vector3 velocity { get; private set; }

        bool m_HasFloor;
        float m_FloorY;
        Vector3 m_LastEnd;

        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 start = t.position;
            // Placed somewhere else since the last move (teleport, warp, load): the floor is where it now stands.
            if (!m_HasFloor || start != m_LastEnd) { m_FloorY = start.y; m_HasFloor = true; }
            CollisionFlags flags = CollisionFlags.None;
            Vector3 end = start + motion;
            if (!enabled) { collisionFlags = flags; return flags; }
            if (end.y <= m_FloorY && motion.y <= 0f)
            {
                end.y = m_FloorY;
                flags |= CollisionFlags.Below;
            }
            t.position = end;
            m_LastEnd = t.position;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (end - start) / dt : Vector3.zero;
            collisionFlags = flags;
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        // Stand-in constructor (Unity fills these internally).
        public ControllerColliderHit(Collider collider) { this.collider = collider; }
        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collision
    {
        // Stand-in constructor (Unity fills these internally).
        public Collision(Collider collider, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
