/*
 * Loads per-character movement animation settings from the game config and answers lookups against
 * them. Init must run first: it clears both maps, reads the first top-level object of the
 * "CharactorMoveAnimConfig" config, and turns each of its entries into a
 * CharactorMoveAnimConfigItem filed under the entry's id. Each item is registered under its walk
 * animation name and under its run animation name, so GetAnimItem finds the same item by either
 * name. The same names fill a per-id set that IsMove and IsMoveReturnAnim test against the
 * Animator's current state.
 */
using System;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;

[Serializable]
public class CharactorMoveAnimConfigItem
{
    public float walkSpeed;
    public string walkAnim;
    public float runSpeed;
    public string runAnim;

    public CharactorMoveAnimConfigItem()
    {
    }

    /// <summary>
    /// Returns runSpeed only when anim exactly equals runAnim; every other name, including walkAnim
    /// or a name the item doesn't know, yields walkSpeed.
    /// </summary>
    public float GetSpeed(string anim)
    {
        if (anim == runAnim)
        {
            return runSpeed;
        }
        return walkSpeed;
    }
}

public class CharactorMoveAnimConfig
{
    static CharactorMoveAnimConfig _instance = null;
    /// <summary>
    /// Created on first access and shared afterwards; its maps stay empty until Init runs.
    /// </summary>
    public static CharactorMoveAnimConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorMoveAnimConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Maps each character id to a table from animation name to item; one item appears under both
    /// its walk name and its run name.
    /// </summary>
    Dictionary<string, Dictionary<string, CharactorMoveAnimConfigItem>> _charactorAnimItems = new Dictionary<string, Dictionary<string, CharactorMoveAnimConfigItem>>();
    /// <summary>
    /// Maps each character id to every walk and run animation name configured for it.
    /// </summary>
    Dictionary<string, HashSet<string>> _charactorMoveAnims = new Dictionary<string, HashSet<string>>();

    CharactorMoveAnimConfig()
    {
    }

    public CharactorMoveAnimConfigItem GetAnimItem(string id, string key)
    {
        if (_charactorAnimItems.ContainsKey(id)
            && _charactorAnimItems[id].ContainsKey(key))
        {
            return _charactorAnimItems[id][key];
        }
        return null;
    }

    /// <summary>
    /// Returns the first name in the id's set that the state matches; set order is unspecified, so
    /// if several names match, which one comes back is not fixed. On no match moveAnim is empty.
    /// </summary>
    public bool IsMoveReturnAnim(string id, AnimatorStateInfo animatorStateInfo, out string moveAnim)
    {
        if (_charactorMoveAnims.ContainsKey(id))
        {
            foreach (var item in _charactorMoveAnims[id])
            {
                if (animatorStateInfo.IsName(item))
                {
                    moveAnim = item;
                    return true;
                }
            }
        }
        moveAnim = string.Empty;
        return false;
    }

    public bool IsMove(string key, AnimatorStateInfo animatorStateInfo)
    {
        if (_charactorMoveAnims.ContainsKey(key))
        {
            foreach (var item in _charactorMoveAnims[key])
            {
                if (animatorStateInfo.IsName(item))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void Init()
    {
        _charactorAnimItems.Clear();
        _charactorMoveAnims.Clear();

        string key = "CharactorMoveAnimConfig";

        Dictionary<string, QuabeRex.Utils.MTJSONObject> dict = null;
        if (dict == null)
        {
            dict = Singleton<GameConfig>.Instance.GetConfig(key, true).dict;
        }


        if (dict != null)
        {
            // More than one top-level object is logged but not rejected; only the first one the
            // enumerator yields is read.
            if (dict.Count != 1)
            {
                MTDebug.LogError("[CharactorMoveAnimConfig] Init ObjectConfig should has only one object.");
            }

            var datas = dict.GetEnumerator();
            datas.MoveNext();
            dict = datas.Current.Value.dict;
            if (dict.Count > 0)
            {
                datas = dict.GetEnumerator();
                while (datas.MoveNext())
                {
                    MTJSONObject item = datas.Current.Value;
                    var id = item.GetString("id", string.Empty);
                    if (!_charactorMoveAnims.ContainsKey(id))
                    {
                        _charactorMoveAnims.Add(id, new HashSet<string>());
                    }
                    if (!_charactorAnimItems.ContainsKey(id))
                    {
                        _charactorAnimItems.Add(id, new Dictionary<string, CharactorMoveAnimConfigItem>());
                    }

                    CharactorMoveAnimConfigItem animconfig = new CharactorMoveAnimConfigItem();
                    animconfig.walkAnim = item.GetString("walkAnim", string.Empty);
                    animconfig.runAnim = item.GetString("runAnim", string.Empty);
                    // Config stores speeds in hundredths: walkSpeed 150 becomes 1.5f, and a
                    // missing value gives 0.
                    animconfig.walkSpeed = item.GetInt("walkSpeed", 0) / 100f;
                    animconfig.runSpeed = item.GetInt("runSpeed", 0) / 100f;

                    // Empty names are not registered, so an entry with only a walkAnim is
                    // reachable by that name alone. Dictionary.Add throws if this id already has
                    // an item under the same name, so names must be unique per id across walk and
                    // run.
                    if (!string.IsNullOrEmpty(animconfig.walkAnim))
                    {
                        _charactorAnimItems[id].Add(animconfig.walkAnim, animconfig);
                        _charactorMoveAnims[id].Add(animconfig.walkAnim);
                    }

                    if (!string.IsNullOrEmpty(animconfig.runAnim))
                    {
                        _charactorAnimItems[id].Add(animconfig.runAnim, animconfig);
                        _charactorMoveAnims[id].Add(animconfig.runAnim);
                    }
                }
            }
            else
            {
                MTDebug.LogError("[CharactorMoveAnimConfig] Init ObjectConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[CharactorMoveAnimConfig] Init ObjectConfig is null");
        }
    }
}
