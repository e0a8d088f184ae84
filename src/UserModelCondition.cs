/*
 * Base user condition: passes for any non-null user, and subclasses check this before their own
 * test.
 */
using UnityEngine;
using CinemaDirector;

public class UserModelCondition : MonoBehaviour
{
    public virtual bool IsSatisfy(UserModel user)
    {
        if (user == null)
            return false;
        return true;
    }
}
