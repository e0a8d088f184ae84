/*
 * Runs queued IBehaviour steps one after another. Each Update starts the next queued step only
 * once the current one reports done, and Clear drops the queue and interrupts whatever step is
 * running.
 */
using System.Collections.Generic;
using UnityEngine;

public class BehaviourManager : MonoBehaviour
{
    Queue<IBehaviour> _behaviours = new Queue<IBehaviour>();
    CharacterAI _ai;
    IBehaviour _curBehaviour;

    public void Clear()
    {
        _behaviours.Clear();
        if (_curBehaviour != null)
            _curBehaviour.Interrupt();
    }

    public void Add(IBehaviour behaviour)
    {   
        _behaviours.Enqueue(behaviour);
    }

    public bool IsEmpty()
    {
        // Still false while the current step runs, even when the queue is empty.
        return _behaviours.Count == 0 && CurBehaviourIsEmpty();
    }

    void Start()
    {
        _ai = GetComponent<CharacterAI>();
    }

    void Update()
    {
        if (IsEmpty())
            return;

        if (CurBehaviourIsEmpty())
        {
            _curBehaviour = _behaviours.Dequeue();
            _curBehaviour.Execute();
        }
    }

    bool CurBehaviourIsEmpty()
    {
        return _curBehaviour == null || _curBehaviour.IsDone();
    }
}
