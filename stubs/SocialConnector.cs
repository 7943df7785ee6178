// Plain stand-in for the SocialConnector share plugin: the phone's share sheet is logged.
using UnityEngine;

public static class SocialConnector
{
    public static void Share(string text) { Player.Print("share", text.Replace("\n", "\\n")); }
}
