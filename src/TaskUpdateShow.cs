/*
 * Reconciles saved task progress with the current task config and shows a popup that hands back
 * the resulting star difference. MergeData brings finished or building tasks to their configured
 * star cost, finishes tasks whose build time is now zero and whole groups, and adds the stars of
 * removed tasks into the static starNum; Show reports whether any stars are pending. The panel
 * displays starNum, and ConfirmUpdate grants it as an award, marks user data dirty and clears the
 * count. starNum is saved and loaded with the user data.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class TaskUpdateShow : PopupPanel
{
	/// <summary>
	/// The current.
	/// </summary>
	public static TaskUpdateShow current;

	/// <summary>
	/// The content.
	/// </summary>
	public Text contentReduce, contentAdd, contentModify;
	public Button btn_ok;

	public GameObject go_star;
	public Text text_starNum;

	SystemAwardItem starAward;

	private static int starNum;

	protected override void Awake()
	{
		base.Awake();

		// Static reference to the open panel, cleared again in OnDestroy.
		current = this;
	}

	private void Start()
	{
		text_starNum.text = "X" + starNum;
		var flyProp = go_star.AddComponent<FlyProp>();
		// The award is fixed from starNum at Start, so a later MergeData does not change what
		// ConfirmUpdate grants.
		starAward = new SystemAwardItem(SysteItemType.Star, 0, starNum);
		flyProp.item = starAward;

		contentReduce.gameObject.SetActive(true);
		contentAdd.gameObject.SetActive(false);
		contentModify.gameObject.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		current = null;
	}

	/// <summary>
	/// 合併json配置、使用者資料，自動更新任務狀態
	/// </summary>
	/// <param name="user">User.</param>
	/// <param name="reduceTaskList">Reduce task list.</param>
	public static void MergeData(UserModel user, List<TaskInfo> reduceTaskList)
	{
		if (user == null)
		{
			Debug.LogError("[TaskUpdateShow][MergeData] user is null");
			return;
		}

		// 更新task当前状态
		var tasks = TaskConfig.Current.items;
		foreach (var key in tasks.Keys)
		{
			var taskInfo = user.GetTaskInfo(key);
			var taskItem = tasks[key];

			if (taskInfo.Status == TaskStatus.Finish || taskInfo.Status == TaskStatus.Build)
			{
				// 若星星數量在配置中修改，同步更新user json資料（仅针对已完成或建造中的任务，正在進行中的任务暂时不處理）
				if (taskInfo.starNum != taskItem.starCost)
				{
					// Stored 5 stars with a config cost now at 3 adds 2 to starNum and stores 3; a
					// cost raised to 7 subtracts 2 instead.
					starNum += taskInfo.starNum - taskItem.starCost;
					taskInfo.starNum = taskItem.starCost;
				}
			}

			// build任務 已完成(config buildTime 為零: 任务提前完成)
			if (taskInfo.Status == TaskStatus.Build && taskItem.buildTime == 0)
			{
				taskInfo.SetStatus(TaskStatus.Finish, true);

				// Records the task as the last one completed, just as a normal build completion
				// would.
				user.taskLastAndNewState.LastCompleteTaskUiIndex = 0;
				user.taskLastAndNewState.LastCompleteTask = key;
				user.taskLastAndNewState.lastCompleteTaskNotNull = key;
			}

			// Group中，第一個進度為Finish，其他未完成都自動轉Finish
			if (taskInfo.Status == TaskStatus.Finish && TaskConfig.Current.IsGroupFirst(key))
			{
				List<String> groups = TaskConfig.Current.GetGroups(taskItem.groupHead);
				bool font = false;

				// Walks the group from last to first; once a finished task is met, every earlier
				// task is set to Finish, while tasks after the last finished one are left alone.
				for (int i = groups.Count - 1; i >= 0; i--)
				{
					TaskInfo info = user.GetTaskInfo(groups[i]);
					if (!font && info.Status == TaskStatus.Finish)
					{
						font = true;
					}

					if (!font) continue;

					if (info.Status != TaskStatus.Finish)
					{
						info.SetStatus(TaskStatus.Finish, false);
					}
				}
			}
		}

		// 計算被删除task的星星數量，BUG 131022_01- 任務提前 修改為： 增加Build狀態的統計
		foreach (var info in reduceTaskList)
		{
			if (info.Status == TaskStatus.Finish || info.Status == TaskStatus.Build)
			{
				// Only stars spent on finished or building tasks are returned; stars of removed
				// tasks in other states are not counted.
				starNum += info.starNum;
			}
		}

		// 避免錯誤值
		if (starNum < 0)
		{
			// Clamps negative totals, which can come from raised star costs, so Show and the award
			// never see a negative number.
			starNum = 0;
		}
	}

	/// <summary>
	/// 重置
	/// </summary>
	public static void ClearData()
	{
		starNum = 0;
	}

	public static void DeserializeFromJson(UserModel user, MTJSONObject curJson)
	{
		// A missing key keeps the current value.
		starNum = curJson.GetInt("taskStarNum", starNum);
	}

	public static MTJSONObject SerializeToJson()
	{
		var curJson = MTJSONObject.CreateDict();
		curJson.Add("taskStarNum", starNum);

		return curJson;
	}

	public static void UpdateJson(ref MTJSONObject curJson, int dataVersion)
	{
		// Only data at version 3 has its old tasksUpdate entry dropped.
		if (dataVersion == 3)
		{
			var tasksUpdateObj = curJson.Get("tasksUpdate");
			if (tasksUpdateObj != null)
			{
				curJson.Remove("tasksUpdate");
			}
		}
	}

	/// <summary>
	/// 是否可以显示更新弹出Panel
	/// </summary>
	/// <returns><c>true</c>, if show was caned, <c>false</c> otherwise.</returns>
	public static bool Show()
	{
		if (starNum > 0)
		{
			return true;
		}

		return false;
	}

	public void ConfirmUpdate()
	{
		// Disabling the button stops a second click from granting the award again.
		btn_ok.interactable = false;
		FlyProp flyProp = go_star.GetComponent<FlyProp>();

		QuabeRex.Singleton<GameManager>.Instance.User.GetAward(starAward, TrackGotSource.TaskUpdate);
		QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();

		// The count is cleared right after the grant, so the next Show returns false until
		// MergeData finds new differences.
		ClearData();

		flyProp.Fly();
		PopupPanelManager.Current.HideTaskUpdateUI(this, PopupPanelCloseType.Close);
	}
}
