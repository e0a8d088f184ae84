// Stand-in for Spine-Unity's SkeletonGraphic: a UI graphic owning a Skeleton (of its skeletonDataAsset's data when set) and an AnimationState that advances each frame by Time.deltaTime.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonGraphic : MaskableGraphic {
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public string startingAnimation;
		public bool startingLoop;
		private Skeleton _skeleton;
		private AnimationState _state;

		public Skeleton Skeleton {
			get {
				Initialize(false);
				return _skeleton;
			}
		}

		public SkeletonData SkeletonData { get { return Skeleton.Data; } }

		public AnimationState AnimationState {
			get {
				Initialize(false);
				return _state;
			}
		}

		protected override void Awake () {
			base.Awake();
			Initialize(false);
		}

		public void Initialize (bool overwrite) {
			if (_state != null && !overwrite) return;
			_skeleton = new Skeleton(_skeleton != null ? _skeleton.Data : skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
			if (!string.IsNullOrEmpty(initialSkinName)) _skeleton.SetSkin(initialSkinName);
			_state = new AnimationState(new AnimationStateData(_skeleton.Data));
			if (!string.IsNullOrEmpty(startingAnimation)) _state.SetAnimation(0, startingAnimation, startingLoop);
		}

		public virtual void Update () {
			Update(Time.deltaTime);
		}

		public virtual void Update (float deltaTime) {
			// Only advances the state; Spine-Unity's SkeletonGraphic also applies it to the
			// skeleton and rebuilds its mesh, which LateUpdate leaves undone here.
			AnimationState.Update(deltaTime);
		}

		public virtual void LateUpdate () {
		}
	}
}
