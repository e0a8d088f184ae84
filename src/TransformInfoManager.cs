/*
 * Lazily created singleton around a static list of TransformInfo entries. On every device
 * orientation change, it tells each registered entry to apply its layout for the new orientation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TransformInfoManager
{
	static TransformInfoManager _instance;

	public static TransformInfoManager instance {
		get {
			if (_instance == null) {
				_instance = new TransformInfoManager();
				// The orientation listener is attached only on first access, so entries added
				// through instance are always covered. The list is static and outlives the
				// instance.
				DeviceOrientationInfo.instance.orientationChanged.AddListener (OrientationChanged);
			}
			return _instance;
		}
	}

	private static LinkedList<TransformInfo> allCachedTransform = new LinkedList<TransformInfo> ();

	static void OrientationChanged (bool isLandscape)
	{
		foreach (var item in allCachedTransform) {
			item.SetTransformBaseScreen (isLandscape);
		}
	}

	public void Add(TransformInfo trans){
		allCachedTransform.AddLast (trans);
	}

	public void Remove(TransformInfo trans){
		// LinkedList.Remove drops the first matching entry and does nothing if the entry is
		// absent.
		allCachedTransform.Remove (trans);
	}
}
