/*
 * Fills a map tab with a grid of portraits, one per configured character, and slides the tab in or
 * out as it is shown or hidden. Show stops running curves, starts the slide-in and rebuilds the
 * grid. InitHeads reuses existing icon objects and instantiates more only when the config lists
 * more characters than there are children. Known characters come from CharacterInfoManager keyed
 * by screen index, and every other slot is shown hidden. A character-info update event makes each
 * existing icon refresh only its new-info marker.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using QuabeRex;

public class MapUICharacterInfo : MapUIBase
{
    [SerializeField]
    GameObject headPrefab;
    [SerializeField]
    Transform headParent;
    /// <summary>
    /// Curves started by this panel, each mapped to the transform it was aimed at, so
    /// ClearCurveTemplates can stop them before new ones start.
    /// </summary>
    Dictionary<CurveTemplate, Transform> _currCurveTemplates = new Dictionary<CurveTemplate, Transform>();
    static readonly int xInterval = 315; // 图标横向距离
    static readonly int yInterval = -340; // 图标纵向距离
    Vector2 startPos = new Vector2(-470, 180); // 起始图标坐

    protected override void Awake()
    {
        base.Awake();
        EventManager.RegisterEvent(CharacterInfoManager.CHARACTER_INFO_UPDATED, OnCharacterInfoChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent(CharacterInfoManager.CHARACTER_INFO_UPDATED, OnCharacterInfoChanged);
    }

    void OnCharacterInfoChanged()
    {
        // Only icons already under headParent are touched; the grid is not rebuilt here.
        var heads = headParent.GetComponentsInChildren<CharacterInfoHeadIcon>();
        if (heads != null)
        {
            for (var i = 0; i < heads.Length; i++)
            {
                heads[i].UpdatedInfo();
            }
        }
    }

    public override void Show()
    {
        base.Show();
        // Stops any slide-out still running so it does not fight the new slide-in.
        ClearCurveTemplates();
        CreateCurveTemplateIn(gameObject.transform.GetChild(0), 0, 2000);
        InitHeads();
    }

    void InitHeads()
    {
        var headParentRect = headParent.GetComponent<RectTransform>();
        // The grid container returns to its origin each time the tab opens.
        headParentRect.anchoredPosition = Vector3.zero;

        var all = CharacterInfoConfig.Current.characterInfos.Count;
        var known = CharacterInfoManager.Current.GetKnownCharacterList();
        var row = 0;

        var heads = headParent.GetComponentsInChildren<CharacterInfoHeadIcon>();
        CharacterInfoHeadIcon head = null;

        // Screen index to character id, so slot i shows whichever character is configured for
        // position i.
        var allIndex = AllCharacterScreenIndex();
        var collection = Resources.Load<GameObject>("CharacterInfoHead/CharacterHeadIcons").GetComponent<CharacterHeadIconCollection>();

        for (var i = 0; i < all; i++)
        {
            // Four icons per row: at i = 4 the row is bumped to 1, so i = 5 gets column 1 and sits
            // second in the second row.
            var column = i % 4;
            if (i > 0 && column == 0)
            {
                row++;
            }
            
            // Existing children are reused in order; only indices past the child count get a new
            // instance.
            if (heads != null && i < heads.Length)
            {
                head = heads[i];
            }
            else
            {
                var holder = GameObject.Instantiate(headPrefab) as GameObject;
                holder.transform.SetParent(headParent);
                holder.transform.localScale = Vector3.one;
                holder.transform.localRotation = Quaternion.Euler(Vector3.zero);

                var posX = startPos.x + column * xInterval;
                var posY = startPos.y + row * yInterval;

                holder.transform.localPosition = new Vector3(0, 0, 0);

                head = holder.GetComponent<CharacterInfoHeadIcon>();
            }

            if (head != null)
            {
                var characterId = allIndex[i];
                var highLight = false;
                var hide = true;

                KeyValuePair<string, bool> info;
                // known is keyed by screen index, and its value pairs the character id with
                // whether that character has unseen info.
                if (known.TryGetValue(i, out info))
                {
                    characterId = info.Key;
                    highLight = info.Value;
                    hide = false;
                }

                // The collection picks the sprite by slot index and the hidden flag.
                head.Display(characterId, highLight, hide, collection.GetHeadIcon(i, hide));
            }
        }
    }

    Dictionary<int, string> AllCharacterScreenIndex()
    {
        var info = new Dictionary<int, string>();
        
        var iter = CharacterInfoConfig.Current.characterInfos.GetEnumerator();

        while (iter.MoveNext())
        {
            var item = iter.Current.Value;
            // Add throws if two configured characters share a screen index.
            info.Add(item.screenIndex, item.characterId);
        }

        return info;
    }

    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        base.Hide(delay, status, cutscene, type);
        ClearCurveTemplates();
        // Same target and distance as Show, but with the out curve and a 0.3 second duration
        // instead of 1.
        CreateCurveTemplateOut(gameObject.transform.GetChild(0), 0, 2000);
    }

    CurveTemplate CreateCurveTemplateOut(Transform target, float delayTime, float distanceX)
    {
        CurveTemplate temp = AssetUtility.CreateCurveTemplate("window2_out");
        temp.target = target;
        temp.info.delay = delayTime;
        temp.info.duration = 0.3f;
        temp.info.distanceX = -distanceX;
        temp.isExecute = true;
        _currCurveTemplates.Add(temp, temp.target);
        return temp;
    }

    CurveTemplate CreateCurveTemplateIn(Transform target, float delayTime, float distanceX)
    {
        CurveTemplate temp = AssetUtility.CreateCurveTemplate("window2_in");
        temp.target = target;
        temp.info.delay = delayTime;
        temp.info.duration = 1f;
        temp.info.distanceX = -distanceX;
        // Places the target distanceX to the right first, and the curve is given -distanceX, the
        // opposite of that offset.
        temp.target.GetComponent<RectTransform>().anchoredPosition = Vector3.right * distanceX;
        temp.isExecute = true;
        _currCurveTemplates.Add(temp, temp.target);
        return temp;
    }

    private void ClearCurveTemplates()
    {
        Dictionary<CurveTemplate, Transform>.Enumerator dicEnum = _currCurveTemplates.GetEnumerator();
        while (dicEnum.MoveNext())
        {
            // Only curves still aimed at the transform recorded for them are switched off; the
            // dictionary is cleared either way.
            if (dicEnum.Current.Key.target == dicEnum.Current.Value)
            {
                dicEnum.Current.Key.isExecute = false;
            }
        }

        _currCurveTemplates.Clear();
    }
}
