/*
 * Stores two pieces of state for the player rating prompt: a counter and a flag for triggering on
 * task completion. Both can be reset and are kept across sessions as JSON. Missing keys load as 0
 * and false.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
public class PlayerRateStatus
{

    #region fields

    //记录弹出时间
    private int _times=0;
    /// <summary>
    /// Set by callers through TriggerOnAnyTaskFinished. This class only stores, resets and persists
    /// it.
    /// </summary>
    private bool _triggedOnAnyTaskFinished;
    #endregion

    #region properties

    public int Times
    {
        get { return _times; }
        set { _times = value; }
    }

    public bool TriggerOnAnyTaskFinished
    {
        get { return _triggedOnAnyTaskFinished; }
        set { _triggedOnAnyTaskFinished = value; }
    }

	#endregion

	#region ctor
	public PlayerRateStatus()
    {

    }
    #endregion

	#region methods

    public void Reset()
    {
        _times = 0;
        _triggedOnAnyTaskFinished = false;
    }
    #endregion

    #region interface implementation

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // The JSON keys here must match those written by SerializeToJson.
        _times = curJson.GetInt("playerRateTimes", 0);
        _triggedOnAnyTaskFinished = curJson.GetBool("triggerOnTask", false);
	}

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject result = MTJSONObject.CreateDict();
        result.Set("playerRateTimes", _times);
        result.Set("triggerOnTask", _triggedOnAnyTaskFinished);
        return result;
    }
    #endregion
}
