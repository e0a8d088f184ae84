/*
 * Serializable configuration for one map object: the tasks that gate its activation and
 * visibility, its skin group id, its click behaviour and its skin asset paths. IsActive and Skin
 * read the user's task progress. SkinPath and SkinSpinePath build prefab paths from the area's
 * unlock resource name, the object id and the skin index, choosing a separate folder on low-memory
 * devices, and cache one path per index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using QuabeRex.Utils;

[Serializable]
public class MapObjectItem
{
    public string id;

    public string areaId;

    public List<string> activeTasks = new List<string>();

    public List<string> showTasks = new List<string>();

    public List<string> hideTasks = new List<string>();

    public string skinId;

    public string clickAnim;

    public string clickPointId;

    public string clickSound;

    public string skinAnim;

    private Dictionary<int, string> _skinPath = new Dictionary<int, string>();

    private Dictionary<int, string> _skinSpinePath = new Dictionary<int, string>();

    public MapObjectItem(string id_)
    {
        id = id_;
    }

    /// <summary>
    /// True only when every activeTasks entry is Finish; an empty list counts as active.
    /// </summary>
    public bool IsActive(UserModel user)
    {
        for (int i = 0; i < activeTasks.Count; ++i)
        {
            if (user.GetTaskInfo(activeTasks[i]).Status != TaskStatus.Finish)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsShow(UserModel user)
    {
        // Visibility is decided entirely by the user model from the show and hide task lists.
        return user.IsActive(this.showTasks, this.hideTasks);
    }

    // 得到当前皮肤（返回值小于0是按照列表任务自动显示的，大于等于0直接选择的皮肤）
    public int Skin(UserModel user)
    {
        // I. 非激活皮肤
        int output = -this.activeTasks.Count;
        // Example: with three activeTasks and the first two finished, output starts at -3, rises
        // twice and stops at -1. A null user yields -3.
        if(user == null)
            return output;
        for (int i = 0; i < this.activeTasks.Count; ++i)
        {
            // Empty task ids count as finished. Counting stops at the first unfinished task, so
            // list order matters.
            if (this.activeTasks[i].Length == 0 || user.GetTaskInfo(this.activeTasks[i]).Status == TaskStatus.Finish)
            {
                ++output;
            }
            else
            {
                break;
            }
        }
        
        // II. 激活皮肤
        if(output == 0)
        {
            // Reached only when all tasks are done. The skin group's current skin is returned, or
            // 0 when there is no group.
            if (string.IsNullOrEmpty(this.skinId))
            {
                output = 0;
            }
            else
            {
                output = user.GetSkinStatus(this.skinId).CurrSkin;
            }
        }
        return output;
    }

    public string SkinPath(int index_)
    {
        // The first call per index fixes the folder choice; later calls return the cached path.
        if (!_skinPath.ContainsKey(index_))
        {

            if (GameConfig.IsLowMemoryDevice())
            {
                // Low Memory
                _skinPath.Add(index_, string.Format("Assets/Art/AbResources/HopEnv/Areas_s/{0}/{1}_{2}.prefab", AreaConfig.Current.itemDic[areaId].UnlockResourceName(), this.id, index_));
            }
            else
            {
                // AreaConfig must contain areaId, otherwise the dictionary indexer throws.
                _skinPath.Add(index_, string.Format("Assets/Art/AbResources/HopEnv/Areas/{0}/{1}_{2}.prefab", AreaConfig.Current.itemDic[areaId].UnlockResourceName(), this.id, index_));
            }
        }
        return _skinPath[index_];
    }

    /// <summary>
    /// Same scheme as SkinPath, with a "_spine" suffix and its own cache.
    /// </summary>
    public string SkinSpinePath(int index_)
    {
        if(!_skinSpinePath.ContainsKey(index_))
        {
            if (GameConfig.IsLowMemoryDevice())
            {
                // Low Memory
                _skinSpinePath.Add(index_, string.Format("Assets/Art/AbResources/HopEnv/Areas_s/{0}/{1}_{2}_spine.prefab", AreaConfig.Current.itemDic[areaId].UnlockResourceName(), this.id, index_));
            }
            else
            {
                _skinSpinePath.Add(index_, string.Format("Assets/Art/AbResources/HopEnv/Areas/{0}/{1}_{2}_spine.prefab", AreaConfig.Current.itemDic[areaId].UnlockResourceName(), this.id, index_));
            }
        }
        return _skinSpinePath[index_];
    }

    public override string ToString()
    {
        return string.Format("[MapObjectItem] ToString id = {0}, activeTask = {1}, clickSound = {2}, clickAnim = {3}, clickPointId = {4}, clickPointId = {5}, skinAnim = {6}, areaId = {7}", id, activeTasks.Count, clickSound, clickAnim, clickPointId, skinId, skinAnim, areaId);
    }
}
