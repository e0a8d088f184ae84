using System;
using UnityEngine;

/// <summary>
/// A tutorial target that stays in place and handles the tutorial itself: Begin and End tell its
/// listeners that the tutorial pointing at it has begun or ended.
/// </summary>
public class TutorialedObj : MonoBehaviour
{
    public event Action onBegin;
    public event Action onEnd;

    public void Begin()
    {
        if (onBegin != null)
        {
            onBegin();
        }
    }

    public void End()
    {
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
