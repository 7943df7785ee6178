/*
 * Runs one stage of a chat game in which the player picks reply lines from a scrolling list and
 * sends them to a character. Start reads the selected stage, builds the background for the stage
 * kind, fills the header and the choice list, and shows the character's opening line. Each send
 * goes through a chain of delayed calls: SendSelectMsg, then DelayRecvMsg, then DelaySendMsgToMe,
 * which judges the reply against _msgProgress. Correct replies advance progress toward a clear
 * screen, and wrong ones cost a life toward a game-over screen. All balloons share the _msgPosY
 * cursor, so history entries stack downward in the order they are created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;

public class GameManageController : CommonController {
	/// <summary>
	/// Scene objects wired in the inspector; mainContents is the sliding input panel and
	/// historyScrollObj holds the chat balloons.
	/// </summary>
	public GameObject headerPanel;
	public GameObject mainContents;
	public GameObject msgScrollObj;
	public GameObject historyScrollObj;

	private GameFactory gf;
	private GameScrollMsgController _gsmctl;
	/// <summary>
	/// True while the input panel is slid down; SwitchGameDisplay reads it so that it only tweens
	/// when the state actually changes.
	/// </summary>
	private bool _msgClosed;
	/// <summary>
	/// Running count of balloons, used as a two-digit name prefix so history children sort in
	/// creation order.
	/// </summary>
	private int _msgCount;
	/// <summary>
	/// Local Y at which the next history balloon is placed; it only decreases as balloons are
	/// added.
	/// </summary>
	private int _msgPosY;

	private bool _continueFlg;

	private int _stageId;
	private int _stageKind;
	private int _lifePoint;
	private int _msgProgress;

	/// <summary>
	/// Order ids answered correctly; RecreateSelectMsg leaves these out of the rebuilt choice list.
	/// </summary>
	private List<int> _correctMsgList = new List<int>();

	public int stageId{
		set{ _stageId = value; }
		get{ return _stageId; }
	}

	public int stageKind{
		set{ _stageKind = value; }
		get{ return _stageKind; }
	}

	public int lifePoint{
		set{ _lifePoint = value; }
		get{ return _lifePoint; }
	}

	/// <summary>
	/// Number of target replies answered correctly; a reply is correct only when its order id
	/// equals this plus one.
	/// </summary>
	public int msgProgress{
		set{ _msgProgress = value; }
		get{ return _msgProgress; }
	}

	#region Unity LifeCycle
	protected override void Awake(){
		base.Awake ();
		// Caps rendering at 60 frames per second for the whole application, not just this scene.
		Application.targetFrameRate = 60;
	}
	
	void Start (){
		gf = base.gameObject.GetComponent<GameFactory>();
		_gsmctl = GameObject.Find("GameScrollMsgController").gameObject.GetComponent<GameScrollMsgController>();
		rootView = GameObject.Find("SceneGame").gameObject;

		// InitStageData must run first, because the other Init calls read _stageId and _stageKind,
		// which it sets.
		InitStageData();
		InitBackGround();
		InitHeaderInfo();
		InitSelectMsg();

		audioc.PlayBGM("game", 0.9f);

		// A user id of 0 is treated as no account, so the active-time call is skipped for it.
		if (gdc.userData.userId != 0) {
			HttpManageController.GetInstance().SetUserActiveTime(null);
		}

		analytics.LogScreen(new AppViewHitBuilder().SetScreenName("Stage_"+ _stageId.ToString()));
	}

	void OnApplicationPause(bool pStatus)
	{
	    if (pStatus)
	    {
	        // Application went to the background
	    }
	    else
	    {
	        // application has come back into the foreground, bring it back
		}
	}
	#endregion

	#region original method

	/// <summary>
	/// Resets all per-stage state, including 5 lives and progress 0, and takes the stage kind from
	/// the stage table for the selected stage.
	/// </summary>
	void InitStageData(){
		_msgClosed = true;
		_stageId = gdc.etcData.selStage;
		Debug.Log("stage:" + _stageId);
		_msgCount = 0;
		_msgPosY = 500;
		_lifePoint = 5;
		_msgProgress = 0;
		_continueFlg = false;
		
		ExcelGameData.StageInfo sInfo = excelc.GetStageInfoByStageId(_stageId);
		_stageKind = sInfo.stageKind;
	}

	void InitBackGround(){
		ExcelGameData.StageInfo sInfo = excelc.GetStageInfoByStageId(_stageId);
			
		// Kind 1 keeps the default background and only relabels the send button, while kinds 2 to
		// 4 instantiate their own background under BackGround.
		switch(_stageKind){
		case 1: //phone
			mainContents.transform.FindChild("MsgContents/ActionBg/BtnSend/Label").gameObject.GetComponent<UILabel>().text = "送信";
			break;
		case 2: // tell
			GameObject bgTell = gf.CreateGameBackgroundTelling();
			bgTell.transform.parent = rootView.transform.FindChild("BackGround").gameObject.transform;
			bgTell.transform.localScale = new Vector3(1f, 1f, 1f);
			bgTell.transform.localPosition = new Vector3(0f, 0f, 0f);

			bgTell.transform.FindChild("CharaName").gameObject.GetComponent<UILabel>().text = sInfo.charaName;
			bgTell.transform.FindChild("CharaIcon").gameObject.GetComponent<UISprite>().spriteName = "chara_icon_" + string.Format ("{0:D2}", sInfo.charaId);

			// The talk timer runs only for kind 2; BackSelectScene stops it by the same string
			// name.
			StartCoroutine("CoroutineMonitorTalkTime", 1f);
			break;
		case 3: //town
			GameObject bgTown = gf.CreateGameBackgroundTown();
			bgTown.transform.parent = rootView.transform.FindChild("BackGround").gameObject.transform;
			bgTown.transform.localScale = new Vector3(1f, 1f, 1f);
			bgTown.transform.localPosition = new Vector3(0f, 0f, 0f);
			break;
		case 4:
			GameObject bgRoom = gf.CreateGameBackgroundRoom();
			bgRoom.transform.parent = rootView.transform.FindChild("BackGround").gameObject.transform;
			bgRoom.transform.localScale = new Vector3(1f, 1f, 1f);
			bgRoom.transform.localPosition = new Vector3(0f, 0f, 0f);
			break;
		}

		rootView.transform.FindChild("BackGround/MainContents").gameObject.transform.localPosition = new Vector3(0f, -600f);
	}

	void InitHeaderInfo(){
		headerPanel.transform.FindChild("Header/Stage").gameObject.GetComponent<UILabel>().text = "STAGE " + _stageId.ToString();

		GameObject lifePointObj = headerPanel.transform.FindChild("Header/LifePoint").gameObject;
		// Every life icon under LifePoint is enabled and given a GameLifeView, whatever the value
		// of _lifePoint.
		foreach(Transform child in lifePointObj.transform){
			child.gameObject.SetActive(true);
			child.gameObject.AddComponent<GameLifeView>();
		}

		headerPanel.transform.FindChild("Header/ProgressCurrent").gameObject.GetComponent<UILabel>().text = _msgProgress.ToString();
		// The maximum is the number of stage messages, the same count DelaySendMsgToMe compares
		// progress against to detect a clear.
		headerPanel.transform.FindChild("Header/ProgressMax").gameObject.GetComponent<UILabel>().text = "/ " + excelc.GetMessageByStageId(_stageId).Count.ToString();

	}

	/// <summary>
	/// Builds the initial choice list under a fresh Wrap, with a prompt row of order id 0 on top
	/// and the stage messages after it.
	/// </summary>
	void InitSelectMsg(){
		GameObject objW = gf.CreateGameMsgWrap();
		objW.transform.parent = msgScrollObj.transform;
		objW.transform.localScale = new Vector3(1f, 1f, 1f);
		objW.transform.localPosition = new Vector3(0f, 0f, 0f);
		objW.name = "Wrap";

		List<ExcelGameData.MsgParam> mlist = excelc.GetMessageByStageId(_stageId);

		int posy = 200;

		List<ExcelGameData.MsgParam> listnews = new List<ExcelGameData.MsgParam>();
		ExcelGameData.MsgParam tmp = new ExcelGameData.MsgParam();
		tmp.orderId = 0;
		tmp.message = "メッセージを選択してください";
		listnews.Add(tmp);
		listnews.AddRange(mlist);

		foreach(ExcelGameData.MsgParam msg in listnews){
			GameObject obj = gf.CreateSelectMsg(msg.orderId);
			obj.transform.parent = msgScrollObj.transform.FindChild("Wrap").gameObject.transform;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.transform.localPosition = new Vector3(0f, posy, 0f);

			obj.GetComponent<GameCenterAdjustView>().msgno = msg.orderId;
			obj.GetComponent<UILabel>().text = msg.message;
			obj.transform.FindChild("Mask").gameObject.SetActive(false);
			obj.GetComponent<GameCenterAdjustView>().isValid = true;

			// Rows stack downward by each label's own height from y 200, so multi-line choices do
			// not overlap.
			posy -= obj.GetComponent<UILabel>().height;

			if(msg.orderId == 0){
				obj.GetComponent<UILabel>().fontSize = 30;
			}
		}

		// Called last so the opening line appears once the list exists.
		ReceiveTargetFirstMsg();
	}

	/// <summary>
	/// Shows the character's order-0 line as the first history balloon; if the stage has none,
	/// nothing is added and _msgPosY stays unchanged.
	/// </summary>
	void ReceiveTargetFirstMsg(){
		ExcelGameData.MsgParam msg =  excelc.GetTargetMessageByStageIdAndOrderId(_stageId, 0);
		if(msg == null) return;

		GameObject balloonObj = gf.CreateGameBalloon(false, msg.message, false);
		// Balloon line count assumes 14 characters per line; for example, 30 characters gives
		// ceil(30/14) = 3.
		int cnt = Mathf.CeilToInt(msg.message.Length / 14f);
		
		balloonObj.transform.parent = historyScrollObj.transform;
		balloonObj.transform.localScale = new Vector3(1f, 1f, 1f);
		balloonObj.transform.localPosition = new Vector3(-40f, _msgPosY, 0f);
		balloonObj.name = string.Format ("{0:D2}", _msgCount) + "_MessageBalloonTarget";
		
		balloonObj.transform.FindChild("RecvTime").gameObject.GetComponent<UILabel>().text = System.DateTime.Now.ToShortTimeString();
		
		ExcelGameData.StageInfo sInfo = excelc.GetStageInfoByStageId(_stageId);
		balloonObj.transform.FindChild("CharaIconBg/CharaIcon").gameObject.GetComponent<UISprite>().spriteName = "chara_icon_" + string.Format ("{0:D2}", sInfo.charaId);
		balloonObj.transform.FindChild("CharaIconBg/CharaIcon").gameObject.GetComponent<UISprite>().height = 73;
		balloonObj.transform.FindChild("CharaIconBg/CharaIcon").gameObject.GetComponent<UISprite>().width = 73;

		_msgCount ++;
		// Each balloon moves the cursor down 120 for the first line and 60 for each extra line;
		// with cnt 3 that is -360 + 120 = -240, and an empty message (cnt 0) moves nothing.
		_msgPosY -= 120 * cnt;
		for (int i = 1; i < cnt; i ++) { _msgPosY += 60; }

		historyScrollObj.GetComponent<UIScrollView>().ResetPosition();
	}

	#region event callback

	/// <summary>
	/// Rebuilds the choice list in a new Wrap, registers it for centering, and skips rows already
	/// answered correctly. Order id 0 is never added to _correctMsgList, so the prompt row always
	/// remains.
	/// </summary>
	public void RecreateSelectMsg(){
		Debug.Log ("recreate");

		GameObject objW = gf.CreateGameMsgWrap();
		objW.transform.parent = msgScrollObj.transform;
		objW.transform.localScale = new Vector3(1f, 1f, 1f);
		objW.transform.localPosition = new Vector3(0f, 0f, 0f);
		objW.name = "Wrap";

		_gsmctl.RegisterCenterOnCallBack(objW);

		List<ExcelGameData.MsgParam> mlist = excelc.GetMessageByStageId(_stageId);

		int posy = 200;

		List<ExcelGameData.MsgParam> listnews = new List<ExcelGameData.MsgParam>();
		ExcelGameData.MsgParam tmp = new ExcelGameData.MsgParam();
		tmp.orderId = 0;
		tmp.message = "メッセージを選択してください";
		listnews.Add(tmp);
		listnews.AddRange(mlist);

		foreach(ExcelGameData.MsgParam msg in listnews){
			bool isFlg = false;
			foreach(int val in _correctMsgList){
				if(val == msg.orderId){
					isFlg = true;
					break;
				}
			}
			if(isFlg) continue;

			GameObject obj = gf.CreateSelectMsg(msg.orderId);
			obj.transform.parent = objW.transform;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.transform.localPosition = new Vector3(0f, posy, 0f);

			obj.GetComponent<GameCenterAdjustView>().msgno = msg.orderId;
			obj.GetComponent<UILabel>().text = msg.message;
			obj.transform.FindChild("Mask").gameObject.SetActive(false);
			obj.GetComponent<GameCenterAdjustView>().isValid = true;


			// Unlike InitSelectMsg, rows here use a fixed 100-unit spacing instead of label
			// height.
			posy -= 100;

			if(msg.orderId == 0){
				obj.GetComponent<UILabel>().fontSize = 40;
			}
		}

		// Resets the scroll clip and panel position so the rebuilt list starts at its top.
		msgScrollObj.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
		msgScrollObj.transform.localPosition = new Vector2(0f, 290f);
	}

	public void UpdateInputMsg(int selNo, string txt){
		GameObject label = mainContents.transform.FindChild("MsgContents/ActionBg/InputBg/Label").gameObject;
		label.GetComponent<UILabel>().text = txt;
		// The selected number is stored on the input board, where SendSelectMsg reads it back; 0
		// means the prompt row.
		mainContents.transform.FindChild("MsgContents/ActionBg/InputBg").gameObject.GetComponent<GameCloseBoardView>().selMsgNo = selNo;
	}

	/// <summary>
	/// Passing true slides the panel down to y -600 and false slides it up to 0. A call that
	/// matches the current state does nothing.
	/// </summary>
	public void SwitchGameDisplay(bool dire){
		Hashtable param = new Hashtable();

		if( !_msgClosed && dire != false){
			_msgClosed = true;
			param.Add("y", -600);
			param.Add("islocal", true);
			param.Add("time", 0.5f);
			param.Add("oncomplete", "CompleteHandler");
			param.Add("oncompletetarget", mainContents);
			param.Add("oncompleteparams", mainContents.name);
			
			
			iTween.MoveTo(mainContents, param);
		}else if(_msgClosed && dire == false){
			_msgClosed = false;
			param.Add("y", 0);
			param.Add("islocal", true);
			param.Add("time", 0.5f);
			param.Add("oncomplete", "CompleteHandler");
			param.Add("oncompletetarget", mainContents);
			param.Add("oncompleteparams", mainContents.name);
			
			
			iTween.MoveTo(mainContents, param);
		}
	}

	/// <summary>
	/// Sends the typed choice only in the MAIN scene, with non-empty text and a selection other
	/// than the prompt row.
	/// </summary>
	public void SendSelectMsg(){
		if(smc.currentNo != GDConst.SCENE_CODE.MAIN) return;

		GameObject actionObj = mainContents.transform.FindChild("MsgContents/ActionBg").gameObject;
		string txt = actionObj.transform.FindChild("InputBg/Label").gameObject.GetComponent<UILabel>().text;
		if(string.IsNullOrEmpty(txt)) return;
		if(actionObj.transform.FindChild("InputBg").gameObject.GetComponent<GameCloseBoardView>().selMsgNo == 0) return;

		int selNo = actionObj.transform.FindChild("InputBg").gameObject.GetComponent<GameCloseBoardView>().selMsgNo;
		
		audioc.PlaySE("msg_me");

		GameObject balloonObj = gf.CreateGameBalloon(true, txt, false);

		// Uses the same 14-characters-per-line estimate as the other balloons.
		int cnt = Mathf.CeilToInt(txt.Length / 14f);
		Debug.Log ("Line count:" + cnt);
		
		balloonObj.transform.parent = historyScrollObj.transform;
		balloonObj.transform.localScale = new Vector3(1f, 1f, 1f);

		// Player balloons sit at x 80, while character balloons use x -40.
		balloonObj.transform.localPosition = new Vector3(80f, _msgPosY, 0f);
		balloonObj.name = string.Format ("{0:D2}", _msgCount) + "_MessageBalloon";
		balloonObj.GetComponent<GameBalloonView>().msgno = selNo;

		_msgCount ++;
	
		// Clearing the input text makes a repeated tap return early at the empty-text check.
		actionObj.transform.FindChild("InputBg/Label").gameObject.GetComponent<UILabel>().text = string.Empty;

		// Integer Range excludes the upper bound, so the read receipt arrives after 0, 1 or 2
		// whole seconds.
		int r = UnityEngine.Random.Range(0, 3);
		Observable.Return(balloonObj)
			.Delay( TimeSpan.FromSeconds(r) )
			.Subscribe(_ =>{ DelayRecvMsg(balloonObj); });

		historyScrollObj.GetComponent<UIScrollView>().ResetPosition();

		_msgPosY -= 120 * cnt;
		for (int i = 1; i < cnt; i ++) { _msgPosY += 60; }

		audioc.PlaySE("send");

		// Closes the input panel after each send.
		SwitchGameDisplay(true);
	}

	/// <summary>
	/// Second step of the reply chain; it stops if the scene has left MAIN during the delay.
	/// </summary>
	public void DelayRecvMsg(GameObject obj){
		Debug.Log ("delay msg " + obj.name);
		if(smc.currentNo != GDConst.SCENE_CODE.MAIN) return;

		// Only phone stages show a read mark and time on the player's own balloon.
		if(_stageKind == 1){
			obj.transform.FindChild("Kidoku").gameObject.SetActive(true);
			obj.transform.FindChild("RecvTime").gameObject.SetActive(true);
			obj.transform.FindChild("RecvTime").gameObject.GetComponent<UILabel>().text = System.DateTime.Now.ToShortTimeString();
		}

		// The character answers 2 or 3 seconds later, using the order id stored on the player's
		// balloon.
		int r = UnityEngine.Random.Range(2, 4);
		int msgNo = obj.GetComponent<GameBalloonView>().msgno;
		Observable.Return(msgNo)
			.Delay( TimeSpan.FromSeconds(r) )
			.Subscribe(_ => DelaySendMsgToMe(msgNo) );
	}

	/// <summary>
	/// Final step: judges the sent order id and appends the character's balloon. If the correct
	/// target text is missing, it returns without adding a balloon or changing progress.
	/// </summary>
	public void DelaySendMsgToMe(int msgNo){
		Debug.Log ("select msg " + msgNo);
		string message = string.Empty;

		bool isMiss = false;

		if(smc.currentNo != GDConst.SCENE_CODE.MAIN) return;

		// Replies must come in order; with progress 2, only message 3 counts, and any other id is
		// a miss.
		if(_msgProgress + 1 == msgNo){
			ExcelGameData.MsgParam msg =  excelc.GetTargetMessageByStageIdAndOrderId(_stageId, msgNo);
			if(msg == null) return;
			message = msg.message;
			_msgProgress ++;
			headerPanel.transform.FindChild("Header/ProgressCurrent").gameObject.GetComponent<UILabel>().text = _msgProgress.ToString();

			_correctMsgList.Add(msgNo);

			_gsmctl.SetUsedMsg(msgNo);

			List<ExcelGameData.MsgParam> mlist = excelc.GetMessageByStageId(_stageId);
			// Once progress reaches the stage's message count, the clear screen opens after 1
			// second.
			if(_msgProgress >= mlist.Count){
				Observable
					.Timer(TimeSpan.FromSeconds(1))
					.Subscribe(_ =>{ CreateGameClearScreen(); });
			}

			audioc.PlaySE("msg_target");

		}else{
			isMiss = true;

			//シェイクカメラ
			ShakeCamera();

			GameObject lifeObj = headerPanel.transform.FindChild("Header/LifePoint").gameObject;
			foreach(Transform child in lifeObj.transform){
				// Life icons are matched by object name to the current life count; with 5 lives,
				// the child named "5" gets its scale tween before lives drop to 4.
				if(child.gameObject.name == _lifePoint.ToString()){
					child.gameObject.GetComponent<TweenScale>().enabled = true;
					break;
				}
			}
			_lifePoint --;
			message = "miss...";

			Debug.Log ("life:" + _lifePoint);
			// At zero lives the game-over screen opens after 1 second, and a later miss can
			// schedule it again.
			if(0 >= _lifePoint){
				Observable
					.Timer(TimeSpan.FromSeconds(1))
					.Subscribe(_ =>{ CreateGameOverScreen(); });
			}

			audioc.PlaySE("miss");
		}

		GameObject balloonObj = gf.CreateGameBalloon(false, message, isMiss);

		// "miss..." has 7 characters, so a miss balloon always takes one line and moves the cursor
		// down 120.
		int cnt = Mathf.CeilToInt(message.Length / 14f);

		balloonObj.transform.parent = historyScrollObj.transform;
		balloonObj.transform.localScale = new Vector3(1f, 1f, 1f);
		balloonObj.transform.localPosition = new Vector3(-40f, _msgPosY, 0f);
		balloonObj.name = string.Format ("{0:D2}", _msgCount) + "_MessageBalloonTarget";
		
		balloonObj.transform.FindChild("RecvTime").gameObject.GetComponent<UILabel>().text = System.DateTime.Now.ToShortTimeString();

		ExcelGameData.StageInfo sInfo = excelc.GetStageInfoByStageId(_stageId);
		balloonObj.transform.FindChild("CharaIconBg/CharaIcon").gameObject.GetComponent<UISprite>().spriteName = "chara_icon_" + string.Format ("{0:D2}", sInfo.charaId);
		balloonObj.transform.FindChild("CharaIconBg/CharaIcon").gameObject.GetComponent<UISprite>().height = 73;
		balloonObj.transform.FindChild("CharaIconBg/CharaIcon").gameObject.GetComponent<UISprite>().width = 73;
		
		_msgCount ++;
		_msgPosY -= 120 * cnt;
		for (int i = 1; i < cnt; i ++) { _msgPosY += 60; }

		Debug.Log ("disp target msg  " + msgNo);
		historyScrollObj.GetComponent<UIScrollView>().ResetPosition();
	}

	public void CreatePopupBackTop(){
		// The name lookup prevents stacking a second back-to-top popup.
		if(null != GameObject.Find("PopupBackTop")) return;

		GameObject obj = gf.CreatePopupBackTop();
		obj.transform.parent = rootView.transform;
		obj.transform.localScale = new Vector3(1f, 1f, 1f);
		obj.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// Restores 5 lives and recolors every life icon; progress and the message history are kept.
	/// </summary>
	public void ContinueGame(){
		_lifePoint = 5;

		GameObject lifeObj = headerPanel.transform.FindChild("Header/LifePoint").gameObject;
		foreach(Transform child in lifeObj.transform){
			child.gameObject.GetComponent<UISprite>().color = new Color(0.94f, 0.40f, 0.57f);
		}

		audioc.PlaySE("continue");
		audioc.PlayBGM("game", 0.9f);
	}

	public void CreateGameOverScreen(){
		// The name check keeps a second call, such as a later miss, from creating a duplicate
		// screen.
		if(null == GameObject.Find("GameOverScreen")){
			audioc.FadeOutBGM(0.3f);
			audioc.PlaySE ("over");

			GameObject obj = gf.CreateGameOverScreen();
			obj.transform.parent = rootView.transform;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.transform.localPosition = new Vector3(0f, 0f, 0f);

			// After one continue has been started, the movie button is hidden, so a second game
			// over offers no continue.
			if(_continueFlg){
				obj.transform.FindChild("Popup/MovieBtn").gameObject.SetActive(false);
			}

			AdfurikunMovieRewardUtility instance = AdfurikunMovieRewardUtility.instance;
			// The button caption depends on whether a reward movie is ready at this moment.
			if(instance.isPreparedMovieReward()){
				obj.transform.FindChild("Popup/MovieBtn/Label").gameObject.GetComponent<UILabel>().text = "動画閲覧でコンティニュー";
			}else{
				obj.transform.FindChild("Popup/MovieBtn/Label").gameObject.GetComponent<UILabel>().text = "コンティニュー(1回のみ)";
			}

		}
	}

	public void CreateGameClearScreen(){
		if(null == GameObject.Find("GameClearScreen")){
			audioc.PlaySE ("clear");

			GameObject obj = gf.CreateGameClearScreen();
			obj.transform.parent = rootView.transform;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.transform.localPosition = new Vector3(0f, 0f, 0f);

			ExcelGameData.StageInfo sInfo = excelc.GetStageInfoByStageId(_stageId);

			obj.transform.FindChild("Popup/Chara").gameObject.GetComponent<UISprite>().spriteName = "chara_icon_" + string.Format ("{0:D2}", sInfo.charaId);

			// Records this stage as cleared. The next stage is written with false only when its
			// lookup returns false and the current id is 7 or less, so clearing stage 8 writes
			// nothing for stage 9.
			gdc.SetStageProgressByStageId(_stageId, true);
			if(!gdc.GetStageProgressByStageId(_stageId + 1)){

				if(_stageId <= 7){
					gdc.SetStageProgressByStageId(_stageId + 1, false);
				}

				// Progress is reported to the server only for accounts with a non-zero user id,
				// and only when the next stage's lookup returned false.
				if(gdc.userData.userId != 0){
					HttpManageController.GetInstance().SetUserProgress(_stageId, gdc.userData.sex, null);
				}
			}
		}
	}

	public void BackSelectScene(){
		StopCoroutine("CoroutineMonitorTalkTime");
		smc.BlackFadeOut(GDConst.SCENE_CODE.SELECT);
	}

	public void StartRewardAdMovie(){
		Debug.Log ("start movie ");
		// The flag is set before the guest check, so even a refused continue hides the movie
		// button on later game-over screens.
		_continueFlg = true;

		if(gdc.userData.guestInfo){
			GameObject obj = gf.CreateGamePopupCanNotContinue();
			obj.transform.parent = rootView.transform;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.transform.localPosition = new Vector3(0f, 0f, 0f);

			return;
		}

		AdfurikunMovieRewardUtility instance = AdfurikunMovieRewardUtility.instance;
		if(instance.isPreparedMovieReward()){
			instance.playMovieReward();
		}else{
			// Without a ready movie, the game continues at once by removing the game-over screen
			// and restoring lives.
			Destroy( GameObject.Find("GameOverScreen").gameObject);
			ContinueGame();
		}
	}
	#endregion

	#endregion

	#region Coroutine

	/// <summary>
	/// Updates the call timer every t seconds from the time it started. TimeSpan.Minutes wraps at
	/// 60, so 75 seconds shows "01:15" but 61 minutes shows "01:00".
	/// </summary>
	private IEnumerator CoroutineMonitorTalkTime(float t) {
		GameObject talkTime = rootView.transform.FindChild("BackGround/BackGroundTelling/TellTime").gameObject;

		DateTime startTime = DateTime.Now;

	    while (true) {
	        yield return new WaitForSeconds(t);

			TimeSpan delta = (DateTime.Now - startTime);
			talkTime.GetComponent<UILabel>().text = delta.Minutes.ToString("D2") + ":" + delta.Seconds.ToString("D2");
	    }
	}

	//シェイクカメラ ゲーム画面を少し揺らして元の位置に戻す
	void ShakeCamera(){
		// Stopping any running shake and re-centering first keeps overlapping misses from leaving
		// the view offset.
		StopCoroutine("CoroutineShakeCamera");
		rootView.transform.localPosition = new Vector3(0f, 0f, 0f);
		StartCoroutine("CoroutineShakeCamera", 0.3f);
	}

	private IEnumerator CoroutineShakeCamera(float t) {
		// Jitters the root view by up to 10 units on each axis every frame for t seconds, then
		// restores the origin.
		for (float time = 0f; time < t; time += Time.deltaTime) {
			rootView.transform.localPosition = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f), 0f);
			yield return null;
		}
		rootView.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	#endregion

	#region Development

	/// <summary>
	/// Development-only helpers that jump straight to another scene or to the end screens.
	/// </summary>
	public void DebugMoveNativeScene(){
		Application.LoadLevel("TestNative");
	}

	public void DebugStageClear(){
		// The debug panel is removed before the end screen so the two do not overlap.
		Destroy( GameObject.Find("DebugPanel").gameObject);
		CreateGameClearScreen();
	}
	public void DebugGameOver(){
		Destroy( GameObject.Find("DebugPanel").gameObject);
		CreateGameOverScreen();
	}

	#endregion
}
