/*
 * Queue step that walks the character to a Transform. Interrupting it retargets the movement to
 * the character's own transform, and it reports done when the movement arrives.
 */
using UnityEngine;

public class MoveBehaviour : IBehaviour
{
    Transform _destination;
    CharacterMovement _movement;

    public MoveBehaviour(Transform desitination, CharacterMovement movement)
    {
        _destination = desitination;
        _movement = movement;
    }

    public void Execute()
    {
        _movement.MoveTo(_destination);
    }

    public void Interrupt()
    {
        _movement.MoveTo(_movement.transform);
    }

    public bool IsDone()
    {
        return _movement.IsDone();
    }
}
