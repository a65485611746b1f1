// Stand-in for the Unity engine's NavMeshAgent: there is no baked mesh, so every path is straight
// and the agent walks its object straight to the destination at its speed, facing the way it goes.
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

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0; } }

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
            Vector3 way = target - transform.position;
            float step = speed * Time.deltaTime;
            Vector3 move = way.magnitude <= step ? way : way.normalized * step;
            transform.position += move;
            velocity = move / Time.deltaTime;
            Vector3 flat = new Vector3(move.x, 0, move.z);
            if (flat != Vector3.zero) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
