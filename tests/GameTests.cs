/*
 * Drives the game through Phone.Play with scripts of tap, drag, wait, send and show commands, then
 * checks the text each run prints. Stage builds the script pieces for the game scene: signing in
 * as guest or member, opening a stage from the select scene, clearing it by the debug button and
 * sending a chosen option. Of joins those pieces in order. Each test starts a WebStandIn for the
 * server and reads the dumps through Phone.Shown, whose index follows the run's show commands from
 * zero, and counts lines with Stage.Count.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game scene's jobs, run through the start with the web stand-in.</summary>
public static class Stage
{
    /// <summary>
    /// Both sign-ins wait for the title, tap their button, agree and wait again. The member run
    /// waits 5 s instead of 3 and is paired with "3" as Play's third argument, where guest runs
    /// pass null.
    /// </summary>
    public static readonly string[] GuestIn = { "wait 3", "tap GuestBtn", "wait 0.5", "tap AgreeBtn", "wait 3" };
    public static readonly string[] MemberIn = { "wait 3", "tap StartBtn", "wait 0.5", "tap AgreeBtn", "wait 5" };

    /// <summary>The commands that open stage n from the select scene.</summary>
    public static string[] Open(int n)
    {
        // The number is appended after a fixed 0, so Open(2) taps CharaSelectIphone_02, and a
        // number above 9 gives three digits. The confirm popup's return button starts the stage,
        // and the 2 s wait covers the change of scene.
        return new[] { "tap CharaSelectIphone_0" + n, "wait 0.5", "tap SelectCharaConfirm/Popup/ReturnBtn", "wait 2" };
    }

    /// <summary>
    /// DebugClearBtn ends the stage as cleared without any answers. The clear popup's return button
    /// then leads back to the select scene, so Open can follow directly.
    /// </summary>
    public static string[] Clear() { return new[] { "tap DebugClearBtn", "wait 0.5", "tap GameClearScreen/Popup/ReturnBtn", "wait 2.5" }; }

    public static string[] Send(int choice, double wait)
    {
        // Taps option number choice, sends it and waits for the reply, so Send(1, 5.5) gives "tap
        // Wrap/SelectMsg_1", "tap BtnSend", "wait 5.5".
        return new[] { "tap Wrap/SelectMsg_" + choice, "tap BtnSend", "wait " + wait };
    }

    public static string[] Of(params string[][] parts) { return parts.SelectMany(p => p).ToArray(); }

    /// <summary>
    /// The part is escaped so it matches literally. In "color=(0.94,0.40,0.57)" the brackets and
    /// dots would otherwise be read as regex syntax. Matches do not overlap.
    /// </summary>
    public static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }
}

public class GameStageOneTests
{
    [Fact]
    public void GuestPicksSendsMissesAndClearsStageOneAndKeepsIt()
    {
        // One save dir serves both runs, so the second run sees the clear saved by the first.
        using (var web = new WebStandIn())
        {
            string save = Phone.NewSaveDir();
            string output = Phone.Play(web.Port, save, null, Stage.Of(Stage.GuestIn, Stage.Open(1), new[] {
                "show SceneGame", "tap BtnSend", "tap Wrap/SelectMsg_0", "tap BtnSend", "tap InputBg", "wait 0.7", "show BackGround",
                "tap CloseBoard", "wait 0.7", "show MainContents", "drag Wrap/SelectMsg_2", "wait 0.2", "show InputBg",
                "doubletap Wrap/SelectMsg_2", "wait 6", "show SceneGame", "doubletap Wrap/SelectMsg_1", "wait 6", "show SceneGame" },
                Stage.Send(2, 6), Stage.Send(3, 7),
                new[] { "show GameClearScreen", "tap GameClearScreen/Popup/ReturnBtn", "wait 2.5", "show selectScroll", "pause" }));
            // Shown 0 is the game at start, 1 the background after two sends, 2 after closing the
            // board, 3 the input after a drag, 4 after a wrong answer, 5 after the right one, 6
            // the clear screen and 7 the select scroll.
            string start = Phone.Shown(output, 0);
            Assert.Matches("Stage \"STAGE 1\"\\s+LifePoint(\\s+\\d sprite=icon_life color=\\(0.94,0.40,0.57\\)){5}\\s+ProgressCurrent \"0\"\\s+ProgressMax \"/ 3\"", start);
            Assert.Matches("00_MessageBalloonTarget @\\(-40,500\\)\\s+Msg \"ねえ、今週の土曜日ってひま？\"\\s+RecvTime \"\\d+:\\d\\d\"\\s+CharaIconBg sprite=\\S+\\s+CharaIcon sprite=chara_icon_01", start);
            // Carriage returns are stripped so the two-line match holds whatever line ending the
            // output uses.
            Assert.Contains("BtnSend sprite=btn_send\nLabel \"送信\"", start.Replace("\r", ""));
            Assert.Matches("SelectMsg_0 @\\(0,200\\) \"メッセージを選択してください\"\\s+SelectMsg_2 @\\(0,100\\) \"じゃあ駅前のカフェに行かない？\"\\s+SelectMsg_3 \"11時", start);
            Assert.Contains("[speaker] plays game looped at volume 0.90", output);
            // A send with nothing chosen and a send with the placeholder option 0 both add no
            // balloon.
            Assert.DoesNotContain("01_MessageBalloon", Phone.Shown(output, 1));
            Assert.Contains("\nMainContents\n", Phone.Shown(output, 1).Replace("\r", ""));
            Assert.Contains("MainContents @(0,-600)", Phone.Shown(output, 2));
            // The drag logs SelectMsg_2 as the centre object, and the input label then carries its
            // text.
            Assert.Contains("[log] wwwwww:\n[log] cb center obj SelectMsg_2", output.Replace("\r", ""));
            Assert.Contains("Label \"じゃあ駅前のカフェに行かない？\"", Phone.Shown(output, 3));

            // Double-tapping option 2, which is not the expected reply, marks the sent balloon as
            // read and answers "miss..." in red. It greys the fifth life, so lives go from 5 to 4,
            // and progress stays at 0.
            string missed = Phone.Shown(output, 4);
            Assert.Matches("01_MessageBalloon @\\(80,380\\)\\s+Msg \"じゃあ駅前のカフェに行かない？\"\\s+Kidoku \"既読\"\\s+RecvTime", missed);
            Assert.Matches("02_MessageBalloonTarget \\S+\\s+Msg \"miss...\" color=\\(1.00,0.00,0.00\\)", missed);
            Assert.Contains("5 sprite=icon_life color=(0.33,0.33,0.33)", missed);
            Assert.Contains("4 sprite=icon_life color=(0.94,0.40,0.57)", missed);
            Assert.Contains("life:4", output);
            Assert.Contains("ProgressCurrent \"0\"", missed);

            // Option 1 is the right reply: progress goes to 1, and the used option stays in the
            // list, greyed and with a check sign.
            string right = Phone.Shown(output, 5);
            Assert.Contains("Msg \"よかった！どこか遊びに行きたいなって思ってたの\"", right);
            Assert.Contains("ProgressCurrent \"1\"", right);
            Assert.Matches("SelectMsg_1 \\S+ \"うん、土曜日なら一日あいてるよ！\" color=\\(0.78,0.78,0.78\\)\\s+Sign sprite=icon_check", right);
            Assert.Contains("Chara sprite=chara_icon_01", Phone.Shown(output, 6));
            Assert.Matches("CharaSelectIphone_01 sprite=phone_bg(\\s+\\S.*)*?\\s+Clear", Phone.Shown(output, 7));

            // The second run reuses the save. Stage 1 still shows Clear, stage 2's confirm popup
            // has nothing grey, and the stage opens as STAGE 2.
            output = Phone.Play(web.Port, save, null, "wait 3", "tap GuestBtn", "wait 3", "show selectScroll",
                "tap CharaSelectIphone_02", "wait 0.5", "show SelectCharaConfirm", "tap SelectCharaConfirm/Popup/ReturnBtn", "wait 2", "show Container");
            Assert.Matches("CharaSelectIphone_01 sprite=phone_bg(\\s+\\S.*)*?\\s+Clear", Phone.Shown(output, 0));
            Assert.DoesNotContain("Gray", Phone.Shown(output, 1));
            Assert.Contains("Stage \"STAGE 2\"", Phone.Shown(output, 2));
        }
    }
}

public class GameMemberStageTests
{
    [Fact]
    public void MemberStagesShowTheirBackgroundsSendProgressOnceAndGoBack()
    {
        using (var web = new WebStandIn())
        {
            // The member run clears stages 1 to 3, opens stage 4 and leaves it by the back button,
            // then clears stage 1 again. Shown 0 to 2 are the backgrounds of stages 2 to 4, 3
            // comes after two back taps, 4 after closing the popup and 5 after committing.
            string output = Phone.Play(web.Port, Phone.NewSaveDir(), "3", Stage.Of(Stage.MemberIn,
                Stage.Open(1), Stage.Clear(), Stage.Open(2), new[] { "wait 2.5", "show BackGround" }, Stage.Clear(),
                Stage.Open(3), new[] { "show BackGround" }, Stage.Clear(), Stage.Open(4), new[] { "show BackGround",
                "tap BackBtn", "wait 0.5", "tap BackBtn", "wait 0.5", "show SceneGame", "tap PopupBackTop/Popup/CloseBtn", "wait 0.5",
                "show SceneGame", "tap BackBtn", "wait 0.5", "tap PopupBackTop/Popup/CommitBtn", "wait 2.5", "show Container" },
                Stage.Open(1), Stage.Clear()));
            // The telling timer is matched loosely, from 00:02 to 00:05, since it runs during the
            // 4.5 s of waits after the confirm tap.
            Assert.Matches("BackGroundTelling sprite=bg_telling\\s+CharaName \"ゆうき\"\\s+CharaIcon sprite=chara_icon_02\\s+TellTime \"00:0[2-5]\"", Phone.Shown(output, 0));
            Assert.Contains("BackGroundTown", Phone.Shown(output, 1));
            Assert.Contains("BackGroundRoom", Phone.Shown(output, 2));
            // Two back taps leave exactly one PopupBackTop, so the second tap does not stack
            // another popup.
            Assert.Equal(1, Stage.Count(Phone.Shown(output, 3), "PopupBackTop"));
            Assert.DoesNotContain("PopupBackTop", Phone.Shown(output, 4));
            Assert.Contains("SceneSelect", Phone.Shown(output, 5));
            Assert.DoesNotContain("SceneGame", Phone.Shown(output, 5));
            // The five stage openings (1, 2, 3, 4, 1) each send the active time. Progress goes out
            // only for the first clears of stages 1 to 3: the repeat clear of stage 1 and the
            // abandoned stage 4 add none.
            Assert.Equal(5, Stage.Count(output, "Set User Active Time"));
            Assert.Equal(3, Stage.Count(output, "Set User Progress"));
        }
    }
}

public class GameOverTests
{
    [Fact]
    public void MemberContinuesOnceByMovieAndGuestCannot()
    {
        using (var web = new WebStandIn())
        {
            // A miss selects option 3 and sends it by double tap. Five misses use up the five
            // lives that the continue restored.
            string[] miss = { "tap Wrap/SelectMsg_3", "doubletap Wrap/SelectMsg_3" };
            string output = Phone.Play(web.Port, Phone.NewSaveDir(), "3", Stage.Of(Stage.MemberIn, Stage.Open(1), new[] {
                "tap DebugOverBtn", "wait 0.5", "show GameOverScreen", "tap GameOverScreen/Popup/MovieBtn", "wait 1", "show SceneGame" },
                miss, miss, miss, miss, miss, new[] { "wait 7", "show GameOverScreen" }));
            Assert.Contains("Label \"動画閲覧でコンティニュー\"", Phone.Shown(output, 0));
            Assert.Contains("[ad] movie reward plays", output);
            string continued = Phone.Shown(output, 1);
            Assert.DoesNotContain("GameOverScreen", continued);
            // After the movie continue, all five lives are back in the full colour.
            Assert.Equal(5, Stage.Count(continued, "sprite=icon_life color=(0.94,0.40,0.57)"));
            Assert.Contains("[speaker] plays continue", output);
            // The game music starts twice, at the stage start and again after continuing.
            Assert.Equal(2, Stage.Count(output, "[speaker] plays game looped"));
            Assert.Contains("life:0", output);
            // Shown without an index is checked against the second game over, reached at life 0,
            // where the movie continue is gone and only return remains.
            Assert.DoesNotContain("MovieBtn", Phone.Shown(output));
            Assert.Contains("ReturnBtn", Phone.Shown(output));

            // A guest's movie tap shows PopupCanNotContinue instead of playing the reward movie,
            // and return then goes back to the select scene.
            output = Phone.Play(web.Port, Phone.NewSaveDir(), null, Stage.Of(Stage.GuestIn, Stage.Open(1), new[] {
                "tap DebugOverBtn", "wait 0.5", "tap GameOverScreen/Popup/MovieBtn", "wait 0.5", "show SceneGame",
                "tap PopupCanNotContinue/Popup/CloseBtn", "tap GameOverScreen/Popup/ReturnBtn", "wait 2.5", "show Container" }));
            Assert.Contains("PopupCanNotContinue", Phone.Shown(output, 0));
            Assert.DoesNotContain("movie reward plays", output);
            Assert.Contains("SceneSelect", Phone.Shown(output, 1));
        }
    }
}

public class GameDebugTests
{
    [Fact]
    public void DebugNativeSceneAndTheUncalledPublicCalls()
    {
        using (var web = new WebStandIn())
        {
            // After one right answer, the run taps the debug button that loads TestNative and
            // sends two calls that no tap makes. It opens and closes the use-item popup, then
            // recreates the options.
            string output = Phone.Play(web.Port, Phone.NewSaveDir(), null, Stage.Of(Stage.GuestIn, Stage.Open(1), Stage.Send(1, 5.5), new[] {
                "tap DebugNativeBtn", "send GameScrollMsgController OnMomentumMove", "send GameManageController CreatePopupUseItem 1",
                "wait 0.3", "show PopupUseItem", "tap PopupUseItem/Popup/CloseBtn", "send GameManageController RecreateSelectMsg",
                "wait 0.3", "show MsgScroll", "show PopupUseItem" }));
            Assert.Contains("Scene 'TestNative' couldn't be loaded", output);
            Assert.Contains("[log] moment:", output);
            Assert.Contains("PopupUseItem", Phone.Shown(output, 0));
            // The player's prefix on its no-active-object line is replaced by "|" so that Shown
            // counts the line in the third dump, the one for the closed popup.
            Assert.Contains("no active object PopupUseItem", Phone.Shown(output.Replace("[player] no", "| no"), 2));
            Assert.Contains(" register cb ", output);
            // Splitting on Wrap gives 3 parts, so MsgScroll holds two Wrap entries. The first
            // still has the used option 1, and the recreated one starts again at option 0, at
            // (0,200).
            string[] wraps = Phone.Shown(output, 1).Split("Wrap");
            Assert.Equal(3, wraps.Length);
            Assert.Contains("SelectMsg_1", wraps[1]);
            Assert.DoesNotContain("SelectMsg_1", wraps[2]);
            Assert.Contains("SelectMsg_0 @(0,200)", wraps[2]);
        }
    }
}
