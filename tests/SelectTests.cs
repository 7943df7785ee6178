/*
 * Drives the stage select scene through whole game runs against a fresh WebStandIn, then checks
 * the transcript. Each test hands a Stage start list and its own commands to Stage.Of through Then
 * and plays the result once with Phone.Play. It then reads the dumps of its show commands by
 * position with Phone.Shown, alongside bracketed lines for sound, opened links and sharing.
 * Positions count every show in the run, so adding or removing a show command shifts every index
 * after it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The stage select scene's jobs, run through the start with the web stand-in.</summary>
public class SelectTests
{
    static string[] Then(string[] start, params string[] commands) { return Stage.Of(start, commands); }

    /// <summary>
    /// Visits three stage cells. The first is closed, the second's return button leads to
    /// PopupCanNotPlay, and the fourth's opens a store link. Finally the first's return button
    /// starts stage 1. Show indexes 0 to 4 are the cell list and the popups in order, and the last
    /// show is the scene after the start.
    /// </summary>
    [Fact]
    public void StageCellsConfirmAndPlayOrRefuse()
    {
        using (var web = new WebStandIn())
        {
            string output = Phone.Play(web.Port, Phone.NewSaveDir(), null, Then(Stage.GuestIn, "show Container",
                "tap CharaSelectIphone_01", "wait 0.5", "show SelectCharaConfirm", "tap SelectCharaConfirm/Popup/CloseBtn", "wait 0.5",
                "tap CharaSelectIphone_02", "wait 0.5", "show SelectCharaConfirm", "tap SelectCharaConfirm/Popup/ReturnBtn", "wait 0.5",
                "show PopupCanNotPlay", "tap PopupCanNotPlay/Popup/CloseBtn", "tap SelectCharaConfirm/Popup/CloseBtn", "wait 0.5",
                "tap CharaSelectIphone_04", "wait 0.5", "show SelectCharaConfirm", "tap SelectCharaConfirm/Popup/ReturnBtn", "wait 0.5",
                "tap SelectCharaConfirm/Popup/CloseBtn", "wait 0.5",
                "tap CharaSelectIphone_01", "wait 0.5", "tap SelectCharaConfirm/Popup/ReturnBtn", "wait 2", "show Container"));
            string cells = Phone.Shown(output, 0);
            // The \s+ between entries lets one pattern span the lines that Shown joins, so this
            // pins cell 1's children in order as well as their values.
            Assert.Matches("CharaSelectIphone_01 sprite=phone_bg\\s+ProfileBg\\s+Stage \"STAGE 1\"\\s+Name \"\\S+\"\\s+Difficulty \"★\"\\s+Panel\\s+CharaSprite sprite=chara_01", cells);
            Assert.Contains("CharaSelectIphone_04 @(0,-900) sprite=phone_bg color=(0.78,0.00,0.05)", cells);
            // The first cell list must be dumped after loading has finished, with no stage marked
            // cleared on a new save.
            Assert.DoesNotContain("Loading", cells);
            Assert.DoesNotContain("Clear", cells);
            Assert.Contains("[speaker] plays select_stage looped at volume 0.90", output);

            Assert.Contains("Explanation \"Lv ★\"", Phone.Shown(output, 1));
            Assert.Contains("Chara sprite=chara_icon_01", Phone.Shown(output, 1));
            // Gray tells the confirm popups apart: it is absent for the first cell and present for
            // the second.
            Assert.DoesNotContain("Gray", Phone.Shown(output, 1));
            Assert.Contains("Gray", Phone.Shown(output, 2));
            Assert.Contains("PopupCanNotPlay", Phone.Shown(output, 3));
            Assert.Contains("今すぐダウンロード（無料）", Phone.Shown(output, 4));
            Assert.Contains("[open url] market://details?id=com.sevenschannel", output);
            Assert.Contains("go game stage :1", output);
            Assert.Contains("SceneGame", Phone.Shown(output));
            Assert.DoesNotContain("SceneSelect", Phone.Shown(output));
        }
    }

    /// <summary>
    /// Presses every header button as a guest, then plays a second time on the same save folder to
    /// see that the slider values were written and read back.
    /// </summary>
    [Fact]
    public void GuestHeaderButtonsAndSettingsAreKept()
    {
        using (var web = new WebStandIn())
        {
            string save = Phone.NewSaveDir();
            string output = Phone.Play(web.Port, save, null, Then(Stage.GuestIn,
                "tap RankingBtn", "wait 0.5", "show SelectRankingList",
                "tap SelectRankingList/Popup/RankScroll/Grid/RankProfileGuest_2", "wait 0.3", "show PopupInstallConfirm",
                "tap PopupInstallConfirm/Popup/InstallBtn", "wait 0.3", "tap PopupInstallConfirm/Popup/CloseBtn",
                "tap SelectRankingList/Popup/CloseBtn", "wait 0.5", "show SceneSelect",
                "tap ShareBtn", "tap PortalBtn", "wait 0.5", "show PopupInstallConfirm", "tap PopupInstallConfirm/Popup/CloseBtn",
                "tap HelpBtn", "wait 1", "show PopupHelp", "tap PopupHelp/Popup/CloseBtn", "wait 0.5",
                "tap ConfigBtn", "wait 0.5", "show PopupConfig", "slide PopupConfig/Popup/BgmTitle/Slider 0.4",
                "slide PopupConfig/Popup/SeTitle/Slider 0.5", "tap ReviewBtn", "tap MailBtn", "wait 0.5", "pause",
                "tap BackBtn", "wait 2.5", "show Container"));
            string ranking = Phone.Shown(output, 0);
            Assert.Contains("Title \"最近のプレイユーザー\"", ranking);
            Assert.Matches("MyProfile\\s+IconBg sprite=icon_bg\\s+Icon sprite=chara_none\\s+Name \"ゲストユーザ\"\\s+Stage \"未クリア\"", ranking);
            // Optional groups such as ( @\S+)? and ( color=\S+)? accept a position or colour that
            // may or may not be printed, so only the order and fixed values of a guest row are
            // pinned.
            Assert.Matches("RankProfileGuest_0( @\\S+)? sprite=rank_bg\\s+IconBg sprite=icon_bg\\s+Icon texture\\s+Name \"\\S+ \\S+\"( color=\\S+)?\\s+SexIcon sprite=icon_\\w+ color=\\S+\\s+Stage \"未プレイ\" color=\\(0.50,0.50,0.50\\)\\s+AddressIcon sprite=icon_address\\s+Label \"\\S+\"", ranking);
            Assert.Matches("RankProfileGuest_\\d @\\(0,-160\\) sprite=rank_bg", ranking);
            Assert.Contains("STAGE 3", ranking);
            // The guest list carries no rank labels, unlike the member list checked in the next
            // test.
            Assert.DoesNotContain("位", ranking);
            Assert.Contains("InstallBtn", Phone.Shown(output, 1));
            Assert.Contains("[open url] market://details?id=com.obbelor", output);
            Assert.DoesNotContain("Popup", Phone.Shown(output, 2));
            Assert.Contains("[share] 『俺氏、パチンコに行く。』", output);
            Assert.Contains("InstallBtn", Phone.Shown(output, 3));
            Assert.Contains("Scroll View", Phone.Shown(output, 4));
            Assert.Matches("BgmTitle \"BGM\"\\s+Slider value=1.00\\s+SeTitle \"SE\"\\s+Slider value=1.00", Phone.Shown(output, 5));
            // 0.36 equals the 0.90 play volume times the 0.4 BGM slider set above.
            Assert.Contains("[speaker] select_stage volume 0.36", output);
            Assert.Contains("[open url] market://details?id=com.example.selectgame", output);
            Assert.Contains("[open url] http://contact.example/contact/", output);
            Assert.Contains("move select -> title", output);
            Assert.Contains("[speaker] stops select_stage", output);
            Assert.Contains("SceneTitle", Phone.Shown(output));

            // This run starts at the title with no start list, so the 0.40 and 0.50 values can
            // only come from the save folder.
            output = Phone.Play(web.Port, save, null, "wait 3", "tap GuestBtn", "wait 3", "tap ConfigBtn", "wait 0.5", "show PopupConfig");
            Assert.Matches("Slider value=0.40\\s+SeTitle \"SE\"\\s+Slider value=0.50", Phone.Shown(output));
            // The button sound plays at 0.50, the SE slider value kept from the first run.
            Assert.Contains("[speaker] plays btn at volume 0.50", output);
        }
    }

    /// <summary>
    /// Signs in as portal user "3" and checks the friends ranking and its rank colours, the portal
    /// button, and two buttons that end in a guest state.
    /// </summary>
    [Fact]
    public void MemberRankingSharesRanksAndAsksThePortal()
    {
        using (var web = new WebStandIn())
        {
            string output = Phone.Play(web.Port, Phone.NewSaveDir(), "3", Then(Stage.MemberIn,
                "tap RankingBtn", "wait 1.5", "show SelectRankingList",
                "tap SelectRankingList/Popup/RankScroll/Grid/RankProfile_2", "wait 0.3", "show PopupInstallConfirm",
                "tap PopupInstallConfirm/Popup/CloseBtn", "tap SelectRankingList/Popup/CloseBtn", "wait 0.5",
                "tap PortalBtn", "tap ConfigBtn", "wait 0.5", "show PopupConfig", "tap PopupConfig/Popup/CloseBtn", "wait 0.5",
                "tap NativeSceneBtn", "tap GuestUserBtn", "wait 2.5", "show NowStLabel"));
            string ranking = Phone.Shown(output, 0);
            Assert.Contains("Title \"ともだちのユーザー\"", ranking);
            Assert.Matches("MyProfile\\s+IconBg sprite=icon_bg\\s+Icon texture\\s+Name \"高橋 健太\"\\s+Stage \"未クリア\"", ranking);
            // Builds one string from every IconRank entry, label first and then its optional
            // colour, for example "1位 color=(1.00,0.70,0.00)", joined by spaces in dump order.
            string ranks = string.Join(" ", Regex.Matches(ranking, "IconRank sprite=\\S+( color=\\S+)?\\s+Label \"(\\d位)\"").Select(m => m.Groups[2].Value + m.Groups[1].Value));
            // Two rows share the first label and the next row is numbered 3, so a tie still
            // advances the count.
            Assert.Equal("1位 color=(1.00,0.70,0.00) 1位 color=(1.00,0.70,0.00) 3位 color=(0.51,0.30,0.00) 4位 color=(0.33,0.52,0.89)", ranks);
            Assert.Contains("[plugin] UnitySendMessageSelectUser(\"False\")", output);
            Assert.Contains("InstallBtn", Phone.Shown(output, 1));
            Assert.Contains("[open url] market://details?id=com.sevenschannel", output);
            Assert.DoesNotContain("BackBtn", Phone.Shown(output, 2));
            // The native scene button must fail to load a scene named TestNative, and the run
            // carries on to the GuestUserBtn tap.
            Assert.Contains("Scene 'TestNative' couldn't be loaded", output);
            Assert.Contains("guest:True", Phone.Shown(output));
            Assert.Contains("id:0", Phone.Shown(output));
        }
    }
}
