/*
 * Keeps a pooled art object masked or unmasked by the current level's grid mask, applying the
 * stored flag again whenever either the object or the flag is set.
 */
using UnityEngine;

/// <summary>
/// A board view whose pooled art is masked by the grid while isGridMasked is set.
/// </summary>
public class GridMaskedView : MonoBehaviour
{
    private bool _isGridMasked;

    private GameObject _pooledObj;

    public GameObject pooledObj
    {
        get { return _pooledObj; }
        set
        {
            _pooledObj = value;
            ApplyMask();
        }
    }

    public bool isGridMasked
    {
        get { return _isGridMasked; }
        set
        {
            _isGridMasked = value;
            ApplyMask();
        }
    }

    private void ApplyMask()
    {
        // With no object, level or mask, nothing is applied now; the flag is still kept and takes
        // effect at the next set.
        if (_pooledObj == null || LevelController.Current == null || LevelController.Current.gridMask == null)
        {
            return;
        }
        if (_isGridMasked)
        {
            LevelController.Current.gridMask.MaskGameObject(_pooledObj);
        }
        else
        {
            LevelController.Current.gridMask.UnmaskGameObject(_pooledObj);
        }
    }
}
