// Stand-in for Spine-Unity's SkeletonRenderer: owns the Skeleton and applies initialSkinName when initialized; drawing does nothing here.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonRenderer : MonoBehaviour {
		public string initialSkinName;
		public Skeleton skeleton;

		public Skeleton Skeleton {
			get {
				Initialize(false);
				return skeleton;
			}
		}

		public virtual void Awake () {
			Initialize(false);
		}

		public virtual void Initialize (bool overwrite) {
			if (skeleton != null && !overwrite) return;
			skeleton = new Skeleton(skeleton != null ? skeleton.Data : new SkeletonData());
			if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
		}

		public virtual void LateUpdate () {
		}
	}
}
