/*
 * Applies a sorting order to the Canvas and Renderers of its object and of descendants that have
 * no UISortingOrder of their own. The order is the local _order plus the Order of the nearest
 * UISortingOrderGroup up the parent chain. The group is looked up on Start and on parent change,
 * and is rescanned so that it picks up this component.
 */
using UnityEngine;

public class UISortingOrder : MonoBehaviour
{
   #region Attributes and Variables

    [SerializeField]
    int _order = 0;

    UISortingOrderGroup _group;

    public int Order
    {
        get
        {
            return _order;
        }

        set
        {
            // Setting the same value does nothing; a new value is applied at once.
            if (_order != value)
            {
                _order = value;
                UpdateOrder();
            }
        }
    }
    
    #endregion

    #region Cycles

    void Start()
    {
        UpdateUISortingOrderGroup();
    }
    
    void OnTransformParentChanged() {
        UpdateUISortingOrderGroup();
    }

    #endregion
    
    #region Functions

    void UpdateUISortingOrderGroup() {
        _group = null;

        Transform target = transform;
        while (target != null) {
            // The search starts on this object, so a group on the same object counts.
            _group = target.GetComponent<UISortingOrderGroup>();
            if (_group != null) {
                break;
            }
            target = target.parent;
        }

        if (_group != null) {
            _group.CheckAndUpdateUISortingOrders();
        }

        UpdateOrder();
    }

    void SetOrder(Transform value, int order)
    {
        Canvas canvas = value.GetComponent<Canvas>();
        if (canvas != null) {
            // Copies the root canvas's layer when turning on override, so the canvas stays on the
            // same sorting layer.
            if (!canvas.overrideSorting) {
                canvas.overrideSorting = true;
                canvas.sortingLayerID = canvas.rootCanvas.sortingLayerID;
            }
            canvas.sortingOrder = order;
        }

        Renderer[] renderers = value.GetComponents<Renderer>();
        foreach (Renderer renderer in renderers) {
            renderer.sortingOrder = order;
        }

        Transform child = null;
        for (int i = 0, length = value.childCount; i < length; i++)
        {
            child = value.GetChild(i);
            // A child with its own UISortingOrder is skipped together with its subtree, since it
            // sets its own order.
            if (child.GetComponent<UISortingOrder>() == null)
            {
                SetOrder(child, order);
            }
        }
    }

    public void UpdateOrder() {
        int order = _order;
        if (_group != null) {
            // An _order of 2 under a group with Order 3276 gives 3278.
            order += _group.Order;
        }
        SetOrder(transform, order);
    }

    #endregion
}
