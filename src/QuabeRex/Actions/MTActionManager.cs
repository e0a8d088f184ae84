/*
 * Keeps one lazily created, scene-persistent MonoBehaviour that owns a list of MTActionState
 * records. The static RunActions calls build a state, add it to that list and start it, and the
 * Stop calls only mark states done. Unity calls Update once per frame; it steps the unfinished
 * states whose targets are alive and active, then prunes the finished ones. Removal from the list
 * therefore always waits for the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs MT actions on the frame clock. One manager object, kept across scenes, advances every
    /// running action by Time.deltaTime each frame; an action whose target is inactive waits, and
    /// one whose target is destroyed is dropped.
    /// </summary>
    public class MTActionManager : MonoBehaviour
    {
        private static MTActionManager _instance;

        private readonly List<MTActionState> _states = new List<MTActionState>();

        private static MTActionManager Instance
        {
            get
            {
                // Unity's overloaded == reports a destroyed manager as null, so a new one is made
                // on the next use.
                if (_instance == null)
                {
                    GameObject go = new GameObject("MTActionManager");
                    // DontDestroyOnLoad keeps the object, and the states it holds, alive across
                    // scene loads.
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MTActionManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The actions run one after another on the target.
        /// </summary>
        public static MTActionState RunActions(GameObject target, params MTFiniteTimeAction[] actions)
        {
            // A single action runs unwrapped, so its own Tag is the one StopActionByTag compares.
            // Several actions, or none, go into an MTSequence with the default tag -1, and an
            // empty sequence finishes on its first step.
            MTFiniteTimeAction action = actions.Length == 1 ? actions[0] : new MTSequence(actions);
            MTActionState state = new MTActionState(target, action);
            // When this is called from a callback inside a running action, the new state is not in
            // the array Update is looping over. It first advances on the next frame.
            Instance._states.Add(state);
            state.Start();
            return state;
        }

        /// <summary>
        /// The actions run one after another with the manager's own object as their target.
        /// </summary>
        public static MTActionState RunActions(params MTFiniteTimeAction[] actions)
        {
            // The manager's own object is active and survives scene loads, so these actions pass
            // the target checks in Update, and StopAllActions on that object reaches them.
            return RunActions(Instance.gameObject, actions);
        }

        /// <summary>
        /// A null state or an already finished one is ignored; the list entry is removed at the
        /// next Update.
        /// </summary>
        public static void StopAction(MTActionState state)
        {
            if (state != null)
            {
                state.Stop();
            }
        }

        public static void StopActionByTag(GameObject target, int tag)
        {
            foreach (MTActionState state in RunningStates(target))
            {
                // Only the tag of the top-level action is compared, so tags on actions inside a
                // sequence built by RunActions are not matched.
                if (state.Action.Tag == tag)
                {
                    state.Stop();
                }
            }
        }

        public static void StopAllActions(GameObject target)
        {
            foreach (MTActionState state in RunningStates(target))
            {
                state.Stop();
            }
        }

        /// <summary>
        /// Returns a fresh list, so callers can stop states while looping over it. With no manager
        /// yet the list is empty, and no manager is created here.
        /// </summary>
        private static List<MTActionState> RunningStates(GameObject target)
        {
            List<MTActionState> result = new List<MTActionState>();
            if (_instance == null)
            {
                return result;
            }
            foreach (MTActionState state in _instance._states)
            {
                // Finished states that have not been pruned yet are skipped.
                if (!state.IsDone && state.Target == target)
                {
                    result.Add(state);
                }
            }
            return result;
        }

        private void Update()
        {
            // A state whose target is inactive gets none of this delta, so its time pauses rather
            // than catching up later.
            float dt = Time.deltaTime;
            // Loops over a snapshot because action callbacks may call RunActions, which adds to
            // _states while this loop runs.
            MTActionState[] states = _states.ToArray();
            for (int i = 0; i < states.Length; i++)
            {
                MTActionState state = states[i];
                if (state.IsDone)
                {
                    continue;
                }
                // Unity's == reports a destroyed target as null. Its action is stopped and the
                // state is pruned below.
                if (state.Target == null)
                {
                    state.Stop();
                    continue;
                }
                if (!state.Target.activeInHierarchy)
                {
                    continue;
                }
                // An exception stops only the failing state and is logged, so the other states
                // still advance this frame.
                try
                {
                    state.Step(dt);
                }
                catch (Exception e)
                {
                    state.Stop();
                    Debug.LogException(e);
                }
            }
            // Drops states that finished during Step together with those stopped since the last
            // frame, including stops made inside this loop.
            _states.RemoveAll(state => state.IsDone);
        }
    }
}
