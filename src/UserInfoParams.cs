/*
 * Set of visibility flags for the user info bar items and their plus buttons, handed to
 * UserInfo.Show and Hide.
 */
using UnityEngine;

[System.Serializable]
public class UserInfoParams
{
    public bool showHeart;
    public bool showHeartPlus;
    public bool showGold;
    public bool showGoldPlus;
    public bool showStar;

    public UserInfoParams(bool showHeart_, bool showHeartPlus_, bool showGold_, bool showGoldPlus_, bool showStar_)
    {
        showHeart = showHeart_;
        showHeartPlus = showHeartPlus_;
        showGold = showGold_;
        showGoldPlus = showGoldPlus_;
        showStar = showStar_;
    }

    public bool IsActive()
    {
        // Plus flags don't count: (false, true, false, true, false) is inactive.
        return showHeart || showGold || showStar;
    }

    public override string ToString()
    {
        return string.Format("[UserInfoParams]showHeart = {0}, showHeartPlus = {1}, showGold = {2}, showGoldPlus = {3}, showStar = {4}",
            showHeart, showHeartPlus, showGold, showGoldPlus, showStar);
    }
}
