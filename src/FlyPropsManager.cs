using System;
using System.Collections;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;

/// <summary>
/// Flies copies of an award's icon (one per unit, at most MAX_FLY_COUNT) from the icon to the
/// counter in the user bar that the award adds to, one every FLY_INTERVAL seconds, in the UI's
/// Effect layer, so they outlive the box that shows the icon. Other awards
/// shrink to the prop's targetScale where they are. flyItemGenerateOver is called once the last
/// copy has set off, flyOver once it has arrived.
/// </summary>
public class FlyPropsManager : Singleton<FlyPropsManager>
{
    private const int MAX_FLY_COUNT = 5;
    private const float FLY_INTERVAL = 0.1f;
    private const float FLY_TIME = 0.8f;

    public static FlyPropsManager current
    {
        get { return Instance; }
    }

    public void Fly(FlyProp prop, Action flyItemGenerateOver, Action flyOver)
    {
        StartCoroutine(DoFly(prop, flyItemGenerateOver, flyOver));
    }

    private IEnumerator DoFly(FlyProp prop, Action flyItemGenerateOver, Action flyOver)
    {
        SysteItemType type = prop.item.type;
        Vector3 from = prop.transform.position;
        Vector3 to = GetTargetPos(type, from);
        Vector3 scale = new Vector3(prop.targetScale.x, prop.targetScale.y, 1f);
        float flyTime = prop.customFlyTime > 0f ? prop.customFlyTime : FLY_TIME;
        int count = Mathf.Clamp(prop.item.num, 1, MAX_FLY_COUNT);
        int arrived = 0;
        Transform holder = UIManager.Instance.GetHolderByType(UIHolderType.Effect);
        GameObject template = Instantiate(prop.gameObject, holder);
        template.SetActive(false);
        for (int i = 0; i < count; i++)
        {
            GameObject copy = Instantiate(template, holder);
            copy.SetActive(true);
            copy.transform.position = from;
            copy.RunActions(new MTSpawn(new MTMoveTo(flyTime, to, true), new MTScaleTo(flyTime, scale)), new MTCallFunc(() =>
            {
                OnArrived(type);
                Destroy(copy);
                if (++arrived == count && flyOver != null)
                {
                    flyOver();
                }
            }));
            if (i < count - 1)
            {
                yield return new WaitForSeconds(FLY_INTERVAL);
            }
        }
        Destroy(template);
        if (flyItemGenerateOver != null)
        {
            flyItemGenerateOver();
        }
    }

    private Vector3 GetTargetPos(SysteItemType type, Vector3 from)
    {
        UserInfo userInfo = UserInfo.Current;
        if (userInfo == null)
        {
            return from;
        }
        switch (type)
        {
            case SysteItemType.Diamond:
                return userInfo.GetGoldViewPos();
            case SysteItemType.Energy:
                return userInfo.GetEnergyViewPos();
            case SysteItemType.UnlimitEnergy:
                return userInfo.GetUnlimitedEnergyViewPos();
            case SysteItemType.Star:
                return userInfo.GetStarViewPos();
            default:
                return from;
        }
    }

    private void OnArrived(SysteItemType type)
    {
        UserInfo userInfo = UserInfo.Current;
        if (userInfo == null)
        {
            return;
        }
        if (type == SysteItemType.Diamond)
        {
            userInfo.goldPropertyView.PlayArrivedAni();
        }
        else if (type == SysteItemType.Star)
        {
            userInfo.starPropertyView.PlayArrivedAni();
        }
    }
}
