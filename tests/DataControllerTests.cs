using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The data controllers in this process on the stand-in engine (one class: the engine's state is shared).</summary>
public class DataControllerTests
{
    static GameDataController Load(string saveDir)
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        SaveLoadManageController.created = false;
        GameDataController.created = false;
        foreach (string name in new[] { "SceneManageController", "GoogleAnalyticsV4", "AdfurikunUtility", "AdfurikunMovieRewardUtility" })
            if (GameObject.Find(name) == null) new GameObject(name);
        GameObject data = new GameObject("GameDataController");
        data.SetActive(false);
        data.AddComponent<GameDataController>();
        data.AddComponent<SaveLoadManageController>();
        data.AddComponent<HttpManageController>();
        Player.ActivateTogether(data);
        return data.GetComponent<GameDataController>();
    }

    [Fact]
    public void SavedUserProgressAndVolumesComeBackFromTheFile()
    {
        string first = Directory.CreateTempSubdirectory().FullName;
        GameDataController gdc = Load(first);
        Assert.Equal(0, gdc.userData.userId);
        Assert.True(gdc.userData.guestInfo);
        Assert.Equal("ゲストユーザ", gdc.userData.userName);
        Assert.Equal(new[] { 1 }, gdc.userData.progList.Keys);
        Assert.False(gdc.userData.progList[1]);
        Assert.Equal(1f, gdc.etcData.volBgm);
        Assert.Equal(1f, gdc.etcData.volSe);

        gdc.userData.InitUserData(3);
        gdc.userData.userName = "高橋";
        gdc.userData.agreement = true;
        gdc.userData.iconStr = "http://social-platform.example/image/profile/users/0/3.png";
        gdc.SetStageProgressByStageId(1, true);
        gdc.SetStageProgressByStageId(2, false);
        gdc.etcData.volBgm = 0.25f;
        gdc.etcData.volSe = 0.5f;
        gdc.GetComponent<SaveLoadManageController>().SaveAllData();

        string second = Directory.CreateTempSubdirectory().FullName;
        File.Copy(Path.Combine(first, "playerprefs.json"), Path.Combine(second, "playerprefs.json"));
        GameDataController loaded = Load(second);
        Assert.Equal(3, loaded.userData.userId);
        Assert.False(loaded.userData.guestInfo);
        Assert.True(loaded.userData.agreement);
        Assert.Equal("高橋", loaded.userData.userName);
        Assert.Equal(Common.calcMd5("3"), loaded.userData.login_hash);
        Assert.Equal(gdc.userData.iconStr, loaded.userData.iconStr);
        Assert.True(loaded.userData.progList[1]);
        Assert.False(loaded.userData.progList[2]);
        Assert.Equal(1, loaded.GetStageProgressClearCount());
        Assert.Equal(0.25f, loaded.etcData.volBgm);
        Assert.Equal(0.5f, loaded.etcData.volSe);
    }

    [Fact]
    public void GetUserInitInfoAnswersTheUsersProgress()
    {
        using (var web = new WebStandIn())
        {
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + web.Port);
            GameDataController gdc = Load(Directory.CreateTempSubdirectory().FullName);
            gdc.userData.InitUserData(3);
            System.Collections.IDictionary answer = null;
            HttpManageController.GetInstance().GetUserInitInfo(r => answer = r);
            for (int i = 0; i < 600 && answer == null; i++) { Player.Frame(); System.Threading.Thread.Sleep(16); }
            Assert.Equal("OK", answer["status"]);
            Assert.Equal(3L, answer["user_id"]);
            Assert.Equal(3L, answer["stage_id"]);
        }
    }
}
