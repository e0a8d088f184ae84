/*
 * Plays through the game's progress from the map: star-funded home building tasks with what each
 * finished task unlocks, then levels 1 to 5 in order through the map's Play button. BuildTask
 * opens the home's task tab through OpenHome and shortens the task's build time so its building
 * can be finished at once. StartLevel and PlayTutorial reuse PlayLevelTests' PlayHint and
 * SwapAndSettle to move pieces. Each tap waits through RunUntil until blocking cutscenes, boxes
 * and environment changes have settled.
 */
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
        // Five stars pay for the five tasks built below, one star each.
        user.StarInfo.AddStar(5, TrackGotSource.PassLevel);
        BuildTask("T_GardenSofa");
        BuildTask("T_GardenLamp");
        // Finishing both garden tasks brings up the room's completion box, which is closed before
        // the next task.
        Tap(Shown<RoomCompeleteBox>(), "Close");

        // The tree's task ends with its done cutscene, which has the map show the tree.
        BuildTask("T_BedroomCleanWishtree");
        // Just after the tap the tree still has skin -1. It turns to 1 within five seconds, once
        // the done cutscene has played.
        Assert.Equal(-1, MapWishingTree.instance.CurrentSkinIndex);
        Assert.True(RunUntil(() => MapWishingTree.instance.CurrentSkinIndex == 1, 5));

        OpenHome();
        // The social toggle stays hidden until the neighbours task is finished. After that it
        // shows, becomes interactable, switches the home to Social, and Back returns it to Normal.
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
        // Nothing to do when the task tab is already open.
        if (HopEnvController.Current.Status == HopEnvStatus.Task) {
            return;
        }
        // Tapping Home is attempted only after block cutscenes end and the home is back to Normal.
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
        // Lowering SBuildTime by the task's whole buildTime makes its build time count as run out,
        // with no waiting.
        info.SBuildTime -= TaskConfig.Current.GetItem(taskId).buildTime;
        MapBuildingInfoObject building = null;
        // The building is found by task id among all map buildings. The wait ends only when its
        // finished marker is active and no block cutscene is running.
        Assert.True(RunUntil(() => !CutsceneManager.Current.Has(CutsceneStartType.Block)
            && (building = System.Array.Find(Object.FindObjectsOfType<MapBuildingInfoObject>(), b => b.id == taskId)) != null && building.finished.activeSelf, 10));
        EventSystem.Tap(building.gameObject);
        Assert.Equal(TaskStatus.Finish, info.Status);
    }

    [Fact]
    public void Levels_OneToFourWonByDrags_Level2TutorialSwapMatches_BackQuitsLevel5() {
        Run(PlayToLevel5);
    }

    private static void PlayToLevel5() {
        Launch();
        // Each pass starts the next level from the map. Level 5 is only started, and the loop
        // breaks so that it can be quit below.
        for (int id = 1; id <= 5; id++) {
            LevelController controller = StartLevel(id);
            Assert.Equal(id, controller.level.id);
            if (id == 5) {
                break;
            }
            if (id == 2) {
                PlayTutorial(controller);
            }
            while (controller.PlayStep == LevelPlayStep.Playing) {
                PlayLevelTests.PlayHint();
            }
            Assert.True(controller.level.isComplete);
            UILevelReward reward = Shown<UILevelReward>();
            // The reward is tapped again each frame until the map scene returns, for at most 30
            // seconds.
            Assert.True(RunUntil(() => { EventSystem.Tap(reward.gameObject); return GameManager.Instance.isMapScene(); }, 30));
            if (id == 1) {
                // StartPropConf: passing level 1 unlocks the colour bomb, whose claim box comes up on the map.
                Tap(Shown<PropClaimBox>(), "Claim");
            }
        }

        Assert.True(RunUntil(() => LevelController.Current.CheckQuitLevel() && UIManager.Instance.backBlockTime <= 0, 10));
        Input.PressKey(KeyCode.Escape);
        RunFrames(1);
        Input.ReleaseKey(KeyCode.Escape);
        LevelQuit quit = Shown<LevelQuit>();
        Tap(quit, "Quit");
        Assert.Equal(GameResult.Quit, GameManager.Instance.GameResult);
        Assert.True(RunUntil(() => LevelStart.Current != null && LevelStart.Current.gameObject.activeSelf && !quit.gameObject.activeSelf, 20));
    }

    // The map's play button opens the next level's start box, whose Play plays it (level 2's box first teaches the striped booster).
    private static LevelController StartLevel(int id) {
        // Play is tapped only on a Normal home with no block cutscene and no box on screen.
        Assert.True(RunUntil(() => HopEnvController.Current != null && HopEnvController.Current.Status == HopEnvStatus.Normal
            && !CutsceneManager.Current.Has(CutsceneStartType.Block) && !UIBoxOverlay.HasBox(), 20));
        Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonPlay");
        LevelStart start = Shown<LevelStart>();
        // A tutorial is active only on level 2's start box, and tapping its first booster ends it.
        Assert.Equal(id == 2, TutorManager.isTutorAct());
        if (id == 2) {
            EventSystem.Tap(start.props[0].gameObject);
            Assert.False(TutorManager.isTutorAct());
        }
        EventSystem.Tap(start.buttonPlay.gameObject);
        Assert.True(RunUntil(() => LevelController.Current != null && LevelController.Current.IsOperatable(), 30));
        // Seeding Unity's random generator with the level id gives the same random sequence each
        // time that level is played.
        Random.InitState(id);
        return LevelController.Current;
    }

    // Level 2's moves step goes on by a tap to the swap step, whose taught swap of (0,0) and (0,1) matches and costs a move.
    private static void PlayTutorial(LevelController controller) {
        tutoBtn view = null;
        Assert.True(RunUntil(() => (view = Object.FindObjectOfType<tutoBtn>()) != null && view.npcViews[0].text.langKey == "tutor.desc.2", 10));
        // Thirty frames pass before the tap, so the overlay takes it once its touch delay is over.
        RunFrames(30);
        EventSystem.Tap(view.gameObject);
        Assert.True(RunUntil(() => (view = Object.FindObjectOfType<tutoBtn>()) != null && view.npcViews[0].text.langKey == "tutor.desc.3", 10));
        Assert.Equal("Swap these two pieces to line up three of the same color.", view.npcViews[0].text.GetComponent<Text>().text);
        int moves = controller.level.moves;
        ElementModel first = controller.level.currentGrid.GetCellAt(0, 0).element;
        PlayLevelTests.SwapAndSettle(0, 0, 0, 1);
        // The swap costs one move, and neither (0,0) nor (0,1) still holds the first piece. That
        // means it was cleared in a match rather than swapped back.
        Assert.Equal(moves - 1, controller.level.moves);
        Assert.NotSame(first, controller.level.currentGrid.GetCellAt(0, 0).element);
        Assert.NotSame(first, controller.level.currentGrid.GetCellAt(0, 1).element);
        Assert.False(TutorManager.isTutorAct());
    }
}
