/*
 * Decides when to queue the rating (Evaluation) popup. Register hooks the user-level property, the
 * task-finished event and the room-completed event. Each path ends in AddAutoShowRequest, which
 * queues the popup only when enough time has passed since install and the user's rating count is
 * not above zero. Reaching level 47 arms a one-shot flag so that the next finished task can
 * trigger the popup.
 */
using QuabeRex;
using QuabeRex.Utils;


public class EvaluationBoxAutoShowChecker {
    const int LEVEL_FLAG = 47;
    const string TRIGGER_TASK = "T_BedroomTakeanap";
    const int HOURS_FLAG = 20;

    public void Register() {
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), HandleLevelFinished);
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
        EventManager.RegisterEvent<string>("RoomCompleted", HandleRoomFinished);
    }

    /// <summary>
    /// 作为第一次进游戏时间的标志
    /// 时间单位是Hour
    /// </summary>
    bool HasPlayedGameForCertainHours() {
        // 特殊情况以为着时间不到了
        if (GameManager.Instance != null && GameManager.Instance.User != null) {
            // The gap must exceed 36000 * 2 = 72000 timestamp units. With InstallTime 1000, this
            // returns true only from 73001 onwards.
            int current = (int)TimeUtil.GetUTCTimestamp();
            if (current - GameManager.Instance.User.InstallTime > 36000 * 2) {
                return true;
            }
        }
        return false;
    }

    void HandleLevelFinished(object value) {
        if (GameManager.Instance != null && GameManager.Instance.User != null) {
            // Fires only on the exact value 47, since this is an equality test.
            if (GameManager.Instance.User.CurrMaxLevel == LEVEL_FLAG) {
                // 触发所有属性是否为满，一旦一个属性未满值（Task Finished），就弹出Evaluation
                GameManager.Instance.User.RateStatus.TriggerOnAnyTaskFinished = true;
            }
        }
        return;
    }

    void HandleRoomFinished(string areaKey) {
        // Every completed room except the entrance counts.
        if (areaKey == "Name.Entrance") {
            return;
        }
        AddAutoShowRequest();
    }

    void HandleTaskFinished(string taskId) {
        if (taskId == TRIGGER_TASK) {
            AddAutoShowRequest();
        }
        else {
            if (QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.TriggerOnAnyTaskFinished) {
                AddAutoShowRequest();
                // The flag is cleared whether or not AddAutoShowRequest actually queued the popup,
                // so it arms a single attempt.
                QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.TriggerOnAnyTaskFinished = false;
            }
        }
    }

    void AddAutoShowRequest() {
        if (!HasPlayedGameForCertainHours()) {
            return;
        }

        if (GameManager.Instance != null && GameManager.Instance.User != null) {
            // A rating count above zero stops this path from queuing the popup.
            if (GameManager.Instance.User.RateStatus.Times > 0) {
                return;
            }
        }

        var request = new AutoShowRequest(PopupPanelType.Evaluation, null,
                                          null, PopupPanelWayType.Normal);
        PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(request, true);
    }

    public void Unregister() {

    }
}
