/*
 * Persists the loading screen's chosen background skin and the count of timed skin changes, which
 * LoadingTips.SetLoadingScreenSkin reads and updates, as two JSON keys.
 */
using QuabeRex;
using QuabeRex.Utils;

public class LoadingTipsSkinStatus
{
    private int _skinChangedTimes;
    /// <summary>
    /// -1 means no skin has been chosen yet, which makes the next level load pick one.
    /// </summary>
    private int _skinIndex = -1;

    public LoadingTipsSkinStatus()
    {
    }

    public int SkinIndex
    {
        get { return _skinIndex; }
        set { _skinIndex = value; }
    }

    public int SkinChangedTimes
    {
        get { return _skinChangedTimes; }
        set { _skinChangedTimes = value; }
    }

    public void DeserializeFromJson( MTJSONObject curJson)
    {
        // The current values are passed as the fallbacks for missing keys.
        this._skinIndex = curJson.GetInt("loadingSkinIndex", this._skinIndex);
        this._skinChangedTimes = curJson.GetInt("loadingSkinIndexChangedTimes", this._skinChangedTimes);
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject jObject = MTJSONObject.CreateDict();
        jObject.Set("loadingSkinIndex", _skinIndex);
        jObject.Set("loadingSkinIndexChangedTimes", _skinChangedTimes);
        return jObject;
    }
    
    public void Reset()
    {
        this._skinIndex = -1;
        this._skinChangedTimes = 0;
    }
}
