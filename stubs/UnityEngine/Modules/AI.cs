// Stand-in for Unity's navigation module (UnityEngine.AI): there is no baked NavMesh, so every point counts as on the
// mesh, paths are straight lines and a NavMeshAgent walks straight to its destination at its speed (once a frame).
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public NavMeshPath() { }
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            m_Corners = new[] { from, to };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // No NavMesh data: the source position itself is the nearest point on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask are ignored and the result is always true, while Unity's
            // SamplePosition returns false when no NavMesh point lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            // Always a complete two-corner straight line here, while Unity's CalculatePath returns
            // false when no path is found.
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        bool m_SimInit;
        Vector3 m_SimPos;
        bool m_HasPath;
        Vector3 m_Destination;

        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        /// <summary>
        /// Always false here because paths exist at once, while Unity computes them over later
        /// frames after SetDestination.
        /// </summary>
        public bool pathPending => false;
        public bool hasPath => m_HasPath;

        Vector3 SimPos
        {
            get
            {
                if (!m_SimInit) { m_SimPos = transform.position; m_SimInit = true; }
                return m_SimPos;
            }
            set { m_SimPos = value; m_SimInit = true; }
        }

        public Vector3 nextPosition
        {
            get => SimPos;
            set
            {
                SimPos = value;
                if (updatePosition) transform.position = value;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath |= target != SimPos;   // sent where it stands after arriving: still no path
            return true;
        }

        public void ResetPath() { m_HasPath = false; }

        public bool Warp(Vector3 newPosition)
        {
            SimPos = newPosition;
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
            => NavMesh.CalculatePath(SimPos, targetPosition, NavMesh.AllAreas, path);

        public NavMeshPath path
        {
            get
            {
                NavMeshPath p = new NavMeshPath();
                if (m_HasPath) p.SetStraight(SimPos, m_Destination);
                return p;
            }
        }

        internal override void EngineUpdate()
        {
            // With updatePosition the agent follows where its transform was put.
            if (updatePosition) SimPos = transform.position;
            float dt = Time.deltaTime;
            if (!m_HasPath || dt <= 0f) return;

            Vector3 pos = SimPos;
            Vector3 toTarget = m_Destination - pos;
            float dist = toTarget.magnitude;
            if (dist < 1E-04f)
            {
                // Arrived: on the destination exactly, and the path is done.
                SimPos = m_Destination;
                if (updatePosition) transform.position = m_Destination;
                m_HasPath = false;
                return;
            }

            // Full speed from the first frame, while Unity's agent speeds up and slows down by its
            // acceleration.
            float step = Math.Min(speed * dt, dist);
            Vector3 dir = toTarget / dist;
            Vector3 next = pos + dir * step;
            SimPos = next;
            if (updatePosition) transform.position = next;

            if (updateRotation)
            {
                Vector3 flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1E-08f)
                {
                    Quaternion look = Quaternion.LookRotation(flat);
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, look, 120f * dt);
                }
            }
        }
    }
}
