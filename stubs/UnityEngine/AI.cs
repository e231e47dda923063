// Stand-in for the Unity engine: navigation. The whole plane is walkable and an agent walks
// straight to its destination in the XY plane.
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateUpAxis = true;
        public bool updateRotation = true;
        Vector3? destination;

        public bool pathPending => false;

        public float remainingDistance => destination == null ? 0 : ((Vector2)(destination.Value - transform.position)).magnitude;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        /// <summary>
        /// Walks toward the destination and stops within stoppingDistance of it.
        /// </summary>
        internal void Step(float dt)
        {
            if (destination == null || remainingDistance <= stoppingDistance) return;
            Vector2 toGo = (Vector2)(destination.Value - transform.position);
            float step = speed * dt;
            transform.position += (Vector3)(toGo.magnitude <= step ? toGo : toGo.normalized * step);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
