// Stand-in for Spine's AnimationState: plays animations on tracks on the frame clock, queues added ones, and raises
// Start, Event, Complete and End as the track time passes the keyed events and the end of each loop.
using System.Collections.Generic;

namespace Spine {
	public class AnimationState {
		public delegate void TrackEntryDelegate (TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Spine.Event e);

		private readonly AnimationStateData _data;
		private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

		public float TimeScale = 1;

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		public AnimationState (AnimationStateData data) {
			_data = data;
		}

		public AnimationStateData Data { get { return _data; } }

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			return SetAnimation(trackIndex, _data.SkeletonData.FindAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			ClearTrack(trackIndex);
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			SetCurrent(entry);
			return entry;
		}

		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			return AddAnimation(trackIndex, _data.SkeletonData.FindAnimation(animationName), loop, delay);
		}

		/// <summary>
		/// A positive delay counts from the start of the previous entry; zero or less counts from where the previous
		/// entry completes (the end of its current loop when it loops).
		/// </summary>
		public TrackEntry AddAnimation (int trackIndex, Animation animation, bool loop, float delay) {
			TrackEntry last = GetCurrent(trackIndex);
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			if (last == null) {
				entry.Delay = delay;
				SetCurrent(entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			// Counts from the previous entry's completion without subtracting a mix duration; the
			// Spine runtime also takes off the mix time set in AnimationStateData, so its next
			// entry starts that much earlier.
			if (delay <= 0) {
				float duration = last.animation.Duration;
				float completesAt = last.Loop && duration > 0 ? duration * ((int)(last.TrackTime / duration) + 1) : System.Math.Max(duration, last.TrackTime);
				delay += completesAt;
			}
			entry.Delay = delay;
			last.next = entry;
			return entry;
		}

		public void ClearTrack (int trackIndex) {
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			_tracks[trackIndex] = null;
			current.next = null;
			if (End != null) End(current);
		}

		public void ClearTracks () {
			for (int i = 0; i < _tracks.Count; i++) ClearTrack(i);
		}

		/// <summary>
		/// Keyed events and Complete fire here, during Update. The Spine runtime queues them and
		/// fires them when Apply poses a skeleton.
		/// </summary>
		public void Update (float delta) {
			for (int i = 0; i < _tracks.Count; i++) UpdateTrack(i, delta * TimeScale);
		}

		private void SetCurrent (TrackEntry entry) {
			while (_tracks.Count <= entry.TrackIndex) _tracks.Add(null);
			_tracks[entry.TrackIndex] = entry;
			if (Start != null) Start(entry);
		}

		private void UpdateTrack (int trackIndex, float delta) {
			TrackEntry current = GetCurrent(trackIndex);
			while (current != null) {
				float step = delta * current.TimeScale;
				if (current.Delay > 0) {
					if (step < current.Delay) {
						current.Delay -= step;
						return;
					}
					step -= current.Delay;
					current.Delay = 0;
				}
				TrackEntry next = current.next;
				if (next == null || current.TrackTime + step < next.Delay) {
					Advance(current, current.TrackTime + step);
					return;
				}
				float toNext = System.Math.Max(0, next.Delay - current.TrackTime);
				Advance(current, System.Math.Max(current.TrackTime, next.Delay));
				if (GetCurrent(trackIndex) != current || current.next != next) return;
				delta = current.TimeScale > 0 ? (step - toNext) / current.TimeScale : 0;
				// The track switches to the queued entry outright, with no crossfade; the Spine
				// runtime mixes into it over the mix duration set in AnimationStateData.
				_tracks[trackIndex] = null;
				if (End != null) End(current);
				if (GetCurrent(trackIndex) != null) return;
				next.Delay = 0;
				SetCurrent(next);
				if (GetCurrent(trackIndex) != next) return;
				current = next;
			}
		}

		private void Advance (TrackEntry entry, float to) {
			float from = entry.TrackTime;
			entry.TrackTime = to;
			float duration = entry.animation.Duration;
			bool loops = entry.Loop && duration > 0;
			for (int cycle = loops ? (int)(from / duration) : 0, last = loops ? (int)(to / duration) : 0; cycle <= last; cycle++) {
				foreach (Spine.Event e in entry.animation.Events) {
					float at = cycle * duration + e.Time;
					if (at < from || at >= to) continue;
					if (Event != null) Event(entry, e);
					if (GetCurrent(entry.TrackIndex) != entry) return;
				}
			}
			int completions = loops ? (int)(to / duration) : (to >= duration ? 1 : 0);
			while (entry.completions < completions) {
				entry.completions++;
				if (Complete != null) Complete(entry);
				if (GetCurrent(entry.TrackIndex) != entry) return;
			}
		}
	}
}
