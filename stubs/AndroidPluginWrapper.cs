// Plain stand-in for the native portal plugin (AndroidPluginWrapper), the portal app's sign-in.
// It answers by SendMessage to the object and method it is given, on a later frame:
// AgreeObbeLor the user's answer to the terms from the setting GAME_PORTAL_AGREE ("True" by
// default, or "False"), CheckObbeLor the signed-in user id from the setting GAME_PORTAL_USER
// ("0", no one signed in, by default), DispUserDetailSevensChannel "False".
using System;
using UnityEngine;

public class AndroidPluginWrapper : MonoBehaviour
{
    static AndroidPluginWrapper _instance;
    public int sevensClientId = 1;
    public int sevensAppId = 1;

    void Awake() { _instance = this; }

    public static AndroidPluginWrapper GetInstance() { return _instance; }

    static void Answer(GameObject receiver, string method, string value)
    {
        Player.Print("plugin", method + "(\"" + value + "\")");
        Player.Later(() => receiver.SendMessage(method, value));
    }

    public void AgreeObbeLor(GameObject receiver, string method)
    {
        string agree = Environment.GetEnvironmentVariable("GAME_PORTAL_AGREE");
        Answer(receiver, method, string.IsNullOrEmpty(agree) ? "True" : agree);
    }

    public void CheckObbeLor(GameObject receiver, string method)
    {
        string user = Environment.GetEnvironmentVariable("GAME_PORTAL_USER");
        Answer(receiver, method, string.IsNullOrEmpty(user) ? "0" : user);
    }

    public void DispUserDetailSevensChannel(int userId, GameObject receiver, string method)
    {
        Answer(receiver, method, "False");
    }
}
