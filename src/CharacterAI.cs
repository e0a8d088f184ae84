using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using CinemaDirector;

[RequireComponent(typeof(CharacterMovement))]
[RequireComponent(typeof(BehaviourManager))]
public class CharacterAI : MonoBehaviour
{
    public float ScanRadius;

    BehaviourManager _behaviours;
    CharacterMovement _movement;

    void Start()
    {
        _behaviours = GetComponent<BehaviourManager>();
        _movement = GetComponent<CharacterMovement>();
    }

    void Update()
    {
        if (_behaviours.IsEmpty())
        {
            Think();
        }
    }

    /// <summary>
    /// Queues a walk to a random nearby cutscene point and then one of its cutscenes. Does nothing
    /// when no point is in range. Throws when the point has no cutscenes, since Random.Range then
    /// returns 0 on an empty list.
    /// </summary>
    void Think()
    {
        var points = GetNearbyPoints();
        if (points.Count == 0)
        {
            return;
        }
        var point = points[Random.Range(0, points.Count)];

        var cutscenePoint = point.GetComponent<CutscenePoint>();
        var index = Random.Range(0, cutscenePoint.Cutscenes.Count);
        var cutscene = cutscenePoint.Cutscenes[index];

        _behaviours.Add(new MoveBehaviour(point.transform, _movement));
        _behaviours.Add(new PlayCutsceneBahaviour(cutscene));
    }

    List<GameObject> GetNearbyPoints()
    {
        var points = GameObject.FindGameObjectsWithTag("CutscenePoint");
        var pos = transform.position;
        // Compares squared distances to avoid a square root; points exactly at ScanRadius are
        // excluded.
        var sqrRadius = ScanRadius * ScanRadius;

        var nearbyPoint = new List<GameObject>();
        foreach (var point in points)
        {
            var offset = point.transform.position - pos;
            var sqrDistance = offset.sqrMagnitude;
            if (sqrDistance < sqrRadius)
            {
                nearbyPoint.Add(point);
            }
        }

        return nearbyPoint;
    }
}
