/*
 * Sends HTTP POST requests to two servers and returns parsed replies through Receiver and
 * ErrorReceiver delegates. Each public method fills a parameter dictionary, picks an endpoint path
 * and calls Send or SendSevens. Send serves the game server and puts all parameters into one JSON
 * field; SendSevens serves the platform server and sends each parameter as its own form field.
 * Both post with UniRx ObservableWWW under a timeout and hand the result to a success or error
 * handler, which turns the reply into a dictionary with a "status" key. One instance persists
 * across scenes and reads the user id and ranking list from GameDataController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class HttpManageController : MonoBehaviour
{

    /// <summary>
    /// Receives the reply after normalization; both success handlers put a "status" key in it.
    /// </summary>
    public delegate void Receiver(IDictionary response);
    public delegate void ErrorReceiver();

    /// <summary>
    /// Singleton returned by GetInstance; it stays null until the first Awake runs.
    /// </summary>
    private static HttpManageController instance;

	/// <summary>
	/// Source of the userId, login_hash and rankList that requests read.
	/// </summary>
	private GameDataController _gdc;

    /// <summary>
    /// APIパス
    /// </summary>
    private static string getMyProgress = "user/getMyProgress";
    private static string setMyProgress = "user/setMyProgress";
    private static string setMyActiveTime = "user/setMyActiveTime";
    private static string getProgressList = "user/getProgressList";

    private static string getProgressListRand = "user/getProgressListRand";


    private static string getUserInfoSevens = "controllers/user_info_list.php";
    private static string getFriendListSevens = "controllers/friend_list.php";
    /// <summary>
    /// Same endpoint as getUserInfoSevens, also sent a user_list parameter.
    /// </summary>
    private static string getTargetUserSevens = "controllers/user_info_list.php";
    private static string getAgreementTextSevens = "controllers/common_get_text.php";



    void Awake()
    {
        // DestroyすることでSceneが切り替わっても破棄されない
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
			// Found by object name, so a GameObject named GameDataController with that component
			// must already be loaded; otherwise this line throws a NullReferenceException.
			_gdc = GameObject.Find("GameDataController").gameObject.GetComponent<GameDataController>();
        }
        else {
            Destroy(gameObject);
        }
    }


    public static HttpManageController GetInstance()
    {
        return instance;
    }

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// 対象のセブンズユーザーのデータを取得する
    /// </summary>
    /// <returns></returns>
    public bool SevensGetUserInfo(string userStr, Receiver receiver, ErrorReceiver err)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        string url = "http://game.social-platform.example/" + getUserInfoSevens;
        data.Add("user_list", userStr);
        // Every request in this class uses a 10-second timeout.
        SendSevens(url, data, receiver, 10, err);

        return true;
    }

    /// <summary>
    /// セブンズユーザーのフレンドリストを取得する
    /// </summary>
    /// <returns></returns>
    public bool SevensGetUserFriendList(Receiver receiver, ErrorReceiver errRecv)
    {
        Debug.Log("Send SevensGetUserFriendList ");
        Dictionary<string, string> data = new Dictionary<string, string>();
        string url = "http://game.social-platform.example/" + getFriendListSevens;
        // No parameters of its own; SendSevens adds the user, client, app and os fields.
        SendSevens(url, data, receiver, 10, errRecv);

        return true;
    }

    /// <summary>
    /// ランキング、友達リストに表示するユーザー以外のデータを取得する
    /// </summary>
    /// <returns></returns>
    public bool SevensGetTargetUser(string userStr, Receiver receiver, ErrorReceiver errRecv)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        string url = "http://game.social-platform.example/" + getTargetUserSevens;
        data.Add("user_list", userStr);
        SendSevens(url, data, receiver, 10, errRecv);

        return true;
    }

    /// <summary>
    /// 利用規約のテキストを取得する
    /// </summary>
    /// <returns></returns>
    public bool SevensGetAgreementText(Receiver receiver, ErrorReceiver errRecv)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        string url = "http://game.social-platform.example/" + getAgreementTextSevens;
        data.Add("get_type", "accept_use_policy");
        SendSevens(url, data, receiver, 10, errRecv);

        return true;
    }



    /// <summary>
    /// 対象のユーザーIDの初期データを取得する
    /// </summary>
    /// <returns></returns>
    public bool GetUserInitInfo(Receiver receiver)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		string url = "https://api.game-server.example/orepachi/public/" + getMyProgress;

		// This call passes a null error receiver, so a failure is only logged.
		Send(url, data, receiver, 10, null);

		return true;
	}

    /// <summary>
    /// 対象のユーザーIDの進行データを設定する
	/// クリア時の設定
    /// </summary>
    /// <returns></returns>
    public bool SetUserProgress(int stageId, int sex, Receiver receiver)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("sex", sex.ToString());
        data.Add("progress", stageId.ToString());
		Debug.Log("Set User Progress ");
		string url = "https://api.game-server.example/orepachi/public/" + setMyProgress;
		Send(url, data, receiver, 10, null);

        return true;
    }

    /// <summary>
    /// 対象のユーザーIDの最終アクセス更新する
    /// </summary>
    /// <returns></returns>
    public bool SetUserActiveTime(Receiver receiver)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        Debug.Log("Set User Active Time ");
        string url = "https://api.game-server.example/orepachi/public/" + setMyActiveTime;
        Send(url, data, receiver, 10, null);

        return true;
    }

    /// <summary>
    /// 対象のランキングのリストを取得する
    /// </summary>
    /// <returns></returns>
    public bool GetUserProgressList(Receiver receiver)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		Debug.Log("send GetUserProgressList ");
		List<string> list = new List<string>();
		// Joins the current rankList ids with underscores; for example, ids 3, 8 and 21 become
		// "3_8_21", and an empty rankList sends an empty string.
		foreach (ClassOtherUserData user in _gdc.rankList)
		{
			list.Add (user.userId.ToString());
		}

		string[] userIdArray = list.ToArray();
		string str_id = string.Join("_", userIdArray);

        data.Add("other_user_id", str_id);

        string url = "https://api.game-server.example/orepachi/public/" + getProgressList;
		Send(url, data, receiver, 10, null);

		return true;
	}

    /// <summary>
    /// 対象のランキングのリストをランダムに取得する
    /// </summary>
    /// <returns></returns>
    public bool GetUserProgressListRandom(int randCnt, Receiver receiver, ErrorReceiver errRecv)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("rand_cnt", randCnt.ToString());

        string url = "https://api.game-server.example/orepachi/public/" + getProgressListRand;
        Send(url, data, receiver, 10, errRecv);

        return true;
    }


    private void SuccessSendServer(string x, Receiver receiver)
	{
        // The game server nests its payload: "data" is itself a JSON string, which is parsed a
        // second time and its keys copied into responseData beside status. That is why callbacks
        // read keys such as "prog" directly. A missing or unparsable reply becomes status "NG".
        IDictionary responseHash = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;

        IDictionary responseData = new Dictionary<string, object>();

        if (responseHash != null && responseHash.Contains("status"))
        {
            responseData.Add("status", responseHash["status"].ToString());

            if (responseHash.Contains("data"))
            {
                var json_str = (string)responseHash["data"];
                var json_list = MiniJSON.Json.Deserialize(json_str) as IDictionary;

                if (json_list != null)
                {
                    foreach (string key in json_list.Keys)
                    {
                        responseData.Add(key, json_list[key]);
                    }
                }
            }
        }
        else {
            responseData.Add("status", "NG");
        }

        if (receiver != null)
        {
            receiver(responseData);
        }
    }

    private void SuccessSendServerSevens(string x, Receiver receiver)
    {
        // The platform server returns "value" directly; when it reads as the literal "False", the
        // string is passed on instead of the parsed object. A reply with no status becomes
        // lowercase "ng".
        IDictionary responseHash = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;

        IDictionary responseData = new Dictionary<string, object>();

        if (responseHash != null && responseHash.Contains("status"))
        {
            responseData.Add("status", responseHash["status"].ToString());

            if (responseHash.Contains("value"))
            {
                string ret = responseHash["value"].ToString();
                if ("False" != ret)
                {
                    responseData.Add("value", responseHash["value"]);
                }
                else {
                    responseData.Add("value", ret);
                }
            }
        }
        else {
            responseData.Add("status", "ng");
        }

        if (receiver != null)
        {
            receiver(responseData);
        }
    }

    private void ErrorSendServer(System.Exception ex, ErrorReceiver errRecv)
    {
        // Timeouts raised by the Timeout operator also arrive here as exceptions.
        Debug.LogError(ex);

        if (errRecv != null)
        {
            errRecv();
        }

    }

    private void ErrorSendServerSevens(System.Exception ex, ErrorReceiver errRecv)
    {
        Debug.LogError(ex);
        Debug.Log("send error server");

        if (errRecv != null)
        {
            errRecv();
        }

    }

    // 送信の汎用
    private void Send(string url, Dictionary<string, string> data, Receiver receiver, int tmOut, ErrorReceiver err)
    {
        // login_hash is added only when set, and user_id is always added. Both go into the
        // caller's dictionary, which must not already hold these keys, because Dictionary.Add
        // throws on a duplicate key.
        if (_gdc.userData.login_hash != null)
        {
            data.Add("login_hash", _gdc.userData.login_hash);
        }

        data.Add("user_id", _gdc.userData.userId.ToString());

        // All parameters travel as one JSON-serialized "data" form field next to encrypt=no.
        string jsonData = MiniJSON.Json.Serialize(data);
        WWWForm form = new WWWForm();
        form.AddField("encrypt", "no");
        form.AddField("data", jsonData);

        // Either the success handler or the error handler runs, the error one also on timeout
        // after tmOut seconds.
        ObservableWWW.Post(url, form)
        .Timeout(System.TimeSpan.FromSeconds(tmOut))
        .Subscribe(
            x =>
            {
            SuccessSendServer(x, receiver);
        },
            ex =>
            {
            ErrorSendServer(ex, err);
        }
        );
    }

    // 送信の汎用
    private void SendSevens(string url, Dictionary<string, string> data, Receiver receiver, int tmOut, ErrorReceiver errRecv)
    {
        data.Add("user_id", _gdc.userData.userId.ToString());
        // Client and app ids are read from AndroidPluginWrapper, so its instance must exist; os is
        // always android.
        data.Add("client_id", AndroidPluginWrapper.GetInstance().sevensClientId.ToString());
        data.Add("app_id", AndroidPluginWrapper.GetInstance().sevensAppId.ToString());
        data.Add("os", "android");

        WWWForm form = new WWWForm();
        form.AddField("encrypt", "no");

        // Unlike Send, each parameter becomes its own form field instead of part of a JSON blob.
        foreach (KeyValuePair<string, string> param in data)
        {
            form.AddField(param.Key, param.Value);
        }

        ObservableWWW.Post(url, form)
        .Timeout(System.TimeSpan.FromSeconds(tmOut))
        .Subscribe(
            x =>
            {
            SuccessSendServerSevens(x, receiver);
        },
            ex =>
            {
            ErrorSendServerSevens(ex, errRecv);
        }
        );
    }



}
