/*
 * Collects every UserModelCondition and CutsceneCondition on the same GameObject at Awake. They
 * count as satisfied only when all of them pass, with the check stopping at the first failure;
 * with none attached, IsSatisfy returns true.
 */
using UnityEngine;

public class ConditionListener : MonoBehaviour
{
    UserModelCondition[] _userConditions;
    CutsceneCondition[] _cutsceneConditions;

    void Awake()
    {
        _userConditions = GetComponents<UserModelCondition>();
        _cutsceneConditions = GetComponents<CutsceneCondition>();
    }

    public bool IsSatisfy(UserModel user)
    {
        foreach (var condition in _userConditions)
        {
            if (!condition.IsSatisfy(user))
                return false;
        }

        foreach (var condition in _cutsceneConditions)
        {
            if (!condition.IsSatisfy())
                return false;
        }

        return true;
    }
}
