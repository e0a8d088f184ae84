/*
 * Holds the localMails config and looks up mail JSON by id. Init stores the dictionary of the
 * config's first top-level object. GetLocalMailData reads from it and needs Init to have run
 * first, since _data stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class LocalMailsConfig
{

    private static LocalMailsConfig _instance;
    private Dictionary<string, MTJSONObject> _data;



    /// <summary>
    /// The private constructor means the instance is reached only through Instance.
    /// </summary>
    private LocalMailsConfig() { }

    public static LocalMailsConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalMailsConfig();
            }
            return _instance;
        }
    }


    public void Init()
    {
 
        string fileName = LocalMailsEnumsFileEnum.localMails.ToString();

        Dictionary<string, MTJSONObject> _config = QuabeRex.Singleton<GameConfig >.Instance.GetConfig(fileName, true).dict;


        if (_config != null)
        {//the object of config
            // A count other than one is only logged; the first entry the enumerator yields is
            // used.
            if (_config.Count != 1)
            {
                MTDebug.LogError("LocalMailsConfig::Init: Config should has only one object.");
            }
            var enumerator = _config.GetEnumerator();
            enumerator.MoveNext();
            _data = enumerator.Current.Value.dict;
        }
        else
        {
            MTDebug.LogError("LocalMailsConfig::Init: Config is null.");
        }
    }

    /// <summary>
    /// Returns null for an unknown mail id rather than throwing.
    /// </summary>
    public MTJSONObject GetLocalMailData(string mailId)
    {
        if (_data.ContainsKey(mailId))
        {
            return _data[mailId];
        }
        return null;
    }


}
