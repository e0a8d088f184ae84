/*
 * Holds the state of one curve-driven flight for a game object: its start position and scale, the
 * offsets to travel, the elapsed and total time, and a callback for when it ends.
 */
using UnityEngine;

public class AnimCurveInfo
{
    public float timeCount;//时间
    public float duration;//时间
    public System.Action endCallBack = null;//回调

    public GameObject curveObj;

    public Vector2 startPos;
    public float distanceX;
    public float distanceY;

    public Vector2 startScale;
    public float scaleX;
    public float scaleY;

    public int rotationZ = 0;

    public string name;


    /// <summary>
    /// The start position is the object's current local position, the start scale is zero, and the
    /// elapsed time and rotation begin at zero.
    /// </summary>
    public AnimCurveInfo(GameObject obj, float dX, float dY, float sX, float sY, float durationTime = 1f)
    {
        name = obj.name;
        curveObj = obj;
        duration = durationTime;

        timeCount = 0;

        startPos = curveObj.transform.localPosition;
        distanceX = dX;
        distanceY = dY;

        startScale = Vector2.zero;
        scaleX = sX;
        scaleY = sY;

        rotationZ = 0;
    }
}
