using UnityEngine;

/// <summary>
/// The view of a bubble nozzle beside the board. Masking by the grid applies to the pooled art under it.
/// </summary>
public class OutBubbleNozzle : MonoBehaviour
{
    private OutBubbleNozzleModel _model;

    private bool _isGridMasked;

    private GameObject _pooledObj;

    public OutBubbleNozzleModel model
    {
        get { return _model; }
        set { _model = value; }
    }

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
