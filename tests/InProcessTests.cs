using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Has this process trust the stand-in's certificate, as the start has the game do. OpenSSL reads
/// SSL_CERT_FILE from the process's own environment, which Environment.SetEnvironmentVariable leaves as
/// it is on Linux, and only once, so it is set when the tests are loaded.</summary>
static class StandInTrust
{
    /// <summary>
    /// libc is loaded by name, so this resolves where a C library of that name is found, as on
    /// Linux. An overwrite of 1 replaces any value already set.
    /// </summary>
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    [ModuleInitializer]
    internal static void Set() { setenv("SSL_CERT_FILE", Phone.StandInCertificate, 1); }
}

/// <summary>The first scene built in this process as the start builds it, with the web stand-in.</summary>
public sealed class FirstScene : IDisposable
{
    public readonly WebStandIn Web = new WebStandIn();

    public FirstScene()
    {
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + Web.Port);
        Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:" + Web.Port);
        // A fresh save dir, so nothing saved by an earlier run is loaded.
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Phone.NewSaveDir());
        GameStart.BuildFirstScene();
        // If the UserGuest object does not appear within 15 s, the fixture fails with a timeout.
        Until(() => GameObject.Find("UserGuest") != null);
    }

    public static void Until(Func<bool> done)
    {
        // done is checked before each frame, so a condition that is already true runs no frame.
        // Otherwise one Player.Frame runs about every 16 ms, plus the frame's own time, until done
        // holds or 15 s pass and TimeoutException is thrown.
        for (DateTime end = DateTime.Now.AddSeconds(15); !done(); Thread.Sleep(16))
        {
            if (DateTime.Now > end) throw new TimeoutException();
            Player.Frame();
        }
    }

    /// <summary>
    /// A name that is not found leaves Find null, and GetComponent then throws
    /// NullReferenceException.
    /// </summary>
    public static T Get<T>(string name) where T : class { return GameObject.Find(name).GetComponent<T>(); }

    public void Dispose() { Web.Dispose(); }
}

/// <summary>Calls that no tap reaches, made on the first scene in this process (one class: the engine's state is shared).</summary>
public class InProcessTests : IClassFixture<FirstScene>
{
    /// <summary>
    /// Looked up on each use by object name, so this is the scene's controller, not one made by
    /// Load.
    /// </summary>
    static GameDataController gdc { get { return FirstScene.Get<GameDataController>("GameDataController"); } }

    static GameDataController Load(string saveDir)
    {
        // Both static created flags are cleared before the new pair is made, since the first
        // scene's controllers have already set them.
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        SaveLoadManageController.created = false;
        GameDataController.created = false;
        // The object stays inactive while both components are added, so neither wakes before the
        // other is on it; ActivateTogether then activates them.
        GameObject data = new GameObject("SaveCheck");
        data.SetActive(false);
        data.AddComponent<GameDataController>();
        data.AddComponent<SaveLoadManageController>();
        Player.ActivateTogether(data);
        return data.GetComponent<GameDataController>();
    }

    [Fact]
    public void SavedUserProgressAndVolumesComeBackFromTheFile()
    {
        // A fresh dir gives the defaults: guest user 0, stage 1 only and not cleared, and both
        // volumes at 1.
        string first = Phone.NewSaveDir();
        GameDataController saved = Load(first);
        Assert.Equal(0, saved.userData.userId);
        Assert.True(saved.userData.guestInfo);
        Assert.Equal("ゲストユーザ", saved.userData.userName);
        Assert.Equal(new[] { 1 }, saved.userData.progList.Keys);
        Assert.False(saved.userData.progList[1]);
        Assert.Equal(1f, saved.etcData.volBgm);
        Assert.Equal(1f, saved.etcData.volSe);

        // The data is changed to a member's and saved. The file alone is then copied into a second
        // fresh dir, so whatever Load finds there can only come from that file.
        saved.userData.InitUserData(3);
        saved.userData.userName = "高橋";
        saved.userData.agreement = true;
        saved.userData.iconStr = "http://social-platform.example/image/profile/users/0/3.png";
        saved.SetStageProgressByStageId(1, true);
        saved.SetStageProgressByStageId(2, false);
        saved.etcData.volBgm = 0.25f;
        saved.etcData.volSe = 0.5f;
        saved.GetComponent<SaveLoadManageController>().SaveAllData();

        string second = Phone.NewSaveDir();
        File.Copy(Path.Combine(first, "playerprefs.json"), Path.Combine(second, "playerprefs.json"));
        GameDataController loaded = Load(second);
        Assert.Equal(3, loaded.userData.userId);
        Assert.False(loaded.userData.guestInfo);
        Assert.True(loaded.userData.agreement);
        Assert.Equal("高橋", loaded.userData.userName);
        // login_hash follows the user id: it is the MD5 of "3".
        Assert.Equal(Common.calcMd5("3"), loaded.userData.login_hash);
        Assert.Equal(saved.userData.iconStr, loaded.userData.iconStr);
        Assert.True(loaded.userData.progList[1]);
        Assert.False(loaded.userData.progList[2]);
        // Only stage 1 is true, so the clear count is 1.
        Assert.Equal(1, loaded.GetStageProgressClearCount());
        Assert.Equal(0.25f, loaded.etcData.volBgm);
        Assert.Equal(0.5f, loaded.etcData.volSe);
    }

    [Fact]
    public void GetUserInitInfoAnswersTheUsersProgress()
    {
        // This sets user 3 on the shared scene's data, and the change stays for later tests in
        // this class.
        gdc.userData.InitUserData(3);
        IDictionary answer = null;
        // The answer arrives by callback, so frames are pumped until it is set.
        HttpManageController.GetInstance().GetUserInitInfo(r => answer = r);
        FirstScene.Until(() => answer != null);
        Assert.Equal("OK", answer["status"]);
        // The numbers are compared as long, the type they come back as.
        Assert.Equal(3L, answer["user_id"]);
        Assert.Equal(3L, answer["stage_id"]);
    }

    [Fact]
    public void StageDataLookupsOnTheShippedData()
    {
        // The stage tables are on the GameDataController object too.
        ExcelDataController excelc = FirstScene.Get<ExcelDataController>("GameDataController");
        Assert.Equal(new[] { 1, 2, 3, 4 }, excelc.GetStageList().Select(s => s.stageId));
        Assert.Equal(new[] { 1, 2, 3, 4 }, excelc.GetStageList().Select(s => s.stageKind));
        Assert.Equal(2, excelc.GetStageInfoByStageId(2).charaId);
        Assert.Null(excelc.GetStageInfoByStageId(9));
        Assert.Equal(3, excelc.GetMessageByStageId(1).Count);
        Assert.All(excelc.GetMessageByStageId(1), m => Assert.Equal(1, m.stageId));
        Assert.Equal(2, excelc.GetMessageByStageIdAndOrderId(1, 2).orderId);
        Assert.Null(excelc.GetMessageByStageIdAndOrderId(1, 4));
        // Stage 1 holds four target messages, one of them with order 0, yet GetCountTargetMessage
        // gives 3.
        Assert.Equal(0, excelc.GetTargetMessageByStageIdAndOrderId(1, 0).orderId);
        Assert.Equal(4, excelc.GetTargetMessageByStageId(1).Count);
        Assert.Equal(3, excelc.GetCountTargetMessage(1));
        // Miss message 1 exists for stage 4 but not for stage 2.
        Assert.Equal(4, excelc.GetTargetMissMessageStageIdAndMissId(4, 1).stageId);
        Assert.Null(excelc.GetTargetMissMessageStageIdAndMissId(2, 1));
    }

    [Fact]
    public void UserDetailPopupFailsForGuestsAndShowsMembers()
    {
        // Fades to the select scene unless an earlier test already left the process there, then
        // waits for the first stage's phone.
        if (GameObject.Find("SceneSelect") == null)
        {
            FirstScene.Get<SceneManageController>("SceneManageController").BlackFadeOut(GDConst.SCENE_CODE.SELECT);
            FirstScene.Until(() => GameObject.Find("CharaSelectIphone_01") != null);
        }
        SelectManageController smc = FirstScene.Get<SelectManageController>("SelectManageController");
        Transform root = GameObject.Find("SceneSelect").transform;
        ClassOtherUserData other = new ClassOtherUserData { userId = 2, userName = "佐藤", address = "東京都渋谷区" };

        // With guestInfo true, the popup made is PopupRankDetailFailed.
        gdc.userData.guestInfo = true;
        smc.CreateUserDetailPopup(other, new Texture2D());
        Assert.NotNull(root.FindChild("PopupRankDetailFailed"));

        // As a member, the success popup shows the passed texture itself, along with the name and
        // address.
        gdc.userData.guestInfo = false;
        Texture2D icon = new Texture2D();
        smc.CreateUserDetailPopup(other, icon);
        Transform shown = root.FindChild("PopupRankDetailSuccess/Popup");
        Assert.Same(icon, shown.FindChild("IconBg/Icon").GetComponent<UITexture>().mainTexture);
        Assert.Equal("佐藤", shown.FindChild("Name").GetComponent<UILabel>().text);
        Assert.Equal("東京都渋谷区", shown.FindChild("AddressIcon/Address").GetComponent<UILabel>().text);

        // Each call adds another popup, so the last PopupRankDetailSuccess is taken. With a null
        // texture, its icon is a UISprite named chara_none.
        smc.CreateUserDetailPopup(other, null);
        Transform last = root.Cast<Transform>().Last(t => t.gameObject.name == "PopupRankDetailSuccess");
        Assert.Equal("chara_none", last.FindChild("Popup/IconBg/Icon").GetComponent<UISprite>().spriteName);
    }
}
