/*
 * Singleton lookup of localized strings. The key table maps each key to an object of per-language
 * strings. A lookup tries the current language code, then "en", and falls back to the key itself.
 * The current code comes from an override saved in PlayerPrefs, or from the device's system
 * language. Current lazily builds an instance with no data, so Init or the data constructor must
 * run before any lookup, because the lookups read _data directly.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class LangConfig
{
	private static LangConfig _instance = null;
	private bool _isLoaded = false;

	/// <summary>
	/// All three Chinese variants share "zh". Any system language not listed here falls back to the
	/// default code.
	/// </summary>
	private static Dictionary<SystemLanguage, string> langDic = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.English, "en"},
		{ SystemLanguage.French, "fr" },
		{ SystemLanguage.Spanish, "es" },
		{ SystemLanguage.Japanese, "ja" },
		{ SystemLanguage.Korean, "ko" },
		{ SystemLanguage.Portuguese, "pt" },
		{ SystemLanguage.Russian, "ru" },
		{ SystemLanguage.German , "de" },
		{ SystemLanguage.Italian , "it" },
		{ SystemLanguage.ChineseTraditional , "zh" },
		{ SystemLanguage.Chinese , "zh"  },
		{ SystemLanguage.ChineseSimplified, "zh" },
	};

	public static string[] activeLang = { 
		"en", "fr", "es", "ja", 
		"ko", "pt", "ru", "de", "it", "zh"
	};

	private string _currLangCode = "en";
	private string _defaultLangCode = "en";
	private Dictionary<string, MTJSONObject> _data = null;

	private LangConfig()
	{
		if(PlayerPrefs.HasKey("cheatLangCode"))
			_currLangCode = PlayerPrefs.GetString("cheatLangCode");
		else
			InitLangCode();
	}

	/// <summary>
	/// Replaces the singleton and keeps the "en" field default as the current code, without reading
	/// PlayerPrefs or the system language. Only the first entry of the root object is read, and its
	/// value's dictionary becomes the key table.
	/// </summary>
	public LangConfig(MTJSONObject data)
	{
		_instance = this;
		Dictionary<string, MTJSONObject> dict = data.dict;
		Dictionary<string, MTJSONObject>.Enumerator dic_enum = dict.GetEnumerator();
		dic_enum.MoveNext();
		_data = dic_enum.Current.Value.dict;
		_isLoaded = true;
	}

	public string curLangCodeOrDefault
	{
		get
		{
			// Returns the current code only if it is in activeLang. For example, a code "nl" set
			// through CurrLangCode yields "en".
			foreach(var item in activeLang)
			{
				if(item == _currLangCode)
					return _currLangCode;
			}

			return _defaultLangCode;
		}
	}

	public bool IsLoaded
	{
		get { return _isLoaded; }
	}

	#region cheat

	public void SetCheatLangLey(string langCode)
	{
		// An empty code clears a saved override and derives the code again from the system
		// language. A non-empty code is saved only if some system language in langDic maps to it.
		if(string.IsNullOrEmpty(langCode) && PlayerPrefs.HasKey("cheatLangCode"))
		{
			PlayerPrefs.DeleteKey("cheatLangCode");
			InitLangCode();
			return;
		}

		if (langCode == _currLangCode)
			return;

		bool valid = false;
		foreach (string lang in langDic.Values)
		{
			if(lang == langCode)
			{
				valid = true;
				break;
			}
		}


		if(!valid)
			return;

		CurrLangCode = langCode;
		PlayerPrefs.SetString("cheatLangCode", CurrLangCode);
		PlayerPrefs.Save();
	}
	#endregion

	private void InitLangCode()
	{
		bool isDefault = true;
		// For an unlisted language, TryGetValue leaves the out field null, and the next step
		// replaces that null with the default.
		isDefault = !langDic.TryGetValue(Application.systemLanguage, out _currLangCode);

		if(isDefault)
			_currLangCode = _defaultLangCode;
	}
	public static LangConfig Current
	{
		get
		{
			if(_instance == null)
				_instance = new LangConfig();

			return _instance;
		}
	}

	public string CurrLangCode
	{
		get
		{
			return _currLangCode;
		}

		set
		{
			_currLangCode = value;
		}
	}

	public bool HasLangByKey(string key)
	{
		if(_data.ContainsKey(key)
		   && _data[key] != null)
		{
			return true;
		}

		return false;
	}

	public string GetDefaultLangByKey(string key, object[] args = null)
	{
		if(!_data.ContainsKey(key)
		   || _data[key] == null)
		{
			return key;
		}
		
		Dictionary<string, MTJSONObject> dict = _data[key].dict;
		
		string lang_code = _currLangCode;
		// Example: with current code "fr" and an entry holding only "en", this returns the English
		// text. If the entry holds neither, it returns the key unchanged.
		if(!dict.ContainsKey(lang_code)
		   || dict[lang_code] == null)
		{
			lang_code = _defaultLangCode;
			if(!dict.ContainsKey(lang_code)
			   || dict[lang_code] == null)
			{
				return key;
			}
		}

		// With args, string.Format fills the text's {0}, {1} and later placeholders.
		if(args != null)
			return string.Format(dict[lang_code].s, args);
		else
			return dict[lang_code].s;
	}

	public Dictionary<string, MTJSONObject> data
	{
		get { return _data; }
	}


	public string GetLangByKey(string key, UserModel user = null, object[] args = null)
	{
		return GameConfig.FormateString(GetDefaultLangByKey(key, args), user);
	}

	public string GetLangByKeyFormat(string key, object arg1, UserModel user = null)
	{
		return GetLangByKey(key, user, new object[]{arg1});
	}

	public string GetLangByKeyFormat(string key, object arg1, object arg2, UserModel user = null)
	{
		return GetLangByKey(key, user, new object[]{arg1, arg2});
	}

	public string GetLangByKeyFormat(string key, object arg1, object arg2, object arg3, UserModel user = null)
	{
		return GetLangByKey(key, user, new object[]{arg1, arg2, arg3});
	}


	public bool GetData(ref Dictionary<string, MTJSONObject>.Enumerator dataEnum, out string res, bool fullCode = false)
	{
		res = string.Empty;
		// The enumerator is passed by ref because the Dictionary enumerator is a struct. Passed by
		// value, MoveNext would advance a copy and the caller's loop would not move on. The result
		// is the key, a colon and a newline, then either the raw JSON or the localized text.
		if (dataEnum.MoveNext())
		{						
			res = dataEnum.Current.Key + ":\n";
			if (fullCode)
				res = res + dataEnum.Current.Value.ToString();
			else
				res = res + GetLangByKey(dataEnum.Current.Key);
			
			return true;
		}
		
		return false;
	}

	public Dictionary<string, MTJSONObject>.Enumerator DataDefaultEnum
	{
		get { return _data.GetEnumerator(); }
	}

	#region Data And Parse

	public void Init()
	{
		string confName = "langConf";
		Dictionary<string, MTJSONObject> tempDict = null;

		if (tempDict == null)
			tempDict = GameConfig.Instance.GetConfig(confName, true).dict;

		if(tempDict != null)
		{
			// A root with more than one object only logs an error, and the first entry is still
			// used.
			if(tempDict.Count != 1)
			{
				MTDebug.LogError("LangConfig::Init: Config should has only one object.");
			}

			Dictionary<string, MTJSONObject>.Enumerator dic_enum = tempDict.GetEnumerator();
			dic_enum.MoveNext();
			_data = dic_enum.Current.Value.dict;
			_isLoaded = true;
		}
		else
		{
			MTDebug.LogError("LangConfig:Init: Config is null.");
		}

	}

	#endregion
}
