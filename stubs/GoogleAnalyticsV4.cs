// Plain stand-in for the analytics plugin (GoogleAnalyticsV4, AppViewHitBuilder): screen views are
// logged, nothing is sent.
using UnityEngine;

public class AppViewHitBuilder
{
    internal string screenName;
    public AppViewHitBuilder SetScreenName(string name) { screenName = name; return this; }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogScreen(AppViewHitBuilder builder) { Player.Print("analytics", "screen " + builder.screenName); }
}
