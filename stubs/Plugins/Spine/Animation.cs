// Stand-in for Spine's Animation: a name, a duration and the events keyed on its timeline.
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		public readonly string name;
		private readonly float _duration;
		private readonly List<Event> _events;

		public Animation (string name, float duration, params Event[] events) {
			this.name = name;
			_duration = duration;
			_events = new List<Event>(events);
			_events.Sort((a, b) => a.Time.CompareTo(b.Time));
		}

		public string Name { get { return name; } }
		public float Duration { get { return _duration; } }
		internal List<Event> Events { get { return _events; } }

		public override string ToString () {
			return name;
		}
	}
}
