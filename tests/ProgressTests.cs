using CinemaDirector;
using QuabeRex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GamePlayer;

public class ProgressTests {
    [Fact]
    public void Tasks_AfterGarden_TreeAppearsAtItsTaskEnd_NeighboursTabOpens_NapPlaysStoryLetter() {
        Run(BuildHomeAfterGarden);
    }

    private static void BuildHomeAfterGarden() {
        Launch();
        UserModel user = GameManager.Instance.User;
        user.StarInfo.AddStar(5, TrackGotSource.PassLevel);
        BuildTask("T_GardenSofa");
        BuildTask("T_GardenLamp");
        Tap(Shown<RoomCompeleteBox>(), "Close");

        // The tree's task ends with its done cutscene, which has the map show the tree.
        BuildTask("T_BedroomCleanWishtree");
        Assert.Equal(-1, MapWishingTree.instance.CurrentSkinIndex);
        Assert.True(RunUntil(() => MapWishingTree.instance.CurrentSkinIndex == 1, 5));

        OpenHome();
        GameObject neighbours = MapUIInfo.Current.transform.Find("MapUISocialToggle").gameObject;
        Assert.False(neighbours.activeSelf);
        BuildTask("T_EntranceMeettheNeighbors");
        OpenHome();
        Assert.True(neighbours.activeSelf);
        Assert.True(RunUntil(() => neighbours.GetComponent<Toggle>().interactable, 5));
        EventSystem.Tap(neighbours);
        Assert.True(RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Social, 5));
        Tap(MapUIInfo.Current, "Back");
        Assert.True(RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Normal, 5));

        // EventConfig plays the story once the nap's done cutscene is over: the letter with its subtitle.
        Text subtitle = Letter.Current.GetComponentInChildren<SubtitlePlayer>(true).GetComponentInChildren<Text>(true);
        BuildTask("T_BedroomTakeanap");
        Assert.True(RunUntil(() => CutsceneManager.Current.Has("Story"), 10));
        Assert.True(RunUntil(() => subtitle.text == "The house is yours now.", 10));
        Assert.True(RunUntil(() => !CutsceneManager.Current.Has("Story"), 10));
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
    }

    private static void OpenHome() {
        if (HopEnvController.Current.Status == HopEnvStatus.Task) {
            return;
        }
        RunUntil(() => !CutsceneManager.Current.Has(CutsceneStartType.Block) && HopEnvController.Current.Status == HopEnvStatus.Normal, 5);
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonHome");
        Assert.True(RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Task, 5));
        RunFrames(2);
    }

    // The task's entry in the home's task tab spends its star; once its build time has run out, a tap on its building finishes it.
    private static void BuildTask(string taskId) {
        OpenHome();
        Tap(MapUIInfo.Current, "MapUITask/Items/" + taskId);
        TaskInfo info = GameManager.Instance.User.GetTaskInfo(taskId);
        Assert.Equal(TaskStatus.Build, info.Status);
        info.SBuildTime -= TaskConfig.Current.GetItem(taskId).buildTime;
        MapBuildingInfoObject building = null;
        Assert.True(RunUntil(() => !CutsceneManager.Current.Has(CutsceneStartType.Block)
            && (building = System.Array.Find(Object.FindObjectsOfType<MapBuildingInfoObject>(), b => b.id == taskId)) != null && building.finished.activeSelf, 10));
        EventSystem.Tap(building.gameObject);
        Assert.Equal(TaskStatus.Finish, info.Status);
    }
}
