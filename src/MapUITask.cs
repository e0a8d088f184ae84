using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Task tab of the map screen (HopEnvStatus.Task): one entry per open task, made from the item
/// template (children "Icon" Image, "Star" Text and a UITextLanguage whose key ends in the task id,
/// a Button on its root). An open task is an Active one, or for a task group the first task of the
/// chain not yet finished when it is Active. Tapping an entry spends the task's stars and starts
/// its build; without enough stars the add-star box opens. The star gift bar (MapUIGift) is a
/// child and reads taskLastAndNewState, the user's last paid task as it was when the tab opened.
/// </summary>
public class MapUITask : MapUIBase
{
    [SerializeField]
    Transform _itemsHolder;
    [SerializeField]
    GameObject _itemTemplate;
    [SerializeField]
    AdsButtonTask _adsButton;

    MapUIGift _gift;
    MapUIInfo _mapUIInfo;
    List<GameObject> _items = new List<GameObject>();
    TaskLastAndNewState _taskLastAndNewState;

    public TaskLastAndNewState taskLastAndNewState
    {
        get { return _taskLastAndNewState; }
    }

    protected override void Awake()
    {
        base.Awake();
        _gift = GetComponentInChildren<MapUIGift>(true);
        _mapUIInfo = GetComponentInParent<MapUIInfo>();
        _itemTemplate.SetActive(false);
        _taskLastAndNewState = new TaskLastAndNewState(GameManager.Instance.User);
    }

    public override void Show()
    {
        base.Show();

        UserModel user = GameManager.Instance.User;
        if (_adsButton != null)
        {
            _adsButton.CheckVisibleAndSetActive();
        }
        // The paid task is shown to the gift bar once; the user's record is cleared so the next
        // opening does not replay it.
        _taskLastAndNewState = user.taskLastAndNewState.Copy();
        user.taskLastAndNewState.ClearTaskLastAndNewState();

        UpdateView();
        _gift.Show();
    }

    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        _gift.Hide();
        base.Hide(delay, status, cutscene, type);
    }

    public void UpdateView()
    {
        if (!IsActive())
        {
            return;
        }

        List<string> tasks = GetOpenTasks(GameManager.Instance.User);
        for (int i = 0; i < tasks.Count; i++)
        {
            if (i == _items.Count)
            {
                GameObject item = GameObject.Instantiate(_itemTemplate) as GameObject;
                item.transform.SetParent(_itemsHolder);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                _items.Add(item);
            }
            SetItem(_items[i], tasks[i]);
        }

        for (int i = tasks.Count; i < _items.Count; i++)
        {
            _items[i].SetActive(false);
        }
    }

    void SetItem(GameObject item, string taskId)
    {
        TaskItem taskItem = TaskConfig.Current.GetItem(taskId);
        item.name = taskId;
        item.SetActive(true);
        item.transform.Find("Icon").GetComponent<Image>().sprite = AssetUtility.CreateTaskIcon(taskItem.icon);
        item.transform.Find("Star").GetComponent<Text>().text = taskItem.starCost.ToString();
        item.GetComponentInChildren<UITextLanguage>(true).langKeyTail = taskId;

        Button button = item.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => OnTaskClick(taskId));
    }

    List<string> GetOpenTasks(UserModel user)
    {
        TaskConfig config = TaskConfig.Current;
        List<string> tasks = new List<string>();
        foreach (string id in user.GetTasks(TaskStatus.Active))
        {
            if (config.IsInGroup(id))
            {
                List<string> group = config.GetGroups(config.GetItem(id).groupHead);
                if (group.Find(key => user.GetTaskInfo(key).Status != TaskStatus.Finish) != id)
                {
                    continue;
                }
            }
            tasks.Add(id);
        }
        return tasks;
    }

    public void OnTaskClick(string taskId)
    {
        if (!IsActive() || (CutsceneManager.Current != null && CutsceneManager.Current.Has(CutsceneStartType.Block)))
        {
            return;
        }

        UserModel user = GameManager.Instance.User;
        TaskInfo info = user.GetTaskInfo(taskId);
        TaskItem item = TaskConfig.Current.GetItem(taskId);
        if (item == null || info.Status != TaskStatus.Active)
        {
            return;
        }

        SoundManager.Instance.ButtonOn();
        if (user.StarInfo.Star < item.starCost)
        {
            PopupPanelManager.Current.ShowAddStarBox();
            return;
        }

        int uiIndex = GetOpenTasks(user).IndexOf(taskId);
        user.StarInfo.ReduceStar(item.starCost, UseStarSourceType.Task);
        UserInfo.Current.starPropertyView.Decrease(item.starCost);

        info.starNum = item.starCost;
        info.SBuildTime = TimeUtil.GetUTCTimestamp();
        info.SetStatus(TaskStatus.Build);

        user.taskLastAndNewState.LastCompleteTaskUiIndex = uiIndex;
        user.taskLastAndNewState.LastCompleteTask = taskId;
        user.taskLastAndNewState.lastCompleteTaskNotNull = taskId;

        // The map screen closes to the map, where the build cutscene starts.
        _mapUIInfo.Hide(HopEnvStatus.Normal, item.sBuildCutsceneId, CutsceneStartType.Task);
    }
}
