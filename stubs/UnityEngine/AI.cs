// Part of the stand-in for the Unity engine: a NavMeshAgent that walks straight to its destination (no navmesh).
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 target;
        private bool stopped;

        public float speed = 3.5f;
        public float stoppingDistance;

        public bool hasPath { get; private set; }
        /// <summary>
        /// Always false in this stub, unlike Unity, where it stays true while a path requested
        /// through destination is still being computed.
        /// </summary>
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }

        public Vector3 destination
        {
            get { return target; }
            set
            {
                target = value;
                hasPath = true;
            }
        }

        /// <summary>
        /// A straight-line distance here; Unity measures it along the path.
        /// </summary>
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public void Stop()
        {
            stopped = true;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
            stopped = false;
        }

        // Called by the loop each frame (before Update) for enabled agents on active objects.
        internal void Move(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!hasPath || stopped)
                return;
            Vector3 from = transform.position;
            float left = Vector3.Distance(from, target) - stoppingDistance;
            if (left <= 0f)
                return;
            Vector3 to = Vector3.MoveTowards(from, target, System.Math.Min(speed * deltaTime, left));
            transform.position = to;
            velocity = (to - from) / deltaTime;
            Vector3 facing = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (facing.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.LookRotation(facing);
        }
    }
}
