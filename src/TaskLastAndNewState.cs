/*
 * Holds one user's last completed task, its UI index and the tasks that completion unlocked.
 * Setting LastCompleteTask to a non-empty key rebuilds the unlocked list from the task config's
 * effect items, keeping those whose status is Active or Build. WillHasAnimation then reports
 * whether any of them needs an unlock animation. Only the last task, its UI index and
 * lastCompleteTaskNotNull are written to JSON. On load, the unlocked list is rebuilt through the
 * same setter, and an empty or unknown task resets everything.
 */
using System.Collections.Generic;
using QuabeRex.Utils;


public class TaskLastAndNewState
{
    private UserModel user;
    /// <summary>
    /// Unlike LastCompleteTask, not cleared by ClearTaskLastAndNewState; within this class only
    /// Reset and loading change it.
    /// </summary>
    public string lastCompleteTaskNotNull = string.Empty;
    #region properties
    private string _lastCompleteTask = string.Empty;
    private int _lastCompleteTaskUiIndex = -1;
    private List<string> _newUnLockedTask = new List<string>();
    #endregion
    public TaskLastAndNewState(UserModel user)
    {
        this.user = user;
    }

    //专制上一次任务和新解锁的任务信息
    public void ClearTaskLastAndNewState()
    {
        // Setting LastCompleteTask to empty returns before the rebuild, so the unlocked list is
        // cleared separately.
        LastCompleteTaskUiIndex = -1;
        LastCompleteTask = string.Empty;
        _newUnLockedTask.Clear();
    }

    public TaskLastAndNewState Copy()
    {
        // The object initializer writes the backing fields, so the setter's rebuild does not
        // rerun. The unlocked list is a new list, and lastCompleteTaskNotNull is not carried over.
        return new TaskLastAndNewState(user)
        {
            _lastCompleteTask = LastCompleteTask,
            _newUnLockedTask = new List<string>(_newUnLockedTask),
            _lastCompleteTaskUiIndex = LastCompleteTaskUiIndex
        };
    }

    #region get,set

    public int LastCompleteTaskUiIndex
    {
        get { return _lastCompleteTaskUiIndex; }
        set { _lastCompleteTaskUiIndex = value; }
    }

    public string LastCompleteTask
    {
        get { return _lastCompleteTask; }
        set
        {
            _lastCompleteTask = value;
            // An empty or null key leaves the previous unlocked list as it is.
            if (string.IsNullOrEmpty(_lastCompleteTask)) return;

            _newUnLockedTask.Clear();

            var effectItems = TaskConfig.Current.GetEffectItems(_lastCompleteTask);
            if (effectItems != null)
                for (var i = 0; i < effectItems.Count; i++)
                {
                    // If completing task A lists B and C as effect items and only B is Active or
                    // Build, the list becomes [B].
                    var taskInfo = user.GetTaskInfo(effectItems[i]);
                    if (taskInfo.Status == TaskStatus.Active || taskInfo.Status == TaskStatus.Build)
                    {
                        AddNewUnlockedTask(effectItems[i]);
                    }
                }
        }
    }

    public List<string> NewUnlockedTask
    {
        get { return _newUnLockedTask; }
    }

    #endregion
    public bool WillHasAnimation()
    {
        foreach (var taskKey in _newUnLockedTask)
        {
            if (taskKey == null) continue;
            // True at the first key that is outside any group or first in its group; later members
            // of a group never trigger it.
            if (!TaskConfig.Current.IsInGroup(taskKey)) return true;
            if (TaskConfig.Current.IsGroupFirst(taskKey)) return true;
        }
        return false;
    }

    public void AddNewUnlockedTask(string taskKey)
    {
        _newUnLockedTask.Add(taskKey);
    }
    /// <summary>
    /// /新加验证
    /// </summary>
    public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
    {
        // A server override discards the saved state, whatever the JSON holds.
        if (type == UserDataDeserializeType.ServerOverride)
        {
            Reset();
            return;
        }

        if (curJson == null)
            return;
        // A missing key falls back to the current value. Assigning through the property also
        // rebuilds the unlocked list.
        LastCompleteTask = curJson.GetString("lastCompleteTask", _lastCompleteTask);
        LastCompleteTaskUiIndex = curJson.GetInt("lastCompleteTaskUiIndex", _lastCompleteTaskUiIndex);
        lastCompleteTaskNotNull = curJson.GetString("lastCompleteTaskNotNull", lastCompleteTaskNotNull);

        // A missing or empty saved value is taken from the loaded last task.
        if (string.IsNullOrEmpty(lastCompleteTaskNotNull))
            lastCompleteTaskNotNull = LastCompleteTask;
        if (string.IsNullOrEmpty(_lastCompleteTask))
        {
            Reset();
            return;
        }
        // The last task and every rebuilt unlocked key must exist in TaskConfig; otherwise the
        // whole state is reset.
        var item = TaskConfig.Current.GetItem(_lastCompleteTask);
        if (item == null)
        {
            Reset();
            return;
        }
        foreach (var key in _newUnLockedTask)
        {
            item = TaskConfig.Current.GetItem(key);
            if (item == null)
            {
                Reset();
                return;
            }
        }

    }

    public MTJSONObject SerializeToJson()
    {
        var obj = MTJSONObject.CreateDict();
        obj.Set("lastCompleteTask", _lastCompleteTask);
        obj.Set("lastCompleteTaskUiIndex", _lastCompleteTaskUiIndex);
        obj.Set("lastCompleteTaskNotNull", lastCompleteTaskNotNull);
        return obj;
    }

    /// <summary>
    /// Unlike ClearTaskLastAndNewState, this also clears lastCompleteTaskNotNull.
    /// </summary>
    public void Reset()
    {
        _lastCompleteTask = string.Empty;
        lastCompleteTaskNotNull = string.Empty;
        _lastCompleteTaskUiIndex = -1;

        _newUnLockedTask.Clear();
    }
}
