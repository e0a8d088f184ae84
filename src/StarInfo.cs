using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// A user's stars. Base is the count held (saved as "base"), StarSpent every star spent so far,
/// and ReduceCount the spent stars not yet turned into the gift at GiftIndex of the gift list.
/// </summary>
public class StarInfo
{
    private UserModel _user;
    private int _base;
    private int _starSpent;
    private int _reduceCount;
    private int _giftIndex;

    public StarInfo(UserModel user)
    {
        _user = user;
    }

    public int Base
    {
        get { return _base; }
        set
        {
            _base = value;
            OnChanged(false);
        }
    }

    public int Star
    {
        get { return _base; }
    }

    public int StarSpent
    {
        get { return _starSpent; }
    }

    public int ReduceCount
    {
        get { return _reduceCount; }
    }

    public int GiftIndex
    {
        get { return _giftIndex; }
        set
        {
            _giftIndex = value;
            OnChanged();
        }
    }

    public void AddStar(int num, TrackGotSource trackSource)
    {
        _base += num;
        if (_user.CurrUser)
        {
            Tracker.Instance.TrackGotProp(UserModel.GetSystemId(SysteItemType.Star), num, trackSource, Star);
        }
        OnChanged();
    }

    public void ReduceStar(int num, UseStarSourceType source)
    {
        _base -= num;
        _starSpent += num;
        _reduceCount += num;
        if (_user.CurrUser)
        {
            Tracker.Instance.TrackUseProp(UserModel.GetSystemId(SysteItemType.Star), Star);
        }
        OnChanged();
    }

    /// <summary>
    /// The current gift takes star of the spent stars, and the next gift of the list comes up.
    /// </summary>
    public void GetGift(int star)
    {
        _reduceCount = System.Math.Max(0, _reduceCount - star);
        _giftIndex++;
        OnChanged();
    }

    public void Reset()
    {
        _base = 0;
        _starSpent = 0;
        _reduceCount = 0;
        _giftIndex = 0;
        OnChanged(false);
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        _base = curJson.GetInt("base", 0);
        _starSpent = curJson.GetInt("starSpent", 0);
        _reduceCount = curJson.GetInt("reduceCount", 0);
        _giftIndex = curJson.GetInt("giftIndex", 0);
        OnChanged(false);
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject curJson = MTJSONObject.CreateDict();
        curJson.Set("base", _base);
        curJson.Set("starSpent", _starSpent);
        curJson.Set("reduceCount", _reduceCount);
        curJson.Set("giftIndex", _giftIndex);
        return curJson;
    }

    private void OnChanged(bool markDirty = true)
    {
        if (_user.CurrUser)
        {
            if (markDirty)
            {
                GameManager.Instance.MarkUserDataSyncIsDirty();
            }
            ModelBinder.OnPropChanged(ModelPropKey.UserStar.ToString(), _base);
        }
    }
}
