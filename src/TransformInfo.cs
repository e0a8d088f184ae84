/*
 * While the game plays, an enabled TransformInfo is registered with TransformInfoManager and
 * removed again on disable. On enable it hands its transform to the landscape or portrait property
 * set that matches the current orientation. SetTransformBaseScreen does the same for an
 * orientation given by the caller. In the editor the isPlaying checks skip all of this.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Transform))]
public class TransformInfo : MonoBehaviour
{
	public TransformProperties propertiesPortrait = new TransformProperties();
	public TransformProperties propertiesLandscape =new TransformProperties();

	private void OnEnable ()
	{
		if (Application.isPlaying) {
			TransformInfoManager.instance.Add (this);
			if (DeviceOrientationInfo.instance.isLandscape) {
				propertiesLandscape.SetTransformBaseProperties (transform);
			} else {
				propertiesPortrait.SetTransformBaseProperties (transform);
			}
		}
	}

	private void OnDisable ()
	{
		if (Application.isPlaying) {
			TransformInfoManager.instance.Remove (this);
		}
	}

	public void SetTransformBaseScreen (bool isLand)
	{
		if (isLand) {
			propertiesLandscape.SetTransformBaseProperties (transform);
		} else {
			propertiesPortrait.SetTransformBaseProperties (transform);
		}
	}
}
