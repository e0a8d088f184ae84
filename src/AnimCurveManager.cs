/*
 * Loads a fixed set of named curve templates as child objects at startup and passes flight
 * requests to them by name. Awake fills the table and publishes the instance through Current, and
 * OnDestroy clears it, so callers need an awake manager before calling CurveFlyTo.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimCurveManager : MonoBehaviour
{
    //飞行曲线
    Dictionary<string, AnimCurveTemplate> animCurves;

    /// <summary>
    /// Only the last instance to run Awake is kept, so a second manager replaces the first.
    /// </summary>
    static AnimCurveManager current;
    public static AnimCurveManager Current
    {
        get { return current; }
    }

    void Awake()
    {
        current = this;

        animCurves = new Dictionary<string, AnimCurveTemplate>();

        RegisterAnimCurveTemplate("ItemFlyCurve1");
        RegisterAnimCurveTemplate("ItemFlyCurve2");
        RegisterAnimCurveTemplate("CollectionFlyCurve");
        RegisterAnimCurveTemplate("CollectionFlyCurve1");
        RegisterAnimCurveTemplate("ThrowFlyCurve");
        RegisterAnimCurveTemplate("starFlyCurve");//五角星
        RegisterAnimCurveTemplate("Plus5FlyCurve");//+5分
        RegisterAnimCurveTemplate("GoldFlyCurve");//金币通过这个飞
        RegisterAnimCurveTemplate("GoldFlyCurve1");//彩球
        RegisterAnimCurveTemplate("PopcornFlyCurve");//爆米花
        RegisterAnimCurveTemplate("MusicBalloonFlyCurve");//乐符气球
        RegisterAnimCurveTemplate("ChandelierFlyCurve");//水晶大灯
        RegisterAnimCurveTemplate("CandlelabraCurue");//木头烛台
    }

    void OnDestroy()
    {
        current = null;
    }

    /// <summary>
    /// Instantiates the prefab at "Popup/" plus the name, parents it under this manager and stores
    /// its template component under that name; registering the same name twice makes Dictionary.Add
    /// throw.
    /// </summary>
    void RegisterAnimCurveTemplate(string curveName)
    {
        string dir = "Popup/";
        var item = AssetUtility.InstantiatePrefab(dir + curveName, true, true);
        item.transform.SetParent(transform);
        AnimCurveTemplate curve = item.GetComponent<AnimCurveTemplate>();
        animCurves.Add(curveName, curve);
    }

    public void CurveFlyTo(AnimCurveInfo info, string curveName)
    {
        AnimCurveTemplate curve;
        if (animCurves.TryGetValue(curveName, out curve))
        {
            curve.AddInfo(info);
        }
        else
        {
            // An unknown name is logged and the info goes to no template.
            MTDebug.LogError("cantFind " + curveName);
        }
    }
}
