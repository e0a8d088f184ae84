/*
 * Holds one fired animation event: the EventData it came from, the time it was keyed, and int,
 * float and string values that can be set per event. The constructor rejects null data, and
 * ToString reports the data's name.
 */
using System;

namespace Spine {
	public class Event {
		internal readonly EventData data;
		internal readonly float time;
		internal int intValue;
		internal float floatValue;
		internal string stringValue;

		public Event (float time, EventData data) {
			if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
			this.time = time;
			this.data = data;
		}

		/// <summary>The event's setup pose values.</summary>
		public EventData Data { get { return data; } }

		/// <summary>The animation time this event was keyed.</summary>
		public float Time { get { return time; } }
		public int Int { get { return intValue; } set { intValue = value; } }
		public float Float { get { return floatValue; } set { floatValue = value; } }
		public string String { get { return stringValue; } set { stringValue = value; } }

		override public string ToString () {
			return data.Name;
		}
	}
}
