/*
 * On a click, replaces the character's queued behaviours. It interrupts the current step, then
 * queues a walk to the clicked object followed by the first cutscene of its CutscenePoint.
 */
using UnityEngine;
using CinemaDirector;

[RequireComponent(typeof(CharacterMovement))]
[RequireComponent(typeof(BehaviourManager))]
public class CharacterUserInput : MonoBehaviour
{
    BehaviourManager _behaviours;
    CharacterMovement _movement;

    public void OnInteractableClick(GameObject obj)
    {
        _behaviours.Clear();

        _behaviours.Add(new MoveBehaviour(obj.transform, _movement));
        var point = obj.GetComponent<CutscenePoint>();
        _behaviours.Add(new PlayCutsceneBahaviour(point.Cutscenes[0]));
    }

    void Start()
    {
        _behaviours = GetComponent<BehaviourManager>();
        _movement = GetComponent<CharacterMovement>();
    }
}
