// Stand-in for Unity's NavMeshAgent: no navmesh; each frame its Update moves the transform in a straight line toward the destination at speed.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, IFrameUpdate
    {
        private Vector3 _destination;
        private bool _hasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool pathPending { get { return false; } }
        public Vector3 velocity { get; set; }

        public Vector3 destination
        {
            get { return _destination; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get { return _hasPath ? Vector3.Distance(transform.position, _destination) : 0f; }
        }

        public Vector3 desiredVelocity
        {
            get { return remainingDistance > 0f ? (_destination - transform.position).normalized * speed : Vector3.zero; }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            return true;
        }

        /// <summary>
        /// Unlike Unity, movement ignores the navmesh, obstacles, acceleration and
        /// stoppingDistance: the agent goes straight at full speed until it reaches the destination
        /// exactly, turning at once to face it.
        /// </summary>
        void IFrameUpdate.FrameUpdate()
        {
            if (!_hasPath)
                return;
            Vector3 position = transform.position;
            Vector3 toTarget = _destination - position;
            float distance = toTarget.magnitude;
            float step = speed * Time.deltaTime;
            Vector3 next = distance <= step ? _destination : position + toTarget / distance * step;
            velocity = Time.deltaTime > 0f ? (next - position) / Time.deltaTime : Vector3.zero;
            transform.position = next;
            Vector3 flat = new Vector3(toTarget.x, 0f, toTarget.z);
            if (updateRotation && flat.sqrMagnitude > 0f)
                transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
