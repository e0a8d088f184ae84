/*
 * Stacks MapButtonEntry items vertically in list order, each placed below the summed heights of
 * those before it, and slides them in or out with staggered delays. Items are visible only while
 * the hop env status is Normal and no UIBoxOverlay box is present. Awake reads this state and
 * subscribes to both change events, and OnDestroy unsubscribes. When the state flips, every listed
 * item is shown or hidden. The OnItem methods take one item and update the list, its stagger delay
 * and the Y targets of the others.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;

public class MapButtonEntryContainer : MonoBehaviour
{
    public bool debug = false;

    public float poxXInScreen = 0f;
    public float posXOutScreen = -350f;

    public AnimationCurve inCurveAction;
    public AnimationCurve outCurveAction;
    public AnimationCurve upCurveAction;

    /// <summary>
    /// List order is stacking order, since GetY sums the heights of the items ahead of an item.
    /// </summary>
    LinkedList<MapButtonEntry> items = new LinkedList<MapButtonEntry>();

    /// <summary>
    /// Seconds between consecutive slide-ins, or between consecutive slide-outs, in a burst.
    /// </summary>
    public float gapTime = 0.07f;
    /// <summary>
    /// Realtime stamps at which the next hide or show may start. The initial -1 means the first
    /// call gets no delay.
    /// </summary>
    private float nextHideTime = -1;
    private float nextShowTime = -1;

    bool _show;

    void Awake()
    {
        _show = (HopEnvController.Current.Status == HopEnvStatus.Normal) && !UIBoxOverlay.HasBox();
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateView);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateView);
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        UpdateView();
    }

    void UpdateView()
    {
        bool tempShow = (HopEnvController.Current.Status == HopEnvStatus.Normal) && !UIBoxOverlay.HasBox();
        if (tempShow != _show)
        {
            _show = tempShow;
            if (_show)
                ShowAll();
            else
                HideAll();
        }
    }

    /// <summary>
    /// While hidden, items are only queued at the end, without duplicates, for ShowAll to show
    /// later. While shown they slide in at once.
    /// </summary>
    public void OnItemShow(MapButtonEntry item)
    {
        if (_show)
        {
            OnItemForceShow(item);
        }
        else
        {
            if (items.Contains(item))
                return;
            items.AddLast(item);
        }
    }

    /// <summary>
    /// Only takes effect while hidden. It then retargets every item's Y, since all positions below
    /// the first shift.
    /// </summary>
    public void SetAsFirstItem(MapButtonEntry item)
    {
        if (_show)
            return;

        if (!items.Contains(item))
        {
            items.AddFirst(item);
        }
        else
        {
            items.Remove(item);
            items.AddFirst(item);
        }

        foreach (MapButtonEntry i in items)
        {
            i.SetMoveTargetY(GetY(i));
        }
    }

    public void OnItemForceShow(MapButtonEntry item)
    {
        if (!items.Contains(item))
        {
            items.AddLast(item);
        }

        float delayTime = 0;
        // Three calls in one frame with gapTime 0.07 get delays 0, 0.07 and 0.14, because each
        // call pushes nextShowTime gapTime past its own start. Realtime is used, so timeScale does
        // not stretch the gap.
        if (Time.realtimeSinceStartup < nextShowTime)
        {
            delayTime = nextShowTime - Time.realtimeSinceStartup;
        }
        else
        {
            delayTime = 0;
        }

        nextShowTime = Time.realtimeSinceStartup + delayTime + gapTime;

        item.SetMoveTargetY(GetY(item));
        item.delayTime = delayTime;
        item.SetState(MapButtonEntry.State.SlideIn);
    }

    /// <summary>
    /// Offsets are negative going down. With heights 100 and 80, the first item is at 0, the second
    /// at -100, and a third at -180. An item not in the list gets minus the total height.
    /// </summary>
    public float GetY(MapButtonEntry item)
    {
        float h = 0;
        foreach (MapButtonEntry i in items)
        {
            if (item == i)
            {
                return h;
            }

            h -= i.GetHeigth();
        }

        return h;
    }

    /// <summary>
    /// Uses the same staggering as showing, but on its own clock. The list and the item's state are
    /// left unchanged.
    /// </summary>
    public void OnItemSlideOut(MapButtonEntry item)
    {
        float delayTime = 0;
        if (Time.realtimeSinceStartup < nextHideTime)
        {
            delayTime = nextHideTime - Time.realtimeSinceStartup;
        }
        else
        {
            delayTime = 0;
        }

        nextHideTime = Time.realtimeSinceStartup + gapTime + delayTime;
        item.delayTime = delayTime;
    }

    public void OnItemHide(MapButtonEntry item)
    {
        // Items flagged notRemoveFromList keep their slot, so the items below do not shift up.
        if (!item.notRemoveFromList)
        {
            items.Remove(item);
        }

        foreach (MapButtonEntry i in items)
        {
            // Items hiding or sliding out are skipped, so only items that stay visible move up
            // into the freed space.
            if (i.state == MapButtonEntry.State.Hide || i.state == MapButtonEntry.State.SlideOut)
            {
                continue;
            }
            else
            {
                i.SetMoveTargetY(GetY(i));
                i.TryMoveUp();
            }
        }
    }

    public void ShowAll()
    {
        foreach (MapButtonEntry item in items)
        {
            item.Show();
        }
    }

    public void HideAll()
    {
        foreach (MapButtonEntry item in items)
        {
            item.Hide(true);
        }
    }
}
