// Stand-in for the Unity engine's NavMeshAgent: there is no baked mesh; the ground is one flat plane,
// every path is straight, and the agent walks its object straight over the ground to the point
// below the destination at its speed, facing the way it goes.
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

        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity { get; private set; }
        public Vector3 desiredVelocity { get { return velocity; } }

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { target = value; hasPath = true; }
        }

        public float remainingDistance { get { return hasPath ? Way().magnitude : 0; } }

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
