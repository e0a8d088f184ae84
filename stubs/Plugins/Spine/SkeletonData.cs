// Stand-in for Spine's SkeletonData: the animations of a skeleton. No skeleton files exist here, so an animation
// asked for by name and not described beforehand is made on the spot with DefaultAnimationDuration and no events.
using System.Collections.Generic;

namespace Spine {
	public class SkeletonData {
		public const float DefaultAnimationDuration = 1f;

		private readonly List<Animation> _animations = new List<Animation>();

		public List<Animation> Animations { get { return _animations; } }

		public Animation FindAnimation (string animationName) {
			foreach (Animation animation in _animations)
				if (animation.Name == animationName) return animation;
			Animation made = new Animation(animationName, DefaultAnimationDuration);
			_animations.Add(made);
			return made;
		}
	}
}
