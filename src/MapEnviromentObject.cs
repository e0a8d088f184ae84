/*
 * A map object whose visible form is one child of its "Skins" transform, cached by name, where the
 * name is the skin index as text. Awake registers and hides the children already present and adds
 * a MapSkinAnim to Skins, which every animation call goes through. SetSkin switches the active
 * child and instantiates the prefab from MapObjectItem.SkinPath when no cached child matches. A
 * long press drives a progress indicator and, when held long enough, raises the skin editor event
 * and puts the environment controller into Editer status. A click plays the click animation and
 * sets the manager's next point.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using System.Collections.Generic;

public class MapEnviromentObject : MapObject
{
    protected GameObject _currSkin;
    public int CurrentSkinIndex = int.MinValue;
    private MapSkinAnim _skinHolder;//提供动画方法入口用

    //----------------多个光效的Spine等待播完方法-----------------
    private int SpineOneByOneCount = 0;
    //----------------多个光效的Spine等待播完方法-----------------
    private bool isHold;
    private bool isShow;

    /// <summary>
    /// Keyed by GameObject name; for example, skin index 2 is stored under "2". Awake fills this
    /// from existing children, and SetSkin fills it from instantiated prefabs.
    /// </summary>
    private Dictionary<string, GameObject> skins = new Dictionary<string, GameObject>();

    public MapEnviromentObject()
    {

    }

    public override void SetSkin(int index)
    {
        string skinName = string.Format("{0}", index);

        // 如果当前皮肤和预设皮肤相同，就不进行改动。
        if (_currSkin != null)
        {
            // When the same skin is requested again, only its visibility is refreshed and the
            // method returns early. base.SetSkin and CurrentSkinIndex are then left untouched.
            if (_currSkin.name == skinName)
            {
                // Negative indexes are always shown; for other indexes, visibility follows the
                // item's show/hide tasks for the current user.
                _currSkin.SetActive(index < 0 || (this.MapObjectItem.IsShow(MapManager.Current.User)));
                return;
            }
            else
            {
                _currSkin.SetActive(false);
            }
        }


        
        // On a miss TryGetValue sets _currSkin to null, so a failed instantiation leaves no
        // current skin.
        if (!skins.TryGetValue(skinName, out _currSkin))
        {
            _currSkin = AssetUtility.InstantiatePrefab(this.MapObjectItem.SkinPath(index), false, true);
            if (_currSkin != null)
            {
                // Renaming the instance to the index makes later lookups hit the cache instead of
                // instantiating again.
                _currSkin.name = skinName;
                skins.Add(skinName, _currSkin);
                // 设置为 Awake 里面创建的 skinHolder 的 Child
                _currSkin.transform.SetParent(this.transform.Find("Skins"), false);
            }
        }

        if (_currSkin != null)
            _currSkin.SetActive(index < 0 || (this.MapObjectItem.IsShow(MapManager.Current.User)));

        base.SetSkin(index);

        // Set last, so GetCurrentSkin follows the most recent switch. Its initial int.MinValue
        // matches no skin until the first switch.
        CurrentSkinIndex = index;
    }

    public override GameObject GetSkin(int index)
    {
        GameObject ans = null;
        skins.TryGetValue(index.ToString(), out ans);
        return ans;
    }

    public GameObject GetCurrentSkin()
    {
        return GetSkin(CurrentSkinIndex);
    }

    //播放某个皮肤的Spine
    public void PlaySkeletonAnim(string animName)
    {
        if(this.gameObject != null)
        {
            var curSkin = GetCurrentSkin();
            bool currentActive = curSkin != null && curSkin.activeSelf;
            // Without includeInactive, only components on active objects are found, so Spine
            // players under hidden skins are not started. When none are found, the animator path
            // with skinAnim is used instead.
            var mEnvSpineList = this.gameObject.GetComponentsInChildren<SpineAnimOneByOne>();
            SpineOneByOneCount = mEnvSpineList.Length;

            if (mEnvSpineList.Length > 0)
            {
                for (int i = 0; i < mEnvSpineList.Length; i++)
                {
                    mEnvSpineList[i].PlayAnim(animName, true, null);
                }
            }
            else
            {
                //Spine为nil,则直接播SkinAnim
                PlayAnim(this.MapObjectItem.skinAnim, false);
            }
        }
    }

    //播放某个皮肤的Animator
    public override void PlayAnim(string animName, bool loop = false, float startTime = 0f)
    {
        // Depends on Awake having found a "Skins" child; otherwise _skinHolder is null.
        _skinHolder.PlayAnim(animName);
    }

    public override void OnClick()
    {
        MapObjectItem item = this.MapObjectItem;

        if (item.clickAnim.Length > 0)
        {
            PlayAnim(item.clickAnim);
        }

        // 点击时跳转点位
        MapPoint nextPoints = MapManager.Current.GetPoint(item.clickPointId);
        // An unknown clickPointId leaves NextPoints unchanged.
        if (nextPoints != null)
        {
            MapManager.Current.NextPoints = nextPoints;
        }

        // 播放音效
        base.OnClick();
    }

    public override void OnHoldPress(float holdTime)
    {
        base.OnHoldPress(holdTime);

        // Holds are ignored while the controller is in a non-Normal status, while a blocking
        // cutscene is running, or when the object has no skin group.
        if (HopEnvController.Current != null && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return;
        }

        if (CutsceneManager.Current != null && CutsceneManager.Current.Has(CutsceneStartType.Block))
        {
            return;
        }
        if (string.IsNullOrEmpty(MapObjectItem.skinId))
        {
            return;
        }

        // Maps hold time to progress: 0.2s gives 0, 0.45s gives 0.5 and 0.7s gives 1. Before 0.2s
        // the value is negative.
        float alpha = (holdTime - 0.2f) / (0.5f);
        // The first call of a hold shows the indicator at the first touch position, or at the
        // screen origin when there is no touch, but only for an active object. isShow records
        // whether the indicator is visible.
        if(!this.isHold)
        {
            if(this.IsActive())
            {
                Vector2 pressPos = Vector2.zero;
                if (Input.touchCount >= 1)
                {
                    pressPos = Input.GetTouch(0).position;
                }
                EditorPressProgress.Current.Show(pressPos);
                this.isShow = true;
            }
            this.isHold = true;
        }

        // -1 marks the release and resets the hold state for the next press.
        if (holdTime == -1f)
        {
            EditorPressProgress.Current.Hide();
            this.isHold = false;
            this.isShow = false;
        }
        else if (alpha < 1f && this.isHold && this.isShow)
        {
            EditorPressProgress.Current.UpdatePrograss(alpha);
        }
        else if(this.isHold && this.isShow)
        {
            // Progress has reached 1 at about 0.7s. Clearing isShow stops this branch from firing
            // again until the release resets it.
            EditorPressProgress.Current.Hide();
            this.isShow = false;
            EventManager.ExecuteEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, this.MapObjectItem.skinId);
            if (HopEnvController.Current != null)
                HopEnvController.Current.Status = HopEnvStatus.Editer;
        }
    }

    override protected void Awake()
    {
        // All existing skin children are registered before base.Awake runs.
        Transform skins = this.transform.Find("Skins");
        if (skins != null)
        {
            if (_skinHolder != null)
            {
                // 重复创建了 skinHolder !!!
                MTDebug.LogError("[MapEnvironmentObject]Awake: too many Skins id = " + this.id);
            }
            _skinHolder = skins.gameObject.AddComponent<MapSkinAnim>();

            for (int i = 0; i < skins.childCount; ++i)
            {
                GameObject skin = skins.GetChild(i).gameObject;
                // 不应该有相同名字的皮肤
                if (this.skins.ContainsKey(skin.name))
                {
                    // A duplicate name keeps the first child; the skipped duplicate is not hidden.
                    MTDebug.LogError("[MapEnvironmentObject]Awake: same skin skin.name = " + skin.name + ", id = " + this.id);
                    continue;
                }
                else
                {
                    this.skins.Add(skin.name, skin);
                    skin.SetActive(false);
                }
            }
        }
        base.Awake();
    }
}
