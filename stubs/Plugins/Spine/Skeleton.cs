// Stand-in for Spine's Skeleton: keeps its data, alpha and skin's name; posing has nothing to draw here.
namespace Spine {
	public class Skeleton {
		private readonly SkeletonData _data;

		public float A = 1;

		public Skeleton (SkeletonData data) {
			_data = data;
		}

		public SkeletonData Data { get { return _data; } }

		public string SkinName { get; private set; }

		public void SetSkin (string skinName) {
			SkinName = skinName;
		}

		public void SetToSetupPose () {
		}

		public void PoseWithAnimation (string animationName, float time, bool loop = false) {
			PoseWithAnimation(_data.FindAnimation(animationName), time, loop);
		}

		public void PoseWithAnimation (Animation animation, float time, bool loop = false) {
		}
	}
}
