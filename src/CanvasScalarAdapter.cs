/*
 * Keeps a CanvasScaler's reference resolution matched to device orientation. In play mode it
 * subscribes to the shared orientation event in Awake, applies the current orientation at once,
 * and unsubscribes on destroy. Each change only swaps the two axes and never rescales them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attached this to canvas which has a scalar component.
/// When canvas orientation change we need to change the canvasscalar reference resoluiton
/// </summary>
[ExecuteInEditMode()]
[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalarAdapter : MonoBehaviour
{
    private CanvasScaler canvasScaler;
    private void Awake()
    {
        canvasScaler = GetComponent<CanvasScaler>();

        if (Application.isPlaying)
        {
            DeviceOrientationInfo.instance.orientationChanged.AddListener(OrientationChanged);
            // Applied immediately so the canvas is already correct before the first orientation
            // event arrives.
            OrientationChanged(DeviceOrientationInfo.instance.isLandscape);
        }
    }

    private void OnDestroy()
    {
        if (Application.isPlaying)
        {
            DeviceOrientationInfo.instance.orientationChanged.RemoveListener(OrientationChanged);
        }
    }

    private void OrientationChanged(bool isLandscape)
    {
        float curWidth = canvasScaler.referenceResolution.x;
        float curHeight = canvasScaler.referenceResolution.y;
        // Sorting the axes gives the same result whichever order is stored: for 1080x1920,
        // landscape gives 1920x1080 and portrait gives 1080x1920.
        float max = Mathf.Max(curWidth, curHeight);
        float min = Mathf.Min(curWidth, curHeight);
        if (isLandscape)
        {
            canvasScaler.referenceResolution = new Vector2(max, min);
        }
        else
        {
            canvasScaler.referenceResolution = new Vector2(min, max);
        }
    }

}
