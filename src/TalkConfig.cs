/*
 * Holds talk lines read from the TalkConfig game config and picks one for a character, action and
 * map point. GetTalkId gathers lines for the object and action, preferring those that list the
 * point over those with no points. It picks one at random while avoiding the previously chosen
 * line, then rolls against a per-character chance. Repeated requests at the same point cut that
 * chance tenfold each time, and a new point resets it to 100.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class TalkConfig {
    private static TalkConfig _instance;
    private Dictionary<string, TalkItem> _items = new Dictionary<string, TalkItem>();

    private string lastKey;
    /// <summary>
    /// 记录每个角色的概率
    /// </summary>
    private Dictionary<string, int> TalkProbabilityDic = new Dictionary<string, int>();

    /// <summary>
    /// 角色对话的points
    /// </summary>
    private Dictionary<string, string> TalkPointDic = new Dictionary<string, string>();

    private TalkConfig() {
    }

    public static TalkConfig Current {
        get {
            if (_instance == null) {
                _instance = new TalkConfig();
            }
            return _instance;
        }
    }

    public TalkItem GetItem(string key) {
        if (_items.ContainsKey(key)) {
            return _items[key];
        }

        return null;
    }

    /// <summary>
    /// Reused between calls instead of allocating new lists; both are cleared at the start of each
    /// GetTalkId.
    /// </summary>
    private List<string> _tempGetTalkId;
    private List<string> _tempGetTalkId2;

    public TalkItem GetTalkId(string objId, string action, string pointId) {
        if (_tempGetTalkId == null) {
            _tempGetTalkId = new List<string>();
        }
        if (_tempGetTalkId2 == null) {
            _tempGetTalkId2 = new List<string>();
        }
        _tempGetTalkId.Clear();
        _tempGetTalkId2.Clear();

        foreach (string key in _items.Keys) {
            var item = _items[key];
            // Lines listing this point go to the first list, and lines with no points at all are
            // the fallback. Lines naming only other points are dropped.
            if (item.objectId == objId && item.actions.Contains(action)) {
                if (item.points.Contains(pointId)) {
                    _tempGetTalkId.Add(key);
                } else if (item.points.Count == 0) {
                    _tempGetTalkId2.Add(key);
                }
            }
        }

        string talkId = null;

        if (_tempGetTalkId.Count > 0) {
            if (_tempGetTalkId.Count > 1) {
                string lastTalkId = null;
                // Keys are distinct, so at most one candidate equals lastKey, and drawing any
                // other candidate ends the retry loop.
                while (lastTalkId == null || lastTalkId == lastKey) {
                    lastTalkId = _tempGetTalkId[UnityEngine.Random.Range(0, _tempGetTalkId.Count)];
                }

                talkId = lastTalkId;
            } else {
                talkId = _tempGetTalkId[0];
            }
        }

        // The point-less fallback is used only when no line names this point.
        if (talkId == null) {
            if (_tempGetTalkId2.Count > 0) {
                if (_tempGetTalkId2.Count > 1) {
                    string lastTalkId = null;
                    while (lastTalkId == null || lastTalkId == lastKey) {
                        lastTalkId = _tempGetTalkId2[UnityEngine.Random.Range(0, _tempGetTalkId2.Count)];
                    }
                    talkId = lastTalkId;
                } else {
                    talkId = _tempGetTalkId2[0];
                }
            }
        }

        if (talkId == null || !_items.ContainsKey(talkId)) {
            return null;
        }

        // Example: the first request at point P sets 100; the next at P gives 10, then 1, then 0
        // by integer division. After that, this character stays silent at P until asked at another
        // point.
        if (TalkPointDic.ContainsKey(objId)) {
            if (TalkPointDic[objId] == pointId) {
                TalkProbabilityDic[objId] = TalkProbabilityDic[objId] / 10;
            } else {
                TalkProbabilityDic[objId] = 100;
                TalkPointDic[objId] = pointId;
            }
        } else {
            TalkPointDic.Add(objId, pointId);
            TalkProbabilityDic.Add(objId, 100);
        }

        int probability = TalkProbabilityDic[objId];
        // Random.Range(0, 100) yields 0 to 99, so 100 always passes, 10 passes one time in ten,
        // and 0 never passes. The chance was already lowered above, even when this roll fails.
        if (UnityEngine.Random.Range(0, 100) >= probability) {
            return null;
        }

        // Only a line that is actually returned becomes lastKey, and lastKey is shared by all
        // characters.
        lastKey = talkId;
        return _items[talkId];
    }

    public void Init() {
        _items.Clear();
        var end = "TalkConfig";
        var configs = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(end).dict;
        if (configs != null) {
            if (configs.Count != 1) {
                MTDebug.LogError("[TalkConfig] Init Config should has only one object.");
            }
            var enumerator = configs.GetEnumerator();
            enumerator.MoveNext();
            var raw = enumerator.Current.Value.dict; //configs[configs.Keys.ElementAt(0)].dict;
            if (raw.Count > 0) {
                enumerator = raw.GetEnumerator();
                while (enumerator.MoveNext()) {
                    string key = enumerator.Current.Key;
                    MTJSONObject item = enumerator.Current.Value;
                    var talk = new TalkItem(key);
                    talk.objectId = item.GetString("obj");
                    // Example: a config delay of 1500 is stored as 1.5.
                    talk.delay = item.GetFloat("delay") / 1000.0f;
                    talk.image = item.GetString("image");
                    for (int i = 0; i < item["actions"].count; i++) {
                        talk.actions.Add(item["actions"].list[i].s);
                    }

                    for (int i = 0; i < item["points"].count; i++) {
                        talk.points.Add(item["points"].list[i].s);
                    }

                    _items.Add(key, talk);
                }
            } else {
                MTDebug.LogError("[TalkConfig] Init Config has no items.");
            }
        } else {
            MTDebug.LogError("[TalkConfig] Init Config is null");
        }
    }

    public void DebugInfo() {
        var enumerator = _items.GetEnumerator();
        while (enumerator.MoveNext()) {
        }
    }
}
