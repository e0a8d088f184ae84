// Stand-in for Spine-Unity's SkeletonDataAsset: the skeleton data that the skeletons made from it share. No skeleton files exist here, so content describes in code the animations whose events the scripts wait for.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		private readonly SkeletonData _data = new SkeletonData();

		public SkeletonData GetSkeletonData (bool quiet) {
			return _data;
		}
	}
}
