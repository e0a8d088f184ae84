// Stand-in for Spine's Skin: a named skin (no attachments exist without skeleton files).
namespace Spine {
	public class Skin {
		private readonly string _name;

		public Skin (string name) {
			_name = name;
		}

		public string Name { get { return _name; } }
	}
}
