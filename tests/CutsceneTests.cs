/*
 * Drives the game's cutscenes in fresh game starts: finishing the Garden's last task with its
 * build cutscene, room-complete box, mail and mail tutorial; map feedback on entering the map,
 * tapping the sofa and coming back from a won level; and the Story with its bubble, letter,
 * subtitle and skip button. The scenarios that check which cutscenes start call RecordStarts
 * before Launch, so the list holds every start in order, launch-time ones first. The other checks
 * read HopEnvController's status, the popups GamePlayer.Shown waits for, and the Cutscene's own
 * CutsceneFinished event.
 */
using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CutsceneTests {
    [Fact]
    public void FinishLastGardenTask_BuildCutsceneThenRoomCompleteBoxThenMailAndItsTutorial() {
        GamePlayer.Run(FinishGarden);
    }

    // The sofa is done and the lamp's build time has run out: tapping the lamp's building finishes
    // the Garden's last task, and its end-build cutscene and the Garden's event follow.
    private static void FinishGarden() {
        // Recording begins before Launch so that the cutscenes started while the map comes up are
        // caught too; registering afterwards would miss EnterMap_Welcome.
        List<string> started = RecordStarts();
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        user.GetTaskInfo("T_GardenSofa").SetStatus(TaskStatus.Finish);
        TaskInfo lamp = user.GetTaskInfo("T_GardenLamp");
        // The lamp's build start is put back by exactly its configured buildTime, so the build
        // counts as run out when the building is tapped; with a buildTime of 600, SBuildTime lies
        // 600 behind the current timestamp.
        lamp.SBuildTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp() - TaskConfig.Current.GetItem("T_GardenLamp").buildTime;
        lamp.SetStatus(TaskStatus.Build);
        GamePlayer.RunFrames(2);
        EventSystem.Tap(System.Array.Find(Object.FindObjectsOfType<MapBuildingInfoObject>(), b => b.id == "T_GardenLamp").gameObject);

        GamePlayer.Shown<RoomCompeleteBox>();
        // Only the last two names are compared, because launch-time cutscenes such as
        // EnterMap_Welcome sit earlier in the list.
        Assert.Equal(new[] { "Done_GardenLamp", "Event_GardenDone" }, started.GetRange(started.Count - 2, 2));
        Assert.Equal(HopEnvStatus.Cutscene, HopEnvController.Current.Status);
        // While the room-complete box is up the mail isn't there yet; closing the box is what
        // leads on to it.
        Assert.Null(MailManager.current.GetMailData("mail_garden"));

        EventSystem.Tap(RoomCompeleteBox.Current.close.gameObject);
        Assert.True(GamePlayer.RunUntil(() => MailManager.current.GetMailData("mail_garden") != null, 10));
        Assert.Equal("Mail_GardenDone", started[started.Count - 1]);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);

        // The mail's cutscene then shows the mail tutorial and waits until the mailbox it points at is tapped.
        Assert.True(GamePlayer.RunUntil(() => TutorialManager.Current.Tutorial != null, 10));
        // Tutorial "1.Mail" matches the tutorial id 1 that is checked as completed once the
        // mailbox is tapped.
        Assert.Equal("1.Mail", TutorialManager.Current.Tutorial.name);
        GamePlayer.RunFrames(30);
        // The mail cutscene stays held while its tutorial waits, and ends only after the mailbox
        // tap.
        Assert.True(CutsceneManager.Current.Has("Mail_GardenDone"));
        EventSystem.Tap(GameObject.Find("MapButtonEntry/MailBox/Content"));
        Assert.Null(TutorialManager.Current.Tutorial);
        GamePlayer.Shown<MailBoxUI>();
        Assert.True(user.IsCompletedTutorialId(1));
        Assert.True(GamePlayer.RunUntil(() => !CutsceneManager.Current.Has("Mail_GardenDone"), 5));
    }

    [Fact]
    public void MapFeedback_EnteringMapAndTappingSofaPlayTheirCutscenes() {
        GamePlayer.Run(PlayMapFeedback);
    }

    private static void PlayMapFeedback() {
        List<string> started = RecordStarts();
        GamePlayer.Launch();
        Assert.Equal(new[] { "EnterMap_Welcome" }, started);

        TapSofa();
        Cutscene feedback = CutsceneManager.Current.Get(CutsceneStartType.Feedback);
        Assert.Equal("Click_Sofa", feedback.name);
        // The local reference is never reassigned, so this wait passes only once Unity's equality
        // reports the cutscene object as destroyed.
        Assert.True(GamePlayer.RunUntil(() => feedback == null, 10));
        // The Sofa's feedback answers only the first tap of a run.
        TapSofa();
        // A second tap in the same run starts no feedback cutscene at all.
        Assert.False(CutsceneManager.Current.Has(CutsceneStartType.Feedback));
    }

    private static void TapSofa() {
        EventSystem.Tap(MapManager.Current.Environments["Sofa"].gameObject);
    }

    [Fact]
    public void MapFeedback_BackFromWonLevelPlaysWinFeedback() {
        GamePlayer.Run(BackFromWin);
    }

    private static void BackFromWin() {
        List<string> started = RecordStarts();
        GamePlayer.Launch();
        // Setting the result to Win before going back to the map is what makes the map play
        // LevelWin_Cheer after the welcome.
        GameManager.Instance.GameResult = GameResult.Win;
        GameManager.Instance.GotoMapScene();
        Assert.True(GamePlayer.RunUntil(() => started.Count > 1, 20));
        Assert.Equal(new[] { "EnterMap_Welcome", "LevelWin_Cheer" }, started);
    }

    [Fact]
    public void Story_ShowsBubbleThenLetterWithSubtitle() {
        GamePlayer.Run(PlayStory);
    }

    private static void PlayStory() {
        GamePlayer.Launch();
        GameObject head = MapManager.Current.Charactors["C1"].headRoot;
        // The true arguments include inactive objects, so the subtitle Text is found before the
        // letter shows it.
        Text subtitle = Letter.Current.GetComponentInChildren<SubtitlePlayer>(true).GetComponentInChildren<Text>(true);
        Cutscene story = CutsceneManager.Current.Play("Story", CutsceneStartType.Event, true);
        bool finished = false;
        // The flag lets the test tell the subtitle phase, where the story is still running, from
        // its end.
        story.CutsceneFinished += (sender, e) => finished = true;

        // The bubble must first appear over C1's head and then go away before the letter's
        // subtitle is awaited.
        Assert.True(GamePlayer.RunUntil(() => Bubble() != null && Bubble().target == head, 5));
        Assert.True(GamePlayer.RunUntil(() => Bubble() == null, 5));
        Assert.True(GamePlayer.RunUntil(() => subtitle.text == "The house is yours now.", 10));
        Assert.True(SkipButton.Current.IsShow);
        Assert.False(finished);
        Assert.True(GamePlayer.RunUntil(() => finished, 10));
        // The letter is destroyed when the story finishes, so Letter.Current reads as null.
        Assert.True(Letter.Current == null);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
    }

    /// <summary>
    /// Returns the bubble only while its content is active in the hierarchy, so a bubble that
    /// exists but is hidden counts as absent.
    /// </summary>
    private static ImaginationBubble Bubble() {
        ImaginationBubble bubble = Object.FindObjectOfType<ImaginationBubble>();
        return bubble != null && bubble.content.activeInHierarchy ? bubble : null;
    }

    [Fact]
    public void SkipButton_SkipsStoryToItsEnd() {
        GamePlayer.Run(SkipStory);
    }

    private static void SkipStory() {
        GamePlayer.Launch();
        Cutscene story = CutsceneManager.Current.Play("Story", CutsceneStartType.Event, true);
        bool finished = false;
        story.CutsceneFinished += (sender, e) => finished = true;
        GamePlayer.RunFrames(3);
        Assert.True(BlackBar.Current.IsShow);
        Assert.True(SkipButton.Current.IsShow);

        // The letter that the skip shows logs no exception in the frames after.
        System.IO.TextWriter console = System.Console.Error;
        // Standard error is captured only around the skip tap and the 30 frames after it; finally
        // restores the old writer even when the tap throws, so later runs don't write into this
        // one.
        System.IO.StringWriter logged = new System.IO.StringWriter();
        System.Console.SetError(logged);
        try {
            EventSystem.Tap(SkipButton.Current.gameObject);
            GamePlayer.RunFrames(30);
        } finally {
            System.Console.SetError(console);
        }
        // A plain substring search: any captured text containing "Exception" fails the test.
        Assert.DoesNotContain("Exception", logged.ToString());
        Assert.True(finished);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
        Assert.False(BlackBar.Current.IsShow);
        Assert.False(SkipButton.Current.IsShow);
    }

    [Fact]
    public void SkipButton_WhileLetterShowsClosesTheLetter() {
        GamePlayer.Run(SkipLetter);
    }

    private static void SkipLetter() {
        GamePlayer.Launch();
        Cutscene story = CutsceneManager.Current.Play("Story", CutsceneStartType.Event, true);
        bool finished = false;
        story.CutsceneFinished += (sender, e) => finished = true;
        // Up to 90 seconds for the story to reach the letter, marked by its Nodes child turning
        // active.
        Assert.True(GamePlayer.RunUntil(() => Letter.Current.transform.Find("Nodes").gameObject.activeSelf, 90));
        Assert.True(SkipButton.Current.IsShow);

        EventSystem.Tap(SkipButton.Current.gameObject);
        // A single frame after the skip is enough for the story to finish, the letter to go and
        // the skip button to hide.
        GamePlayer.RunFrames(1);
        Assert.True(finished);
        Assert.Null(Letter.Current);
        Assert.False(SkipButton.Current.IsShow);
    }

    private static List<string> RecordStarts() {
        List<string> started = new List<string>();
        // The handler is never removed; it lives in this start's load context, which
        // GamePlayer.Run unloads after the scenario.
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, (cutscene, type) => started.Add(cutscene.name));
        return started;
    }
}
