// Stand-in for Spine-Unity's SkeletonAnimation: a SkeletonRenderer whose AnimationState advances each frame by Time.deltaTime x timeScale.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonAnimation : SkeletonRenderer {
		public AnimationState state;
		public bool loop;
		public float timeScale = 1;
		[SerializeField] private string _animationName;

		public AnimationState AnimationState {
			get {
				Initialize(false);
				return state;
			}
		}

		public string AnimationName {
			get {
				TrackEntry entry = AnimationState.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set {
				if (value == AnimationName) return;
				_animationName = value;
				if (string.IsNullOrEmpty(value)) AnimationState.ClearTrack(0);
				else AnimationState.SetAnimation(0, value, loop);
			}
		}

		public override void Initialize (bool overwrite) {
			if (state != null && !overwrite) return;
			base.Initialize(overwrite);
			state = new AnimationState(new AnimationStateData(skeleton.Data));
			if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
		}

		public virtual void Update () {
			Update(Time.deltaTime);
		}

		public virtual void Update (float deltaTime) {
			// Only advances the state's tracks; Spine-Unity's SkeletonAnimation also applies the
			// state to the skeleton, which this stub never poses.
			AnimationState.Update(deltaTime * timeScale);
		}
	}
}
