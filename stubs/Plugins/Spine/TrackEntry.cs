// Stand-in for Spine's TrackEntry: one animation played on a track, with its time, loop flag, delay and the entry queued after it.
using System;

namespace Spine {
	public class TrackEntry {
		public readonly Animation animation;
		private readonly int _trackIndex;
		private readonly bool _loop;
		internal TrackEntry next;
		internal int completions;

		public float Delay;
		public float TrackTime;
		public float TimeScale = 1;

		internal TrackEntry (int trackIndex, Animation animation, bool loop) {
			_trackIndex = trackIndex;
			this.animation = animation;
			_loop = loop;
		}

		public Animation Animation { get { return animation; } }
		public int TrackIndex { get { return _trackIndex; } }
		public bool Loop { get { return _loop; } }
		public TrackEntry Next { get { return next; } }

		public float AnimationTime {
			get {
				float duration = animation.Duration;
				if (duration <= 0) return 0;
				return _loop ? TrackTime % duration : Math.Min(TrackTime, duration);
			}
		}

		public override string ToString () {
			return animation.Name;
		}
	}
}
