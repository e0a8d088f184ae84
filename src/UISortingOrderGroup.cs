/*
 * Derives a base sorting order from hierarchy position, so later siblings and their subtrees sort
 * above earlier ones, and pushes it to the UISortingOrder components on this object and below.
 * Each level's 1-based sibling index, capped at length, acts as a digit in base length, weighted
 * down from 32767 starting at the root. Update recomputes only when this object's sibling index or
 * parent changes. length is shared by all groups and only grows; growing it reruns every started
 * group.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISortingOrderGroup : MonoBehaviour
{
    #region Attributes and Variables

    static int sortingMaxOrder = 32767;

    /// <summary>
    /// Shared base for the digit scheme; it starts at 10 and only grows.
    /// </summary>
    static int length = 10;

    static void UpdateLength(int value)
    {
        length = value;

        UISortingOrderGroup[] groups = FindObjectsOfType<UISortingOrderGroup>();

        for (int i = 0; i < groups.Length; i++)
        {
            // Groups that have not started yet compute their order on their first Update.
            if (groups[i]._selfUISortingOrders == null) continue;

            groups[i].UpdateOrder();
        }
    }

    int _order;

    Transform _lastParent;

    UISortingOrder[] _selfUISortingOrders;

    UISortingOrder[] _childrenUISortingOrders;

    int _lastSiblingIndex = -1;

    #endregion

    #region Attributes

    public int Order
    {
        get
        {
            return _order;
        }
    }
    #endregion

    #region Functions

    public void CheckAndUpdateUISortingOrders()
    {
        _selfUISortingOrders = GetComponents<UISortingOrder>();
        _childrenUISortingOrders = GetComponentsInChildren<UISortingOrder>();

        int totalCount = _selfUISortingOrders.Length + _childrenUISortingOrders.Length;

        if (totalCount > length)
        {
            // 12 components set length to 17; the 5 extra leave room before another global
            // recompute.
            UpdateLength(totalCount + 5);
        }
    }

    #endregion

    #region Cycles

    void Start()
    {
        CheckAndUpdateUISortingOrders();
    }

    void Update()
    {
        int siblingIndex = transform.GetSiblingIndex();
		Transform parent = transform.parent;
       	
        // Moving an ancestor does not trigger a recompute here; only this object's own index and
        // parent are watched.
        if (siblingIndex == _lastSiblingIndex && parent == _lastParent) return;

        _lastSiblingIndex = siblingIndex;
        _lastParent = parent;

        UpdateOrder();
    }

    void UpdateOrder()
    {
        int index = 0;
        Transform value = transform;

		List<int> siblingIndexes = new List<int>();
        do
        {
			// The +1 makes the first sibling count as 1 rather than 0.
			index = value.GetSiblingIndex() + 1;

            if (index > length)
            {
                index = length;
            }

            siblingIndexes.Add(index);

            value = value.parent;
        }while (value != null);


        int divider = sortingMaxOrder;
        int order = 0;
        
        for (int i = siblingIndexes.Count - 1; i > -1; i--)
        {
			// With length 10, a group that is child 0 of root sibling 2 gives 3276 * 3 + 327 * 1 =
			// 10155. The divider reaches 0 after five divisions, so only the top four levels
			// affect the order.
			divider /= length;

            order += divider * siblingIndexes[i];
        }
        
        // Components are refreshed only when the computed order actually changes.
        if (_order != order)
        {
            _order = order;
            UpdateUISortingOrders();
        }
    }

    void UpdateUISortingOrders()
    {
        for (int i = 0; i < _selfUISortingOrders.Length; i++)
        {
            _selfUISortingOrders[i].UpdateOrder();
        }

        for (int i = 0; i < _childrenUISortingOrders.Length; i++)
        {
            _childrenUISortingOrders[i].UpdateOrder();
        }
    }

    #endregion
}
