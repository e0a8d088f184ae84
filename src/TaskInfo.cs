/*
 * Holds one task's status, star cost and build timestamp for a user, and turns status changes into
 * follow-up work. Finishing a task makes every task listed as affected by it re-check its
 * prerequisites through AmendmentActiveStatus, which may move that task between Unactive and
 * Active. When events are on and the user is the current one, each change also sends tracking,
 * notifications, events and model-binding updates. Save data round-trips through
 * DeserializeFromJson and SerializeToJson.
 */
using System.Collections.Generic;

using QuabeRex.Utils;
using QuabeRex;

/// <summary>
/// 拥有某地图的任务信息
/// </summary>
public class TaskInfo
{
    private UserModel _user;
    private string _id;
    private TaskStatus _status;
    /// <summary>
    /// -1 means no build timestamp; SerializeToJson writes the value only when it is positive.
    /// </summary>
    private long _sBuildTime = -1;

    public int starNum { get; set; }

    public static string NewTaskEvent = "TaskInfoNewTask";

    public static string FinishTaskEvent = "TaskInfoFinishTask";
    
    public TaskInfo(UserModel user, string id)
    {
        _user = user;
        _id = id;
        TaskItem item = TaskConfig.Current.GetItem(_id);
        if (item != null)
        {
            // Without a config item, starNum keeps its default of 0.
            starNum = item.starCost;
        }
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // Status becomes the larger of the stored and current values by enum number, so loading
        // never moves a task back. Events are off here, but reaching Finish still re-checks the
        // affected tasks.
        SetStatus((TaskStatus)System.Math.Max(curJson.GetInt("status", (int)_status), (int)_status), false);
        int starNumConfig = curJson.GetInt("starNum", starNum);
        // A negative stored star count is ignored and the current value is kept.
        if (starNumConfig >= 0)
        {
            starNum = starNumConfig;
        }
        if (curJson["sBuildTime"] != null)
        {
            SBuildTime = TimeUtil.GetFixUTCTimestamp(curJson["sBuildTime"].l);
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject curJson = MTJSONObject.CreateDict();
        curJson.Set("status", (int)_status);
        curJson.Set("starNum", starNum);
        if (_sBuildTime > 0)
        {
            curJson.Set("sBuildTime", _sBuildTime);
        }
        return curJson;
    }
    
    public string Id
    {
        get { return _id; }
    }
    
    public TaskStatus Status
    {
        get { return _status; }
    }

    /// <summary>
    /// Sets the status.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetStatus(TaskStatus value, bool triggerEvent = true)
    {
        TaskStatus oldStatus = _status;
        _status = value;
        
        // The cascade runs whether or not events are triggered, and it passes the same flag on to
        // the affected tasks.
        if (_status == TaskStatus.Finish)
        {
            List<string> effectArray = TaskConfig.Current.GetEffectItems(_id);
            if (effectArray != null)
            {
                for (int i = 0; i < effectArray.Count; i++)
                {
                    TaskInfo effectTaskInfo = _user.GetTaskInfo(effectArray[i]);
                    effectTaskInfo.AmendmentActiveStatus(triggerEvent);
                }
            }
        }
        // Only the current user's tasks produce tracking, notifications, events and binder
        // updates.
        if (triggerEvent && _user.CurrUser)
        {
            if (_status == TaskStatus.Active)
            {
                Tracker.Instance.TrackTaskActive(this.Id);
                EventManager.ExecuteEvent(NewTaskEvent, Id);
            }
            else if (_status == TaskStatus.Build)
            {
                Tracker.Instance.TrackTaskBuild(_id);
                NotificationManager.Instance.NotifyTaskBuild(TaskConfig.Current.GetItem(_id).buildTime);
            }
            else if (_status == TaskStatus.Finish)
            {
                // Going straight from Active to Finish still records a build track, so a task that
                // skips the Build state is tracked as built.
                if (oldStatus == TaskStatus.Active)
                {
                    Tracker.Instance.TrackTaskBuild(_id);
                }
                else if (oldStatus == TaskStatus.Build)
                {
                    // When a task leaves Build for Finish, -1 is passed to the build notification.
                    NotificationManager.Instance.NotifyTaskBuild(-1);
                }
                Tracker.Instance.TrackTaskFinish(this);
                if (EventCutsceneTrigger.Current != null)
                {
                    EventCutsceneTrigger.Current.OnComplete(_id);
                }
                CharacterInfoManager.Current.OnTaskFinished(_id, true);
                AchievementConfig.Current.TryGotAchievementIds();
                EventManager.ExecuteEvent(FinishTaskEvent, Id);
            }
            GameManager.Instance.MarkUpdateMapResouceAssetsDownloaderByCurrUser();
            ModelBinder.OnPropChanged(ModelPropKey.UserTask.ToString(), _id);
        }

        return;
    }
    
    /// <summary>
    /// Amendments the status of the active.
    /// </summary>
    /// <param name="triggerEvent">If set to <c>true</c> trigger event.</param>
    public void AmendmentActiveStatus(bool triggerEvent)
    {
        TaskItem item = TaskConfig.Current.GetItem(_id);
        // Only Unactive and Active tasks with a config item are adjusted; Build and Finish tasks
        // are left alone.
        if ((Status != TaskStatus.Unactive && Status != TaskStatus.Active) || item == null)
        {
            return;
        }

        List<string> activeTaskArr = item.activeTaskArr;
        bool allFinish = true;
        for (int i = 0; i < activeTaskArr.Count; i++)
        {
            // 没有完成任务, 设置为unactive状态.
            if (_user.GetTaskInfo(activeTaskArr[i]).Status != TaskStatus.Finish)
            {
                allFinish = false;
                break;
            }
        }
        // Within this method, a task becomes Active exactly when all its prerequisites are
        // finished. With an empty prerequisite list, an Unactive task becomes Active.
        if (allFinish)
        {
            if (Status == TaskStatus.Unactive)
            {
                SetStatus(TaskStatus.Active, triggerEvent);
            }
        }
        else
        {
            if (Status == TaskStatus.Active)
            {
                SetStatus(TaskStatus.Unactive, triggerEvent);
            }
        }
    }

    public long SBuildTime
    {
        get
        {
            return _sBuildTime;
        }
        set
        {
            _sBuildTime = value;
        }
    }
    
    public override string ToString() 
    {
        return string.Format("[TaskInfo: Id={0}, TaskStatus={1}, sBuildTime={2}]", _id, _status, _sBuildTime);
    }
}
