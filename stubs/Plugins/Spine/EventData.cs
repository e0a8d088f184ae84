// Stand-in for Spine's EventData: the name of an event keyed in a skeleton's animations.
namespace Spine {
	public class EventData {
		private readonly string _name;

		public EventData (string name) {
			_name = name;
		}

		public string Name { get { return _name; } }

		public override string ToString () {
			return _name;
		}
	}
}
