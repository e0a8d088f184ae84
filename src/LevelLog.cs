/*
 * Per-level play record: counters that gameplay code fills in, plus a tally of props used, keyed
 * by system id strings. SerializeToJson writes each counter under its own name, writes the combo
 * counts as continuousElim0 through continuousElim9, and nests the prop tally under usedProps.
 * DeserializeToJson reads the same keys back and keeps the current value as the default for any
 * key that is absent. It then replaces the prop tally wholesale with the entries found in the
 * json.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class LevelLog
{
	public LevelLogResult result;
	public int level;
	public int seedId;
	public int shuffleCount;
	public int initMoves;
	public int currMoves;
	public int numProps;
	public string targetInfo = string.Empty;
	public int challengeCount;
	public int coinObtained;

	/// <summary>
	/// Its length fixes how many continuousElimN keys are written and read; changing it changes the
	/// json layout both ways.
	/// </summary>
	public int[] continuousElim = new int[10];
	public long timePassed;
	public int bombRound;

	public int failedOperation;

	public int bombExplode;
	private int _bombCreated;

	public int bombCreated
	{
		get
		{
			return _bombCreated;
		}
		set
		{
			_bombCreated = value;
		}
	}

	private int _addFiveStep;

	public int addFiveStep
	{
		get
		{
			return _addFiveStep;
		}
		set
		{
			_addFiveStep = value;
		}
	}

	public int moveStepLeft;
	public int failedCount;
	/// <summary>
	/// Keys come from UserModel.GetSystemId, so regular props and start props live under different
	/// ids even when their enum values match.
	/// </summary>
	private Dictionary<string, int> usedProps = new Dictionary<string, int>();

	public LevelLog()
	{
		for (int i = 0; i < continuousElim.Length; i++)
		{
			continuousElim[i] = 0;
		}
	}

	/// <summary>
	/// Looks only under the regular prop id, so start props recorded by AddStartPropUsed never
	/// count here.
	/// </summary>
	public bool HasUsedCertainProp(PropsType type)
	{
		return usedProps.ContainsKey(UserModel.GetSystemId(SysteItemType.Prop, type));
	}

	public void AddStartPropUsed(StartPropType type, int num = 1)
	{
		// A None start prop leaves both the tally and numProps untouched.
		if (type == StartPropType.None) return;//StartPropType为NONE的道具不允许使用
		string id = UserModel.GetSystemId(SysteItemType.StartProp, type);
		if (usedProps.ContainsKey(id))
		{
			usedProps[id] = usedProps[id] + num;
		}
		else
		{
			usedProps.Add(id, num);
		}
		// numProps rises by one per call whatever num is, while the tally rises by num: two calls
		// with num 3 give a tally of 6 and numProps 2.
		numProps++;
	}

	public void AddPropUsed(PropsType type, int num = 1)
	{
		string id = UserModel.GetSystemId(SysteItemType.Prop, type);
		if (usedProps.ContainsKey(id))
		{
			usedProps[id] = usedProps[id] + num;
		}
		else
		{
			usedProps.Add(id, num);
		}
		numProps++;
	}

	public MTJSONObject SerializeToJson()
	{
		MTJSONObject jsonLevelLog = MTJSONObject.CreateDict();
		jsonLevelLog.Set("level", level);
		jsonLevelLog.Set("seedId", seedId);
		jsonLevelLog.Set("result", (int)result);
		jsonLevelLog.Set("shuffleCount", shuffleCount);
		jsonLevelLog.Set("addFiveStep", addFiveStep);
		jsonLevelLog.Set("initMoves", initMoves);
		jsonLevelLog.Set("currMoves", currMoves);
		jsonLevelLog.Set("moveStepLeft", moveStepLeft);
		jsonLevelLog.Set("targetInfo", targetInfo);
		jsonLevelLog.Set("bombCreated", _bombCreated);
		jsonLevelLog.Set("numProps", numProps);
		jsonLevelLog.Set("challengeCount", challengeCount);
		jsonLevelLog.Set("coinObtained", coinObtained);
		jsonLevelLog.Set("timePassed", timePassed);
		jsonLevelLog.Set("bombRound", bombRound);
		jsonLevelLog.Set("numProps", numProps);
		jsonLevelLog.Set("failedOperation", failedOperation);

		for (int i = 0; i < continuousElim.Length; i++)
		{
			jsonLevelLog.Set("continuousElim" + i, continuousElim[i]);
		}

		MTJSONObject jsonUsedProps = MTJSONObject.CreateDict();
		foreach (KeyValuePair<string, int> pair in usedProps)
		{
			jsonUsedProps.Set("" + pair.Key, pair.Value);
		}

		jsonLevelLog.Set("usedProps", jsonUsedProps);

		return jsonLevelLog;
	}

	public void DeserializeToJson(MTJSONObject json)
	{
		level = json.GetInt("level", level);
		seedId = json.GetInt("seedId", seedId);
		// The result enum travels as its integer value and is cast back here.
		result = (LevelLogResult)json.GetInt("result", (int)result);
		shuffleCount = json.GetInt("shuffleCount", shuffleCount);
		addFiveStep = json.GetInt("addFiveStep", addFiveStep);
		initMoves = json.GetInt("initMoves", initMoves);
		currMoves = json.GetInt("currMoves", currMoves);
		moveStepLeft = json.GetInt("moveStepLeft", moveStepLeft);
		targetInfo = json.GetString("targetInfo", targetInfo);
		// Writes the backing field directly, which has the same effect as the bombCreated setter.
		_bombCreated = json.GetInt("bombCreated", _bombCreated);
		numProps = json.GetInt("numProps", numProps);
		challengeCount = json.GetInt("challengeCount", challengeCount);
		coinObtained = json.GetInt("coinObtained", coinObtained);
		timePassed = json.GetLong("timePassed", timePassed);
		bombRound = json.GetInt("bombRound", bombRound);
		failedOperation = json.GetInt("failedOperation", failedOperation);

		for (int i = 0; i < continuousElim.Length; i++)
		{
			continuousElim[i] = json.GetInt("continuousElim" + i, continuousElim[i]);
		}

		// Cleared first so the tally ends up holding exactly the json's entries, with no leftovers
		// from before.
		usedProps.Clear();
		MTJSONObject jsonUsedProps = json["usedProps"];
		foreach (KeyValuePair<string, MTJSONObject> pair in jsonUsedProps.dict)
		{
			usedProps.Add(pair.Key, pair.Value.i);
		}
	}
}
