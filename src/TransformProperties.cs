/*
 * Serializable snapshot of a transform's layout. Capture reads either the RectTransform anchoring
 * set or the plain position, scale and rotation, and apply writes the same set back. CopyTo copies
 * every field, and SwitchTransformProperties swaps two snapshots.
 */
using UnityEngine;

[System.Serializable]
public class TransformProperties
{
	public Vector2 pivot;
	public Vector2 anchorMin;
	public Vector2 anchorMax;
	public Vector3 localScale;
	public Vector2 sizeDelta;
	public Vector2 anchoredPosition;
	public Vector3 anchoredPosition3D;
	public Quaternion localRotation;
	public Vector3 localPosition;

	public void SetPropertiesBaseTransform(Transform trans){
		// The RectTransform path skips localPosition, and the plain path leaves the rect fields
		// untouched, so a snapshot applied to the other kind of transform uses stale or default
		// values.
		if(trans is RectTransform){
			RectTransform rt = trans as RectTransform;
			pivot = rt.pivot;
			anchorMin = rt.anchorMin;
			anchorMax = rt.anchorMax;
			localScale = rt.localScale;
			localRotation = rt.localRotation;
			sizeDelta = rt.sizeDelta;
			anchoredPosition = rt.anchoredPosition;
			anchoredPosition3D = rt.anchoredPosition3D;
		}
		else{
			localPosition = trans.localPosition;
			localScale = trans.localScale;
			localRotation = trans.localRotation;
		}
	}

	public void SetTransformBaseProperties(Transform trans){
		if(trans is RectTransform){
			RectTransform rt = trans as RectTransform;
			rt.pivot = pivot;
			rt.anchorMin = anchorMin;
			rt.anchorMax = anchorMax;
			rt.localScale = localScale;
			rt.localRotation = localRotation;
			rt.sizeDelta = sizeDelta;
			rt.anchoredPosition = anchoredPosition;
			// Assigned after anchoredPosition, so its x and y win and its z is also applied.
			rt.anchoredPosition3D = anchoredPosition3D;
		}
		else{
			trans.localPosition = localPosition;
			trans.localScale = localScale;
			trans.localRotation = localRotation;
		}
	}

	/// <summary>
	/// Copies all nine fields, whichever capture path filled them.
	/// </summary>
	public void CopyTo(TransformProperties to){
		to.pivot = pivot;
		to.anchorMin = anchorMin;
		to.anchorMax = anchorMax;
		to.localScale = localScale;
		to.sizeDelta = sizeDelta;
		to.anchoredPosition = anchoredPosition;
		to.anchoredPosition3D = anchoredPosition3D;
		to.localRotation = localRotation;
		to.localPosition = localPosition;
	}

	public void SwitchTransformProperties(TransformProperties switchTrans){
		// The swap uses a temporary copy: this goes to temp, the other goes to this, and temp goes
		// to the other.
		TransformProperties temp = new TransformProperties();
		CopyTo (temp);
		switchTrans.CopyTo (this);
		temp.CopyTo (switchTrans);
	}
}
