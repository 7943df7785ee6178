// Plain stand-in for the ad SDK (AdfurikunUtility, AdfurikunMovieRewardUtility, AdfurikunBannerAd):
// there is no ad network here. The banner calls are logged; the interstitial answers
// AdfurikunIntersAdNotDisplayed; the movie reward preloads when given its callback object and a
// play answers PLAY_START then PLAY_FINISH. Answers come on a later frame, never inside the call.
using System.Collections;
using UnityEngine;

public class AdfurikunBannerAd
{
    public enum AndroidTransition { TRANSITION_TYPE_RANDOM }
}

public class AdfurikunUtility : MonoBehaviour
{
    public enum AdSize { ADSIZE_320x50 }

    public float androidDensity = 2.0f;

    public void addCustomSizeAd(string appId, float x, float y, AdSize size, AdfurikunBannerAd.AndroidTransition transition, bool show)
    {
        Player.Print("ad", "banner " + appId + " " + size + " placed at x=" + x + " y=" + y + (show ? " shown" : ""));
    }
    public void showCustomSizeAd(int index) { Player.Print("ad", "banner " + index + " shown"); }
    public void hideCustomSizeAd(int index) { Player.Print("ad", "banner " + index + " hidden"); }

    public void showIntersAd(GameObject receiver, int index)
    {
        Player.Print("ad", "interstitial " + index + " requested: no ad to show");
        Player.Later(() => receiver.SendMessage("AdfurikunIntersAdNotDisplayed", index));
    }
}

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
    public enum ADF_MovieStatus { PRELOAD_START, PRELOAD_FINISH, PRELOAD_ERROR, PLAY_START, PLAY_FINISH, PLAY_ERROR }

    public class Config { public string androidAppID = "MOVIE_REWARD_APP_ID"; }

    public static AdfurikunMovieRewardUtility instance { get; private set; }
    public Config config = new Config();
    GameObject _receiver;
    bool _prepared;

    void Awake() { instance = this; }

    void Answer(ADF_MovieStatus status)
    {
        GameObject receiver = _receiver;
        Player.Later(() =>
        {
            if (status == ADF_MovieStatus.PRELOAD_FINISH) _prepared = true;
            if (receiver != null) receiver.SendMessage("MovieRewardCallback", new ArrayList { (int)status, config.androidAppID, "standin" });
        });
    }

    public void setMovieRewardSrcObject(GameObject receiver)
    {
        _receiver = receiver;
        if (_prepared) return;
        Answer(ADF_MovieStatus.PRELOAD_START);
        Answer(ADF_MovieStatus.PRELOAD_FINISH);
    }
    public bool isPreparedMovieReward() { return _prepared; }
    public void playMovieReward()
    {
        Player.Print("ad", "movie reward plays");
        Answer(ADF_MovieStatus.PLAY_START);
        Answer(ADF_MovieStatus.PLAY_FINISH);
    }
}
