// Stand-in for Spine's AnimationStateData: the skeleton data an AnimationState plays and its default mix time.
namespace Spine {
	public class AnimationStateData {
		private readonly SkeletonData _skeletonData;

		public float DefaultMix;

		public AnimationStateData (SkeletonData skeletonData) {
			_skeletonData = skeletonData;
		}

		public SkeletonData SkeletonData { get { return _skeletonData; } }
	}
}
