/*
 * Compares the user's highest level with a configured level using compareType.
 */
using QuabeRex;
using UnityEngine;
using CinemaDirector;

public class UserModelConditionLevel : UserModelCondition
{
    public int level;
    public CompareType compareType;

    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user))
            return false;

        // Each branch lists the comparison types that hold for its outcome. With CurrMaxLevel 5
        // and level 8, only NotEqual, Less and LessEqual pass; Equal passes only at exactly 8.
        if (user.CurrMaxLevel < level)
        {
            return compareType == CompareType.NotEqual || compareType == CompareType.Less || compareType == CompareType.LessEqual;
        }
        else if (user.CurrMaxLevel > level)
        {
            return compareType == CompareType.NotEqual || compareType == CompareType.Greater || compareType == CompareType.GreaterEqual;
        }
        else
        {
            return compareType == CompareType.Equal || compareType == CompareType.LessEqual || compareType == CompareType.GreaterEqual;
        }
    }
}
