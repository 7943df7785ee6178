/*
 * Exercises the title screen: the first fetch, connect errors and reconnecting, the terms popup,
 * portal sign-in, answers that are not JSON, and the debug buttons. Simple cases use one
 * Phone.Play. Others keep a Phone open, Type commands, and WaitFor a dump before they start, stop
 * or restart WebStandIn, so the game meets the change mid-run before Finish. Reusing a save folder
 * across runs checks what the game kept, and extra environment settings redirect one proxy or
 * change one sign-in answer.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>The title screen's jobs, run through the start with the web stand-in.</summary>
public class TitleTests
{
    [Fact]
    public void GuestStartFetchesPlayersThenShowsGuestButtons()
    {
        using (var web = new WebStandIn())
        {
            string save = Phone.NewSaveDir();
            // The first show runs before any wait, catching the loading screen; the last comes
            // after three seconds, once the fetch has finished.
            string output = Phone.Play(web.Port, save, null, "show Loading", "wait 3", "show SceneTitle/BackGround/UserGuest");
            Assert.Contains("Label \"DATA CHECKING\"", Phone.Shown(output, 0));
            // Expects a whole line of other_user_id with a number followed by six more "_number"
            // parts.
            Assert.Matches(@"other_user_id:\d+(_\d+){6}\r?\n", output);
            Assert.Contains("state:FINISHED", output);
            Assert.Contains("StartBtn #1", Phone.Shown(output));
            Assert.Contains("GuestBtn #2", Phone.Shown(output));
            Assert.Contains("[ad] banner ADFURIKUN_APP_ID ADSIZE_320x50 placed at x=219.75 y=1819.5", output);
        }
    }

    [Fact]
    public void WithTheStandInDownReconnectFetchesAgain()
    {
        // A free port with no server behind it, so the game's proxied requests fail and it raises
        // the connect error.
        int port = WebStandIn.FreePort();
        using (var phone = new Phone(port, Phone.NewSaveDir()))
        {
            phone.Type("wait 2", "show ConnectError");
            // Blocks until the dump is printed, so the server below starts only after the failure
            // has been seen.
            phone.WaitFor("| ConnectError");
            // Same port, so the game reaches this server through its unchanged proxy settings.
            using (new WebStandIn(port))
            {
                string output = phone.Finish("tap ReConnectBtn", "wait 3", "show");
                string shown = Phone.Shown(output);
                // Dump 0 is the error popup, which offers reconnect and has no close button.
                Assert.Contains("ReConnectBtn", Phone.Shown(output, 0));
                Assert.DoesNotContain("CloseBtn", Phone.Shown(output, 0));
                Assert.Contains("UserGuest", shown);
                Assert.DoesNotContain("ConnectError", shown);
            }
        }
    }

    [Fact]
    public void TermsPopupCancelsAndGuestAgreementMovesOnAndIsKept()
    {
        using (var web = new WebStandIn())
        {
            string save = Phone.NewSaveDir();
            // The first guest tap shows the terms and Cancel removes them. The second tap with
            // Agree moves on to SceneSelect. Dumps 0, 1 and 2 check each step.
            string output = Phone.Play(web.Port, save, null, "wait 3", "tap GuestBtn", "wait 0.5", "show KiyakuConfirm",
                "tap CancelBtn", "wait 1", "show SceneTitle",
                "tap GuestBtn", "wait 0.5", "tap AgreeBtn", "wait 2.5", "show Container", "pause");
            Assert.Contains("第1条", Phone.Shown(output, 0));
            Assert.DoesNotContain("KiyakuConfirm", Phone.Shown(output, 1));
            Assert.Contains("SceneSelect", Phone.Shown(output, 2));
            Assert.DoesNotContain("SceneTitle", Phone.Shown(output, 2));

            // Same save folder: tapping GuestBtn no longer shows the terms, so the agreement was
            // kept.
            output = Phone.Play(web.Port, save, null, "wait 3", "tap GuestBtn", "wait 0.5", "show SceneTitle", "wait 2", "show Container");
            Assert.DoesNotContain("KiyakuConfirm", Phone.Shown(output, 0));
            Assert.Contains("SceneSelect", Phone.Shown(output, 1));
        }
    }

    [Fact]
    public void PortalMemberSignsInIsSavedAndGoesStraightOn()
    {
        using (var web = new WebStandIn())
        {
            string save = Phone.NewSaveDir();
            // Five seconds lets the sign-in and progress fetch finish before the dump.
            string output = Phone.Play(web.Port, save, "3", "wait 3", "tap StartBtn", "wait 0.5", "tap AgreeBtn", "wait 5", "show Container");
            Assert.Contains("get user_id:3", output);
            Assert.Contains("list progress callback status:OK", output);
            Assert.Contains("SceneSelect", Phone.Shown(output));
            Assert.Contains("\"user_id\":\"3\"", File.ReadAllText(Path.Combine(save, "playerprefs.json")).Replace("\\u0022", "\""));

            // This run has no taps, so reaching SceneSelect shows that both the member sign-in and
            // the agreement came from the save.
            output = Phone.Play(web.Port, save, "3", "wait 4", "show Container");
            Assert.Contains("guest:False agree:True", output);
            Assert.Contains("SceneSelect", Phone.Shown(output));
        }
    }

    [Fact]
    public void PortalSignInFailuresShowTheirPopups()
    {
        using (var web = new WebStandIn())
        {
            // With no portal user the variable is set empty, and sign-in fails with the login
            // popup.
            string output = Phone.Play(web.Port, Phone.NewSaveDir(), null, "wait 3", "tap StartBtn", "wait 0.5", "tap AgreeBtn", "wait 2", "show SceneTitle");
            Assert.Contains("PopupLoginFailedConfirm", Phone.Shown(output));

            // User "-1" ends in the connect error instead; after a reconnect the error still has
            // no close button.
            output = Phone.Play(web.Port, Phone.NewSaveDir(), "-1", "wait 3", "tap StartBtn", "wait 0.5", "tap AgreeBtn", "wait 2",
                "show SceneTitle", "tap ReConnectBtn", "wait 1");
            Assert.Contains("ConnectError", Phone.Shown(output));
            Assert.DoesNotContain("CloseBtn", Phone.Shown(output));
            Assert.Contains("Unity send message agreement :true", output);

            // GAME_PORTAL_AGREE set to False on a valid user brings back the login popup, and
            // loading must not be left on screen.
            using (var phone = new Phone(web.Port, Phone.NewSaveDir(), "3", new Dictionary<string, string> { { "GAME_PORTAL_AGREE", "False" } }))
                output = phone.Finish("wait 3", "tap StartBtn", "wait 0.5", "tap AgreeBtn", "wait 2", "show Container");
            Assert.Contains("PopupLoginFailedConfirm", Phone.Shown(output));
            Assert.DoesNotContain("Loading", Phone.Shown(output));
        }
    }

    [Fact]
    public void AnswersThatAreNotJsonBringTheConnectError()
    {
        using (var web = new WebStandIn())
        using (var page = new HtmlPage())
        {
            string member = Phone.NewSaveDir();
            // One member run fills this save folder, so the second case below starts as a
            // signed-in member.
            Phone.Play(web.Port, member, "3", Stage.MemberIn);
            // Phone applies these after its own proxy variables, so each dictionary sends just one
            // proxy to the HTML page while the other still reaches WebStandIn. HTTPS goes through
            // a CONNECT tunnel; HTTP goes as plain requests.
            var gameApiDown = new Dictionary<string, string> { { "HTTPS_PROXY", "http://127.0.0.1:" + page.Port } };
            var portalDown = new Dictionary<string, string> { { "HTTP_PROXY", "http://127.0.0.1:" + page.Port } };
            // Both cases must end in ConnectError, since a 200 answer carrying HTML is not JSON.
            foreach (var (save, settings) in new[] { (Phone.NewSaveDir(), gameApiDown), (member, portalDown) })
                using (var phone = new Phone(web.Port, save, "3", settings))
                {
                    string output = phone.Finish("wait 3", "show SceneTitle");
                    Assert.Contains("ConnectError", Phone.Shown(output));
                }
        }
    }

    [Fact]
    public void TermsTextFailureReconnectsForTheText()
    {
        // A copy of the server's seed with the terms entry removed, so the first fetch of the
        // terms text fails.
        string noTerms = Path.Combine(Directory.CreateTempSubdirectory().FullName, "seed.json");
        string seed = File.ReadAllText(Path.Combine(Phone.Root, "stubs/Server/seed.json"));
        // Removes "terms", a colon, one JSON string allowing backslash escapes, and the trailing
        // comma. For example, "terms": "a\"b", goes whole, which keeps the JSON valid when another
        // entry follows.
        File.WriteAllText(noTerms, System.Text.RegularExpressions.Regex.Replace(seed, "\"terms\"\\s*:\\s*\"(\\\\.|[^\"\\\\])*\"\\s*,", ""));
        using (var web = new WebStandIn(seed: noTerms))
        using (var phone = new Phone(web.Port, Phone.NewSaveDir()))
        {
            phone.Type("wait 3", "show SceneTitle");
            phone.WaitFor("ReConnectBtn");
            // Restarting without a seed brings back the server's default data on the same port, so
            // the reconnect can fetch the terms.
            web.Stop();
            web.Start();
            string output = phone.Finish("tap ReConnectBtn", "wait 2", "tap GuestBtn", "wait 0.5", "show KiyakuConfirm");
            Assert.Contains("callback sevens connect error", output);
            Assert.Contains("第1条", Phone.Shown(output));
        }
    }

    [Fact]
    public void ReconnectTypeFiveFetchesThePortalProfile()
    {
        using (var web = new WebStandIn())
        using (var phone = new Phone(web.Port, Phone.NewSaveDir()))
        {
            // After UserOnBtn, the send command raises the connect error with type 5, and
            // reconnect is tapped while the server is still up.
            phone.Type("wait 3", "tap UserOnBtn", "send TitleManageController CreatePopupConnectError 5", "tap ReConnectBtn", "wait 1", "show NowStLabel");
            phone.WaitFor("[player] show NowStLabel");
            // The second type-5 error is raised with the server stopped, so that reconnect must
            // end in ConnectError.
            web.Stop();
            string output = phone.Finish("send TitleManageController CreatePopupConnectError 5", "tap ReConnectBtn", "wait 1", "show SceneTitle");
            // Dump 0 comes from the first reconnect and holds a profile name other than the guest
            // one, plus the icon link.
            Assert.Contains("name:", Phone.Shown(output, 0));
            Assert.DoesNotContain("name:ゲストユーザ", Phone.Shown(output, 0));
            Assert.Contains("icon:http://social-platform.example/image/profile/users/0/2.png", Phone.Shown(output, 0));
            Assert.Contains("ConnectError", Phone.Shown(output));
        }
    }

    [Fact]
    public void DebugButtonsChangeStateAndLabels()
    {
        using (var web = new WebStandIn())
        {
            string save = Phone.NewSaveDir();
            string output = Phone.Play(web.Port, save, null, "wait 3",
                "tap UserOnBtn", "show Debug", "tap AddOnOffButton", "tap UserOffBtn", "tap AgreementBtn", "tap DataOrientationBtn",
                "tap KiyakuBtn", "tap MovieStatusBtn", "tap Check7sBtn", "wait 0.5", "show SceneTitle", "pause", "tap InitDataBtn");
            // Dump 0 is Debug right after UserOnBtn; dump 1 is the title after the other buttons.
            string on = Phone.Shown(output, 0), after = Phone.Shown(output, 1);
            Assert.Contains("id:2", on);
            Assert.Contains("guest:False", on);
            Assert.Contains("AddOnOffButton #2", on);
            Assert.Contains("[ad] banner 0 hidden", output);
            Assert.Contains("[ad] banner 0 shown", output);
            Assert.Contains("AddOnOffButton #2", after);
            Assert.Contains("id:0", after);
            Assert.Contains("agreement:True", after);
            Assert.Contains("\"agree is\\ntrue\"", after);
            Assert.Contains("\"yoko\"", after);
            Assert.Contains("[screen] orientation LandscapeLeft", output);
            Assert.Contains("KiyakuConfirm", after);
            Assert.Contains("\"ad movie:MOVIE_REWARD_APP_ID\"", after);
            Assert.Contains("push native btn Check7sBtn", output);
            // InitDataBtn, tapped last, leaves an empty JSON object in the prefs file.
            Assert.Equal("{}", File.ReadAllText(Path.Combine(save, "playerprefs.json")));
        }
    }
}
