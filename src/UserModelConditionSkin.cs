/*
 * Checks one skin of the item named by id against status. Current needs index to be the selected
 * skin, Own needs that skin owned, Unlock needs it not locked, and any other status needs it
 * locked.
 */
using QuabeRex;
using UnityEngine;
using CinemaDirector;

public class UserModelConditionSkin : UserModelCondition
{
    public string id;
    public int index;
    public SkinStatusType status;

    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user))
            return false;
        var skinStatus = user.GetSkinStatus(id);
        if (status == SkinStatusType.Current)
            return skinStatus.CurrSkin == index;
        else if (status == SkinStatusType.Own)
            return skinStatus.IsOwnSkin(index);
        else if (status == SkinStatusType.Unlock)
            return !user.IsLockSkin(id, index);
        else
            return  user.IsLockSkin(id, index);
    }
}
