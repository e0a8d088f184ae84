/*
 * Keeps one user's record for their current level: the level number, whether it has been passed,
 * the play count and the play time. Once passed it serializes as the next level, so reading that
 * data back resets the record for the new level. IsPass and Reset notify the UserLevel binding,
 * and IsPass also marks user data dirty, but only when the owning user is the current one.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class LevelStatus {
    UserModel _user;

    int _level;

    bool _isPass;

    int _playCount;

    long _playTimeInSeconds;

    public LevelStatus(UserModel user, int level) {
        _user = user;
        _level = level;
    }

    public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type) {
        int level = curJson.GetInt("level", 1);

        // E.g. level 7 saved as passed is stored as 8, so loading it into a record for 7 resets
        // the counts for 8.
        if (level != _level) {
            Reset(level);
        }

        PlayCount = curJson.GetInt("playCount", PlayCount);

        // Play time is stored as a string and parsed back to long; a missing key keeps the current
        // value.
        PlayTime = System.Convert.ToInt64(curJson.GetString("playTime", PlayTime.ToString()));
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type) {
        var jObj = MTJSONObject.CreateDict();

        jObj.Set("level", _isPass ? _level + 1 : _level);

        jObj.Set("playCount", PlayCount);

        // ServerFull saves leave out playTime.
        if (type == UserDataSerializeType.ServerFull) {
            return jObj;
        }

        jObj.Set("playTime", PlayTime);

        return jObj;
    }

    public int PlayCount {
        get {return _playCount;}
        set {_playCount = value;}
    }

    public long PlayTime {
        get {return _playTimeInSeconds;}
        set {
            _playTimeInSeconds = value;
        }
    }

    public int Level { get { return _level; } }

    public bool IsPass {
        get {return _isPass;}
        set {
            _isPass = value;
            if (_user.CurrUser) {
                GameManager.Instance.MarkUserDataSyncIsDirty();
                ModelBinder.OnPropChanged(ModelPropKey.UserLevel.ToString(), null);
            }
        }
    }

    public bool IsLastPass { get; set; }

    public void Reset(int level) {
        _level = level;
        _playCount = 0;

        _playTimeInSeconds = 0;

        _isPass = false;

        if (_user.CurrUser) {
            ModelBinder.OnPropChanged(ModelPropKey.UserLevel.ToString(), null);
        }
    }
}
