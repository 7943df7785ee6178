/*
 * Keeps game state that lives across scenes: the player's stage progress, extra user data, the
 * ranking list of other users and their icon textures. The static created flag lets only one
 * instance survive scene loads. The ranking is built by a state machine in Update. Start sets
 * FIRST, each request state sends one call through HttpManageController and drops to STAY, and the
 * response callbacks move sevensState to SECOND, FINISHED or ERROR. Guests get random users'
 * progress first and then their names and icons; other users get their friend list first and then
 * progress. Both paths end by loading icon textures in a coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class GameDataController : CommonController {

	// アプリ起動時にデータを一括読み込みしているか
	public static bool created;

    /// <summary>
    /// STAY does nothing. FIRST and SECOND each send one request. ERROR shows a connection popup
    /// when the title controller exists. FINISHED, set by the last callbacks, has no branch in
    /// Update, so it idles like STAY.
    /// </summary>
    public enum NATIVE_STATE
    {
        STAY = 0,
        FIRST = 1,
        SECOND = 2,
        THIRD = 3,
        ERROR = 4,
        FINISHED = 5
    }

    /// <summary>
    /// オレパチユーザーのデータ
    /// </summary>
    public ClassUserData userData = new ClassUserData();

    /// <summary>
    /// 入力した stageId の進行データを返却する
    /// </summary>
    /// <returns></returns>
    public bool GetStageProgressByStageId(int stageId)
    {
        // A stage missing from progList counts as not cleared, so the result is false.
        bool ret = false;
        foreach (KeyValuePair<int, bool> progData in userData.progList)
        {
            if (progData.Key == stageId)
            {
                ret = progData.Value;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// クリアしている元ネタ数(progフラグがtrueなもの)をかぞえて返す
    /// </summary>
    /// <returns></returns>
    public int GetStageProgressClearCount()
    {
        int ret = 0;
        foreach (KeyValuePair<int, bool> progData in userData.progList)
        {
            if (progData.Value)
            {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// 入力した stageId の進行データを変更する
    /// </summary>
    /// <returns></returns>
    public void SetStageProgressByStageId(int stageId, bool ret)
    {
        // Inserts or overwrites, so two calls with the same stageId leave one entry that holds the
        // last value.
        if (userData.progList.ContainsKey(stageId))
        {
            userData.progList[stageId] = ret;
        }else
        {
            userData.progList.Add(stageId, ret);
        }
    }

    /// <summary>
    /// セブンズのアプリユーザー情報
    /// </summary>
    public ClassEtcData etcData = new ClassEtcData();


	/// <summary>
    /// ランキングリスト
	/// </summary>
    public List<ClassOtherUserData> rankList = new List<ClassOtherUserData>();

	/// <summary>
	/// 他者ユーザーのテクスチャをIDでセットする
	/// </summary>
	public Dictionary<int, Texture2D> otherTextureList = new Dictionary<int, Texture2D>();


    protected override void Awake()
    {
	
		// Only the first instance runs base.Awake and is kept across scene loads, so userData and
		// rankList have a single owner; a copy that arrives with a later scene is destroyed.
		if (created == false) {
	        base.Awake();
	        DontDestroyOnLoad(gameObject);
			created = true;
			sevensState = NATIVE_STATE.STAY;
		} else {
			// createdがtrueの場合GameObjectを破棄する
			Destroy (gameObject);
		}

    }

    void Start()
    {
        // Starts the ranking build on the first Update after startup.
        sevensState = NATIVE_STATE.FIRST;
    }

    /// <summary>
    /// Underscore-joined user ids saved by the random progress callback until the SECOND state
    /// sends them to fetch names and icons.
    /// </summary>
    private string tmpUserStr = string.Empty;
    void Update()
    {
        if (sevensState == NATIVE_STATE.STAY)
        {
        }
        else if (sevensState == NATIVE_STATE.FIRST)
        {
            // Reset to STAY before sending, so the request goes out once; the callback then
            // chooses the next state.
            sevensState = NATIVE_STATE.STAY;

            // セブンズステートファーストの場合は、ランキングリストを作る
            if (userData.guestInfo)
            {
                // Number of random users asked for, the same limit of 30 that the friend path
                // applies.
                int cnt = 30;
                HttpManageController.GetInstance().GetUserProgressListRandom(cnt, new HttpManageController.Receiver(CallBackSetRankListProgressRandom), new HttpManageController.ErrorReceiver(CallBackConnectError));
            }
            else {
                HttpManageController.GetInstance().SevensGetUserFriendList(new HttpManageController.Receiver(CallBackSevensCreateRankList), new HttpManageController.ErrorReceiver(CallBackSevensConnectError));
            }
        }
        else if (sevensState == NATIVE_STATE.SECOND)
        {
            // セブンズステートセカンドの場合は、ステージ情報を追加する
            sevensState = NATIVE_STATE.STAY;

            if (userData.guestInfo)
            {
                // Guest path, second step: fetch names, areas and icon paths for the ids gathered
                // in tmpUserStr.
                HttpManageController.GetInstance().SevensGetTargetUser(tmpUserStr, new HttpManageController.Receiver(CallBackSevensSetRankList), new HttpManageController.ErrorReceiver(CallBackSevensConnectError));
            }
            else {
                // Friend path, second step: fetch progress for the ids the FIRST callback put into
                // rankList.
                HttpManageController.GetInstance().GetUserProgressList(new HttpManageController.Receiver(CallBackSetRankListProgress));
            }
        }
        else if (sevensState == NATIVE_STATE.ERROR)
        {
            // エラー発生時
            sevensState = NATIVE_STATE.STAY;
            // The popup appears only when an object named TitleManageController is in the loaded
            // scene; in other scenes the error ends with the state back at STAY.
            if (null != GameObject.Find("TitleManageController"))
            {
                GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>().CreatePopupConnectError();
            }
		}
    }

    /// <summary>
    /// 他のユーザーリストのコールバック関数
    /// セブンズユーザー情報でセット
    /// </summary>
    /// <param name="response">Response.</param>
    public void CallBackSevensSetRankList(IDictionary response)
    {
        // Guest second step: each returned user is compared with every rankList entry, and where
        // userId matches, the name, area_1 joined with area_2 and the icon path are copied onto
        // it. Entries with no match keep whatever they held.
        if ("ok" == response["status"].ToString())
        {
            List<object> ret = response["value"] as List<object>;

            if (ret != null)
            {
                foreach (var user_obj in ret)
                {
                    var user = (user_obj as Dictionary<string, object>);

                    for (int i = 0; i < rankList.Count; i++)
                    {
                        if (rankList[i] == null)
                        {
                            continue;
                        }

                        if ("False" == user_obj.ToString())
                        {
                            Debug.Log("user_obj:" + user_obj.ToString());
                            break;
                        }

                        ClassOtherUserData data = rankList[i];

                        if (data.userId == int.Parse(user["id"].ToString()))
                        {
                            data.userName = user["name"].ToString();
                            data.address = user["area_1"].ToString() + user["area_2"].ToString();
                            data.iconStr = user["thumbnail_img_path"].ToString();
                            rankList[i] = data;
                        }
                    }
                }
            }
            // FINISHED ends the chain; the texture coroutine below starts whether or not the
            // status was ok.
            sevensState = NATIVE_STATE.FINISHED;
        }
        else {
            sevensState = NATIVE_STATE.ERROR;
        }
        // ランキングの書き換えが済んでから読み込む(読み込み中に書き換えると列挙が壊れる)
        StartCoroutine("CreateOtherUserTexture");

        Debug.Log("state:" + sevensState);
    }

    /// <summary>
    /// ランクリスト追加エラー時の処理
    /// </summary>
    public void CallBackSevensConnectError()
    {
        sevensState = NATIVE_STATE.ERROR;
    }

	public void CallBackConnectError()
	{
		sevensState = NATIVE_STATE.ERROR;
	}


    /// <summary>
    /// ランキングリストの作成
    /// </summary>
    public void CallBackSevensCreateRankList(IDictionary response)
    {
        // Lowercase "ng" is the value SuccessSendServerSevens writes when the reply cannot be
        // parsed.
        if ("ng" != response["status"].ToString())
        {
            List<object> ret = response["value"] as List<object>;

            rankList.Clear();
            List<object> friendList = null;

            if (ret != null) {
                // Sorting by a fresh Guid per element shuffles the friends, so a different 30 are
                // picked on each run when there are more than 30.
                friendList = ret.OrderBy(i => Guid.NewGuid()).ToList();
            }

            if (friendList != null)
            {
                int cnt = 0;
                foreach (var user_obj in friendList)
                {
                    var user = (user_obj as Dictionary<string, object>);

                    ClassOtherUserData data = new ClassOtherUserData();
                    data.userId = int.Parse(user["id"].ToString());
                    data.userName = user["name"].ToString();
                    data.sex = int.Parse(user["sex"].ToString());
                    data.address = user["area_1"].ToString() + user["area_2"].ToString();
                    data.iconStr = user["thumbnail_img_path"].ToString();

                    rankList.Add(data);
            
                    cnt += 1;
                    // Stops after 30 friends have been added to the ranking.
                    if (30 <= cnt)
                    {
                        break;
                    }
                }
            }

            // SECOND makes the next Update request progress for the ids just stored.
            sevensState = NATIVE_STATE.SECOND;
        } else {
            sevensState = NATIVE_STATE.ERROR;
        }

        Debug.Log("state:" + sevensState);
    }


    /// <summary>
    /// プログレスのリストをサーバーから取得して
    /// ランキングデータに紐付けする
    /// </summary>
    public void CallBackSetRankListProgress(IDictionary response)
    {
        Debug.Log("list progress callback status:" + response["status"].ToString());
        // Uppercase "NG" is the fallback status that SuccessSendServer writes for the game server.
        if ("NG" != response["status"].ToString())
        {
            List<object> ret = response["prog"] as List<object>;

            if (ret != null)
            {
                foreach (var user_obj in ret)
                {
                    var user = (user_obj as Dictionary<string, object>);

                    for (int i = 0; i < rankList.Count; i++)
                    {
                        if (rankList[i] == null)
                        {
                            continue;
                        }

                        ClassOtherUserData data = rankList[i];
                        if (data.userId == int.Parse(user["user_id"].ToString()))
                        {
                            // progress takes the server's stage_id; for example, user_id 12 with
                            // stage_id 5 sets progress to 5 on the entry whose userId is 12.
                            data.progress = int.Parse(user["stage_id"].ToString());
                            rankList[i] = data;
                        }
                    }
                }
            }
            sevensState = NATIVE_STATE.FINISHED;
        }
        else {
            sevensState = NATIVE_STATE.ERROR;
        }
        StartCoroutine("CreateOtherUserTexture");
    }

    /// <summary>
    /// プログレスのリストをサーバーから取得して
    /// ランキングデータに紐付けする
    /// </summary>
    public void CallBackSetRankListProgressRandom(IDictionary response)
    {
        if ("NG" != response["status"].ToString())
        {
            List<object> ret = response["prog"] as List<object>;
            string idList = string.Empty;
            int cnt = 0;

            // Rebuilds rankList from the random users; names and icons are filled in later by
            // CallBackSevensSetRankList.
            rankList.Clear();

            foreach (var user_obj in ret)
            {
                var user = (user_obj as Dictionary<string, object>);

                // Builds the id string joined by underscores; for example, ids 4, 9 and 15 give
                // "4_9_15", the same format GetUserProgressList sends.
                if (cnt != 0)
                {
                    idList += "_";
                }
                ClassOtherUserData data = new ClassOtherUserData();
                data.userId = int.Parse(user["user_id"].ToString());
                data.sex = int.Parse(user["sex"].ToString());
                data.progress = int.Parse(user["stage_id"].ToString());

                rankList.Add(data);

                idList += user["user_id"].ToString();
                cnt += 1;
            }

            Debug.Log("other_user_id:" + idList);
            tmpUserStr = idList;
            // Returns without loading textures; that happens after the SECOND step's callback.
            sevensState = NATIVE_STATE.SECOND;
            return;
             
        }
        else {
            sevensState = NATIVE_STATE.ERROR;
        }
    }

    public NATIVE_STATE sevensState;


    /// <summary>
    /// テクスチャを読み込む
    /// </summary>
    public IEnumerator CreateOtherUserTexture()
    {
        // Clears the textures and downloads every rankList icon one at a time, waiting for each to
        // finish. A failed download is skipped, so that user gets no entry in otherTextureList.
        otherTextureList.Clear();
        foreach (ClassOtherUserData tmp in rankList)
        {
            string imgStr = tmp.iconStr;

            var www = new WWW(imgStr);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                otherTextureList.Add (tmp.userId, www.textureNonReadable);
				Destroy (www.textureNonReadable);
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// ランキングリストCraateデバッグ版.
    /// </summary>
    void DebugRankList()
    {
        for (int i = 0; i < 20; i++)
        {
            ClassOtherUserData data = new ClassOtherUserData();
            data.userId = i + 1;
            data.userName = "てきとう＿" + (i + 1);
            data.sex = 0;
            data.address = "地球";

            // The folder number is userId divided by 1000 and rounded down; for example, userId
            // 1234 goes in folder 1, and ids 1 to 20 all go in folder 0.
            int dirNo = (int)Math.Floor(data.userId / 1000f);
            data.iconStr = "http://social-platform.example/image/profile/users/" + dirNo + "/" + data.userId + ".png";

            rankList.Add(data);
        }
    }



}
