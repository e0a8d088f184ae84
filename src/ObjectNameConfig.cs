/*
 * Lazily created singleton mapping object name keys to an active key read from the
 * ObjectNameConfig game config. Init must run before IsUnlocked, which returns false for unknown
 * keys and otherwise asks the user model whether the mapped key is active.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
public class ObjectNameConfig 
{
    private static ObjectNameConfig _instance;
    public static ObjectNameConfig Current
    {
        get
        {
            if(_instance == null)
            {
                _instance = new ObjectNameConfig();
            }
            return _instance;
        }

    }

    private Dictionary<string, string> _items = new Dictionary<string, string>();

    private ObjectNameConfig(){}

    public bool IsUnlocked(string key, UserModel model)
    {
        if(_items.ContainsKey(key))
        {
            return model.IsActive(_items[key]);
        }
        return false;
    }

    public void Init()
    {
        // Clearing first lets Init run again without Add throwing on duplicate keys.
        _items.Clear();
        var config = Singleton<GameConfig>.Instance.GetConfig("ObjectNameConfig", true);
		var dict = config.dict;
		if(dict != null)
        {
			if(dict.Count != 1)
            {
				MTDebug.LogError ("[ObjectNameConfig] Init ObjectConfig should has only one object.");
            }
			// Only the first top-level entry is read; a count other than one is logged, but
			// reading continues.
			var elem = dict.GetEnumerator();
			elem.MoveNext();///< only one item ///<
			var l2 = elem.Current.Value.dict;
			if(l2.Count > 0)
            {
				var elem2 = l2.GetEnumerator();
				while(elem2.MoveNext())
                {
					// An item without an active value maps to an empty string.
					_items.Add(elem2.Current.Key, elem2.Current.Value.GetString("active", string.Empty));
                }
			}
            else
            {
				MTDebug.LogError ("[ObjectNameConfig] Init ObjectConfig has no items.");
            }
		}
        else
        {
			MTDebug.LogError ("[ObjectNameConfig] Init ObjectConfig is null");
		}
    }

    public void DebugInfo()
    {
        foreach(var item in _items)
        {
        }
    }
}
