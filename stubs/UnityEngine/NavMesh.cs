// Stand-in for the Unity engine's NavMeshAgent: there is no baked mesh; the ground is one flat plane,
// every path is straight, and the agent walks its object straight over the ground to the point
// below the destination at its speed, facing the way it goes. A new destination's path is planned at
// the agent's next step; until then, as in the engine, the remaining distance is still the old path's.
namespace UnityEngine
{
    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool hasPath;
        bool stopped;
        bool pending;
        float oldRemaining;

        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity { get; private set; }
        public Vector3 desiredVelocity { get { return velocity; } }

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { oldRemaining = remainingDistance; target = value; hasPath = true; pending = true; }
        }

        public bool pathPending { get { return pending; } }

        public float remainingDistance { get { return pending ? oldRemaining : hasPath ? Way().magnitude : 0; } }

        Vector3 Way()
        {
            Vector3 way = target - transform.position;
            return new Vector3(way.x, 0, way.z);
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }

        public void Stop() { stopped = true; }

        internal void Step()
        {
            velocity = Vector3.zero;
            pending = false;
            if (!hasPath || stopped || Time.deltaTime <= 0) return;
            Vector3 way = Way();
            float step = speed * Time.deltaTime;
            Vector3 move = way.magnitude <= step ? way : way.normalized * step;
            transform.position += move;
            velocity = move / Time.deltaTime;
            if (move != Vector3.zero) transform.rotation = Quaternion.LookRotation(move);
        }
    }
}
