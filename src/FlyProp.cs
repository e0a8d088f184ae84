/*
 * Describes a reward item to animate flying to its UI target and starts that flight. Both Fly
 * overloads replace item with a new SystemAwardItem built from it, set targetScale to 0.1 for any
 * type other than diamond, energy, unlimited energy and star, then pass this component to
 * FlyPropsManager.current, the first overload with completion callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

using QuabeRex;

public class FlyProp : MonoBehaviour {
    public SystemAwardItem item = null;
    public float customFlyTime;
    public string customCurve = string.Empty;
    public Text labelCoinReward;
    public Vector2 targetScale = Vector2.one;

    public void Fly(System.Action flyItemGenerateOver, System.Action flyOver = null)
    {
        item = new SystemAwardItem(item);
        if (item.type != SysteItemType.Diamond &&
            item.type != SysteItemType.Energy && 
            item.type != SysteItemType.UnlimitEnergy &&
            item.type != SysteItemType.Star)
        {
            targetScale = Vector2.one * 0.1f;
        }
        
        FlyPropsManager.current.Fly(this, flyItemGenerateOver, flyOver);
    }

    public void Fly()
    {
        item = new SystemAwardItem(item);
        if (item.type != SysteItemType.Diamond &&
            item.type != SysteItemType.Energy &&
            item.type != SysteItemType.UnlimitEnergy &&
            item.type != SysteItemType.Star)
        {
            targetScale = Vector2.one * 0.1f;
        }
        FlyPropsManager.current.Fly(this, null, null);
    }
}
