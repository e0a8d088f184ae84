/*
 * Compares the user's star count with num using compareType, the same way the level condition
 * does.
 */
using QuabeRex;
using UnityEngine;
using CinemaDirector;

public class UserModelConditionStar : UserModelCondition
{
    public int num;
    public CompareType compareType;

    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user))
            return false;

        var stat = user.StarInfo.Star;
        // With 12 stars and num 10, NotEqual, Greater and GreaterEqual pass; with exactly 10
        // stars, Equal, LessEqual and GreaterEqual pass.
        if (stat < num)
        {
            return compareType == CompareType.NotEqual || compareType == CompareType.Less || compareType == CompareType.LessEqual;
        }
        else if (stat > num)
        {
            return compareType == CompareType.NotEqual || compareType == CompareType.Greater || compareType == CompareType.GreaterEqual;
        }
        else
        {
            return compareType == CompareType.Equal || compareType == CompareType.LessEqual || compareType == CompareType.GreaterEqual;
        }
    }
}
