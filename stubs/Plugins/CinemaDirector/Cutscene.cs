// Stand-in for Cinema Director's Cutscene: plays the timeline items under it in firetime order on the frame clock and reports when the last one is done.
using System;
using System.Collections.Generic;
using System.Linq;
using CinemaDirector.Helpers;
using UnityEngine;

namespace CinemaDirector
{
    public class Cutscene : MonoBehaviour
    {
        public enum CutsceneState
        {
            Stopped,
            Loaded,
            Playing,
            PreviewPlaying,
            Paused,
            Scrubbing,
            Skipping,
            Replaying
        }

        public bool trackable;
        public bool ResetCharactorAnim;

        private List<TimelineItem> _items = new List<TimelineItem>();
        private readonly HashSet<TimelineItem> _started = new HashSet<TimelineItem>();
        private readonly HashSet<TimelineItem> _ended = new HashSet<TimelineItem>();
        private readonly List<RevertInfo> _reverts = new List<RevertInfo>();
        private CutsceneState _state = CutsceneState.Stopped;
        private float _runningTime;

        public event EventHandler<CutsceneEventArgs> CutsceneFinished;

        public CutsceneState State { get { return _state; } }

        public CharacterTrackGroup[] CharacterTrackGroups { get { return GetComponentsInChildren<CharacterTrackGroup>(); } }

        /// <summary>
        /// Starts from the beginning when stopped; continues a paused cutscene.
        /// </summary>
        public void Play()
        {
            if (_state == CutsceneState.Paused)
            {
                _state = CutsceneState.Playing;
            }
            else if (_state == CutsceneState.Stopped)
            {
                Load();
                _state = CutsceneState.Playing;
            }
        }

        public void Pause()
        {
            if (_state == CutsceneState.Playing || _state == CutsceneState.Skipping || _state == CutsceneState.Replaying)
            {
                _state = CutsceneState.Paused;
            }
        }

        public void Resume()
        {
            if (_state == CutsceneState.Paused)
            {
                _state = CutsceneState.Playing;
            }
        }

        /// <summary>
        /// Stops the fired events and the running actions and reverts what was cached; CutsceneFinished is not raised.
        /// </summary>
        public void Stop()
        {
            if (_state == CutsceneState.Stopped)
            {
                return;
            }
            _state = CutsceneState.Stopped;
            foreach (TimelineItem item in _items)
            {
                if (!_started.Contains(item) || item is TimelineAction && _ended.Contains(item))
                {
                    continue;
                }
                if (item is CinemaGlobalEvent) Call(((CinemaGlobalEvent)item).Stop);
                if (item is CinemaGlobalAction) Call(((CinemaGlobalAction)item).Stop);
                if (item is CinemaActorEvent) ForActors(item, ((CinemaActorEvent)item).Stop);
                if (item is CinemaActorAction) ForActors(item, ((CinemaActorAction)item).Stop);
            }
            Revert();
        }

        /// <summary>
        /// Skips the fired skippable events, then fires everything left in order at once (state Skipping) and finishes.
        /// An unfired event that is not skippable stops the skip: it fires in Playing state and play goes on from there.
        /// </summary>
        public void Skip()
        {
            if (_state == CutsceneState.Stopped)
            {
                return;
            }
            _state = CutsceneState.Skipping;
            foreach (TimelineItem item in _items)
            {
                if (!_started.Contains(item)) continue;
                CinemaGlobalEvent globalEvent = item as CinemaGlobalEvent;
                if (globalEvent != null && globalEvent.skippable) Call(globalEvent.Skip);
                if (item is CinemaActorEvent) ForActors(item, ((CinemaActorEvent)item).Skip);
            }
            Advance(float.MaxValue, 0);
        }

        /// <summary>
        /// Fires everything left in order at once (state Replaying), starting first if stopped, and finishes.
        /// </summary>
        public void Replay()
        {
            if (_state == CutsceneState.Stopped)
            {
                Load();
            }
            _state = CutsceneState.Replaying;
            Advance(float.MaxValue, 0);
        }

        private void Update()
        {
            if (_state == CutsceneState.Playing)
            {
                // Uses Time.deltaTime as it is, whereas Cinema Director's Cutscene scales time by
                // its playbackSpeed.
                Advance(_runningTime + Time.deltaTime, Time.deltaTime);
            }
        }

        private void Load()
        {
            _items = GetComponentsInChildren<TimelineItem>().OrderBy(item => item.Firetime).ToList();
            _started.Clear();
            _ended.Clear();
            _reverts.Clear();
            _runningTime = 0;
            foreach (TimelineItem item in _items)
            {
                IRevertable revertable = item as IRevertable;
                if (revertable != null && revertable.RuntimeRevertMode == RevertMode.Revert)
                {
                    Call(() => _reverts.AddRange(revertable.CacheState()));
                }
                Call(item.Initialize);
                if (item is CinemaActorEvent) ForActors(item, ((CinemaActorEvent)item).Initialize);
            }
        }

        /// <summary>
        /// Fires the items' starts and ends due up to time `to` in time order while the state lets it go on, then
        /// updates the running actions; finishes once every item is done.
        /// </summary>
        private void Advance(float to, float deltaTime)
        {
            while (_state == CutsceneState.Playing || _state == CutsceneState.Skipping || _state == CutsceneState.Replaying)
            {
                TimelineItem next = null;
                float at = float.MaxValue;
                foreach (TimelineItem item in _items)
                {
                    if (_ended.Contains(item)) continue;
                    float time = _started.Contains(item) ? ((TimelineAction)item).EndTime : item.Firetime;
                    if (next == null || time < at)
                    {
                        next = item;
                        at = time;
                    }
                }
                // This stub ends once every item has fired and ended, whereas Cinema Director's
                // Cutscene runs until its running time reaches its Duration.
                if (next == null)
                {
                    Finish();
                    return;
                }
                if (at > to)
                {
                    break;
                }
                _runningTime = Math.Max(_runningTime, at);
                if (_started.Contains(next))
                {
                    End(next);
                    continue;
                }
                CinemaGlobalEvent globalEvent = next as CinemaGlobalEvent;
                if (_state == CutsceneState.Skipping && globalEvent != null && !globalEvent.skippable)
                {
                    _state = CutsceneState.Playing;
                    Fire(next);
                    return;
                }
                Fire(next);
            }
            if (_state != CutsceneState.Playing)
            {
                return;
            }
            _runningTime = to;
            foreach (TimelineItem item in _items)
            {
                if (!_started.Contains(item) || _ended.Contains(item)) continue;
                float time = _runningTime - item.Firetime;
                if (item is CinemaGlobalAction) Call(() => ((CinemaGlobalAction)item).UpdateTime(time, deltaTime));
                if (item is CinemaActorAction) ForActors(item, actor => ((CinemaActorAction)item).UpdateTime(actor, time, deltaTime));
            }
        }

        private void Fire(TimelineItem item)
        {
            _started.Add(item);
            if (!(item is TimelineAction)) _ended.Add(item);
            if (item is CinemaGlobalEvent) Call(((CinemaGlobalEvent)item).Trigger);
            if (item is CinemaGlobalAction) Call(((CinemaGlobalAction)item).Trigger);
            if (item is CinemaActorEvent) ForActors(item, ((CinemaActorEvent)item).Trigger);
            if (item is CinemaActorAction) ForActors(item, ((CinemaActorAction)item).Trigger);
        }

        private void End(TimelineItem item)
        {
            _ended.Add(item);
            if (item is CinemaGlobalAction) Call(((CinemaGlobalAction)item).End);
            if (item is CinemaActorAction) ForActors(item, ((CinemaActorAction)item).End);
        }

        private void Finish()
        {
            _state = CutsceneState.Stopped;
            Revert();
            if (CutsceneFinished != null)
            {
                CutsceneFinished(this, new CutsceneEventArgs());
            }
        }

        private void Revert()
        {
            foreach (RevertInfo info in _reverts)
            {
                Call(info.Revert);
            }
            _reverts.Clear();
        }

        private static void ForActors(TimelineItem item, Action<GameObject> action)
        {
            foreach (Transform actor in item.GetActors())
            {
                Call(() => action(actor.gameObject));
            }
        }

        private static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
