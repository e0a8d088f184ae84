/*
 * Moves a character toward a Transform, with a NavMeshAgent planning the path and the Animator's
 * root motion doing the moving. MoveTo sets the agent destination and the Walk flag. On arrival,
 * Update snaps the body to the destination's rotation and clears Walk. While walking,
 * OnAnimatorMove turns the body gradually toward the agent's desired direction and feeds the
 * animation's displacement back into the agent's velocity.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(NavMeshAgent))]
public class CharacterMovement : MonoBehaviour
{
    Animator _anim;
    NavMeshAgent _agent;
    Transform _desitination;

    public Animator Animator
    {
        get { return _anim; }
    }

    public NavMeshAgent NavMeshAgent
    {
        get { return _agent; }
    }

    public void MoveTo(Transform transform)
    {
        _desitination = transform;
        _agent.destination = transform.position;
        _anim.SetBool("Walk", true);
    }

    public bool IsDone()
    {
        // Done once the path is computed and the remaining distance is within the stopping
        // distance.
        return !_agent.pathPending && _agent.remainingDistance <= _agent.stoppingDistance;
    }

    void Start()
    {
        _anim = GetComponent<Animator>();
        _agent = GetComponent<NavMeshAgent>();
        // The agent never rotates the body; rotation comes only from Update and OnAnimatorMove.
        _agent.updateRotation = false;
    }

    void Update()
    {
        if (_desitination == null)
            return;

        if (IsDone())
        {
            transform.rotation = _desitination.rotation;
            _desitination = null;
            _anim.SetBool("Walk", false);
        }
        else
        {
            var relative = GetAngleToDesiredForward();
            // 20 × 7 / 2 gives a threshold of 70 degrees.
            var threshold = 20f * 7f / 2f;
            // A relative angle of 90 degrees exceeds it, so the body faces desiredVelocity at
            // once; at 30 degrees the turn is left to OnAnimatorMove.
            if (Mathf.Abs(relative) > threshold || relative < -threshold)
            {
                transform.rotation = Quaternion.LookRotation(_agent.desiredVelocity);
            }
        }
    }

    void OnAnimatorMove()
    {
        bool walk;
        var state = _anim.GetCurrentAnimatorStateInfo(0);
        var next = _anim.GetNextAnimatorStateInfo(0);
        if (state.IsName("Walk"))
        {
            walk = true;
        }
        else if (next.IsName("Walk"))
        {
            // While blending into Walk, the walking turn applies only if the blend does not start
            // from Idle.
            walk = !state.IsName("Idle");
        }
        else
        {
            walk = false;
        }
 
        if (walk)
        {
            var relative = GetAngleToDesiredForward();
            // Caps turning at 180 degrees per second. At a deltaTime of 0.02, a 10-degree offset
            // (500 deg/s) is clamped to 180 deg/s, so the body turns 3.6 degrees this frame.
            var yVeloc = relative / Time.deltaTime;
            var maxSpeed = 180f;
            yVeloc = Mathf.Clamp(yVeloc, -maxSpeed, maxSpeed);
            relative = yVeloc * Time.deltaTime;

            transform.rotation *= Quaternion.Euler(0f, relative, 0f);
        }
        else
        {
            transform.rotation = _anim.rootRotation;
        }
        // The animation's per-frame displacement becomes the agent's velocity, which keeps the
        // agent in step with root motion.
        _agent.velocity = _anim.deltaPosition / Time.deltaTime;
    }

    float GetAngleToDesiredForward()
    {
        // Moving the desired velocity into local space lets atan2(x, z) give the signed yaw to it
        // in degrees, positive to the right.
        var relative = Quaternion.Inverse(transform.rotation) * _agent.desiredVelocity;
        var angle = Mathf.Atan2(relative.x, relative.z);
        var degree = angle * 180f / Mathf.PI;
        return degree;
    }
}
