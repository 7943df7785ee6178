/*
 * Runs the title screen. It shows a loading object and polls every 0.1 s until gdc.sevensState is
 * FINISHED. It then either moves to the select scene or reveals the guest panel, and requests the
 * agreement text used by the terms popup. The start buttons call JudgeAgreement, which skips the
 * terms popup only when the stored flags allow it. Agreeing goes through a native plugin. Its
 * result comes back by name to UnitySendMessageAgreement and from there to the user-id callback,
 * which saves the user and restarts polling. A bottom-centered banner is placed in Start, and the
 * Debug methods toggle flags and labels on a debug panel under rootView.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleManageController : CommonController {

	//契約書を受諾するときのコールバック状態
	public enum AGREE_STATE{
		NORMAL,	//通常
		WAIT	//契約書をセブンぽに受諾送信中
	}

	//契約書受諾状態
	private AGREE_STATE _agreeSts = AGREE_STATE.NORMAL;

	//約諾書の文面
	private string agreementText = string.Empty;

	protected override void Awake(){

		base.Awake ();

		// targetFrameRate is a global setting, so the 60 fps cap stays in effect after this scene
		// is left.
		Application.targetFrameRate = 60;
	}

	private void Start () {

		// rootView must be assigned before the coroutine and DebugInitialize, because both look up
		// children under it.
		rootView = GameObject.Find("SceneTitle").gameObject;

		// The coroutine is started by its string name so that it can stop itself with
		// StopCoroutine by the same name.
		StartCoroutine("CoroutineInitDisplay",0.1f);

		DebugInitialize();

		//もしローディングが無かったら
		if(null == loadingObj){
			//loadingを生成
			loadingObj = cf.CreateLoading();
			// A loading object is created only when loadingObj is still null, so an existing one
			// is reused instead of being duplicated.
			loadingObj.transform.parent = GameObject.Find("Container").gameObject.transform;
			loadingObj.transform.localScale = new Vector3(1f,1f,1f);
			loadingObj.transform.localPosition = new Vector3(0f,0f,0f);

			loadingObj.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = "DATA CHECKING";
		}

		//契約書受諾状態を通常状態にする
		_agreeSts = AGREE_STATE.NORMAL;

		//AnalyticsのView計測
		analytics.LogScreen (new AppViewHitBuilder().SetScreenName("Title"));

		//広告セット
		string id = string.Empty;
		float adw = 320f;
		float adh = 50f;
		float adx = 0;
		float ady = 0;

		//adfurikun設定
		id = "ADFURIKUN_APP_ID";
		//リソースデータが４８０横で設定されているので
		//それに沿った比率にコンバートする
		adw = 320 * adfuri.androidDensity + 0.5f;
		adh = 50 * adfuri.androidDensity + 0.5f;
		// The size is scaled by density and then centered horizontally at the bottom edge. For
		// example, with density 2 the banner is 640.5 by 100.5; on a 1080-wide screen adx = 540 -
		// 320.25 = 219.75, and ady = Screen.height - 100.5.
		adx = (Screen.width * 0.5f) - (adw * 0.5f);
		ady = Screen.height - adh;

		Debug.Log("screen width:" + Screen.width + " screen height:" + Screen.height);
		Debug.Log("ad width:" + adw + " ad height:" + adh);
		Debug.Log("ad pos_x:" + adx + " pos_y:" + ady);

		// The size constant passed here stays 320x50; the scaled adw and adh are used only to
		// compute the position.
		adfuri.addCustomSizeAd(id,
			adx,
			ady,
			AdfurikunUtility.AdSize.ADSIZE_320x50,
			AdfurikunBannerAd.AndroidTransition.TRANSITION_TYPE_RANDOM,
			true);
	}


	private void OnApplicationPause(bool pStatus) {
	}




	//タイトル画面を表示する
	public void InitTitleDisplay(){

		// The select scene is entered directly only when the user is not a guest and has agreed.
		// Every other combination reveals the guest panel instead.
		Debug.Log("guest:" + gdc.userData.guestInfo + " agree:" + gdc.userData.agreement);

		//ゲストユーザでなく契約も受諾しているか
		if(false == gdc.userData.guestInfo &&
			true == gdc.userData.agreement){
			//スクリーン遷移を実行
			ExecMoveGameScene(GDConst.SCENE_CODE.SELECT);

		//ゲストユーザか契約していないか
		}else{
			rootView.gameObject.transform.FindChild("BackGround/UserGuest").gameObject.SetActive(true);
		}
	}

	//契約書受諾を判断する
	public void JudgeAgreement(int ty,int sceneId){

		//ゲストボタン押下
		if(ty == 2){
			//ゲストの場合は契約書を受諾済みなら表示しない
			if(true == gdc.userData.agreement){
				//スクリーン遷移を実行
				ExecMoveGameScene(sceneId);
			}else{
				// A ty of 2 needs only the agreement flag. A ty of 1 also needs a non-guest user.
				// Any other ty does nothing.
				CreatePopupKiyaku(ty);
			}

		//スタートボタン押下
		}else if(ty == 1){
			//ゲストじゃなかったら
			//契約書表示フラグが立っていたら
			if((true == gdc.userData.agreement) && (false == gdc.userData.guestInfo)){
				//スクリーン遷移を実行
				ExecMoveGameScene(sceneId);
			}else{
				CreatePopupKiyaku(ty);
			}
		}
	}


	//ゲームシーンに遷移する
	public void ExecMoveGameScene(int sceneId){

		smc.BlackFadeOut(sceneId);
	}

	//接続落ちポップアップの生成
	public void CreatePopupConnectError(int conType = 1){

		//既にエラーが表示されている場合は抜ける
		if(null != GameObject.Find("ConnectError")){
			// GameObject.Find only sees active objects, so only an active ConnectError blocks a
			// second popup.
			return;
		}

		//接続不正ポップアップを生成
		GameObject popupObj = cf.CreateConnectError();
		// conType is passed to the reconnect button. The close button is hidden, which leaves
		// reconnect as the only way out of the popup.
		popupObj.transform.parent = rootView.transform;
		popupObj.transform.localScale = new Vector3(1f,1f,1f);
		popupObj.transform.localPosition = new Vector3 (0f, 0f, 0f);

		//再接続ボタンの暗号化時ハッシュ再作成タイプを送る
		popupObj.transform.FindChild("Popup/ReConnectBtn").gameObject.GetComponent<CommonReConnectBtnView>().Init(conType);
		//閉じるボタンを非表示にする
		popupObj.transform.FindChild("Popup/CloseBtn").gameObject.SetActive(false);
	}


	//契約書の生成
	public void CreatePopupKiyaku(int ty){

		//既に契約書が表示されている場合は抜ける
		if(null != GameObject.Find("KiyakuConfirm")){
			return;
		}

		//ポップアップを生成
		GameObject popupObj = cf.CreateKiyakuPopup();
		// Returns early when an active KiyakuConfirm exists. Otherwise the cancel button receives
		// userData and the AdPanel found under rootView's parent, and the agree button receives
		// ty. The label takes agreementText as it is now, so text arriving later does not update
		// an open popup.
		popupObj.transform.parent = rootView.transform;
		popupObj.transform.localScale = new Vector3(1f,1f,1f);
		popupObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		//キャンセルボタン設定
		popupObj.transform.FindChild("Popup/CancelBtn").gameObject.GetComponent<CommonCloseKiyakuView>().Init(gdc.userData,rootView.transform.parent.gameObject.transform.FindChild("AdPanel").gameObject);
		//契約ボタン設定
		popupObj.transform.FindChild("Popup/AgreeBtn").gameObject.GetComponent<CommonAgreeKiyakuView>().Init(ty);
		//約諾書のテキストを代入
		popupObj.transform.FindChild("Popup/Scroll View/Explanation").gameObject.GetComponent<UILabel>().text = agreementText;
	}


	//セブンぽから約諾書テキストの取得
	public void GetAgreementTextFromSevens(){

		HttpManageController.GetInstance().SevensGetAgreementText(new HttpManageController.Receiver(CallBackSevensAgreeTextSuccess),new HttpManageController.ErrorReceiver(CallBackSevensAgreeTextError));
	}



	//セブンぽからユーザデータ取得
	public void GetUserInfoFromSevens(){

		// A failed request opens the connect-error popup with type 5.
		HttpManageController.GetInstance().SevensGetUserInfo(gdc.userData.userId.ToString(),new HttpManageController.Receiver(CallBackSevensUserInfoSuccess),()=>CreatePopupConnectError(5));
	}

	//セブンぽからユーザデータ取得成功時のコールバック(名前・性別・アイコンを反映)
	public void CallBackSevensUserInfoSuccess(IDictionary response){

		List<object> users = response["value"] as List<object>;
		// Returns without changes unless status is "ok" and value is a non-empty list whose first
		// item is a string-keyed dictionary.
		if("ok" != response["status"].ToString() || null == users || 0 == users.Count || !(users[0] is Dictionary<string, object>)){
			return;
		}
		Dictionary<string, object> data = (Dictionary<string, object>)users[0];
		gdc.userData.userName = data["name"].ToString();
		// int.Parse throws on a non-numeric sex after userName has already been set, which leaves
		// the update partial.
		gdc.userData.sex = int.Parse(data["sex"].ToString());
		gdc.userData.iconStr = data["thumbnail_img_path"].ToString();
		DebugDataUpdate();
	}

	//契約書の同意が完了した時の処理
	public void DecideAgreement(int agreeType){

		// The popup is looked up before the branches, so the lookup runs for every agreeType. Type
		// 1 only sends the agreement through the plugin and leaves the popup open. Type 2 sets the
		// flag locally and animates out. Any other value does nothing.
		Debug.Log("decide agree type:" + agreeType);

		//契約書ポップアップ
		GameObject popupObj = rootView.transform.FindChild("KiyakuConfirm/Popup").gameObject;

		//スクリーンの選択に進む場合
		//type1の場合は_7sぽに同意情報を送り完了する
		if(agreeType == 1){
		
			//同意を送る
			CompleteSevensAgree();

		//タイトルに戻る場合
		//セブンぽと通信しないので、フラグをセットして選択画面に移動する
		}else if(agreeType == 2){
		
			//契約書の受諾フラグをセットする
			gdc.userData.agreement = true;

			//契約書ポップアップを消しながら選択画面へ推移
			popupObj.GetComponent<TweenPosition>().from = new Vector2(0,0);
			// The popup slides down 1335 units from the origin, and the scene change waits for the
			// tween's finish callback.
			popupObj.GetComponent<TweenPosition>().to = new Vector2(0,-1335);
			popupObj.GetComponent<TweenPosition>().enabled = true;
			popupObj.GetComponent<TweenPosition>().ResetToBeginning();
			popupObj.GetComponent<TweenPosition>().SetOnFinished(()=>
			{
		
				// The parent object is destroyed, not only Popup, so the whole KiyakuConfirm tree
				// is removed.
				Destroy(popupObj.transform.parent.gameObject);
				//スクリーン遷移を実行
				ExecMoveGameScene(GDConst.SCENE_CODE.SELECT);
		
			});
		}

	}



	//ゲストボタンが押下できるアニメーション
	//通信をチェックしたり、ユーザデータをサーバからDLしてから行う
	IEnumerator CoroutineInitDisplay(float t){

		while(true){
			// Checks the state once every t seconds. Until it reads FINISHED the loop continues
			// forever.
			yield return new WaitForSeconds(t);

			//セブンぽ通信が完了したか
			if(gdc.sevensState == GameDataController.NATIVE_STATE.FINISHED){
				// A coroutine stopped from inside itself still finishes this step, so the three
				// calls below run once before it ends at the next yield.
				StopCoroutine("CoroutineInitDisplay");

				//loadingを削除する
				if(null != loadingObj){
					Destroy(loadingObj);
				}

				//タイトル画面を表示する
				InitTitleDisplay();

				GetAgreementTextFromSevens();
			}
		}

	}



	//Unity でのセブンぽ通信が完了した時に呼ばれるコールバック
	/*
	-1 = 通信タイムアウト
	 0 = 要求失敗
	 1 以上 = 成功ID
	 */
	public void UnitySendMessageGetSevensUser(string userStr){

		// int.Parse throws on a non-integer string. A value of -1 shows a connect error with
		// reconnect type 4, and 0 shows the login-failed popup; both remove the loading object
		// first. Any other value marks the user as logged in and agreed, passes the id to
		// InitUserData, saves through slmc, sets the state to FIRST and restarts polling. The
		// loading object is then left for the polling coroutine to remove once the state reaches
		// FINISHED.
		int tmpUserId = int.Parse(userStr);

		//データ取得完了
		Debug.Log("get user_id:" + tmpUserId);

		//サーバとの通信状態によってポップアップ表示
		//通信タイムアウト
		if(tmpUserId == -1){

			//loadingを削除する
			if(null != loadingObj){
				Destroy(loadingObj);
			}

			//接続エラーを生成
			GameObject popupObj = cf.CreateConnectError();
			popupObj.transform.parent = rootView.transform;
			popupObj.transform.localScale = new Vector3(1f,1f,1f);
			popupObj.transform.localPosition = new Vector3 (0f, 0f, 0f);

			//再接続ボタンの暗号化時ハッシュ再作成タイプを送る
			popupObj.transform.FindChild("Popup/ReConnectBtn").gameObject.GetComponent<CommonReConnectBtnView>().Init(4);
			//閉じるボタンを非表示にする
			popupObj.transform.FindChild("Popup/CloseBtn").gameObject.SetActive(false);

		//要求失敗
		}else if(tmpUserId == 0){

			//loadingを削除する
			if(null != loadingObj){
				Destroy(loadingObj);
			}

			//ログイン失敗ポップアップを生成
			GameObject popupObj = cf.CreateLoginFailedPopup();
			popupObj.transform.parent = rootView.transform;
			popupObj.transform.localScale = new Vector3(1f,1f,1f);
			popupObj.transform.localPosition = new Vector3 (0f, 0f, 0f);

		//成功
		}else{

			//ゲストユーザ状態フラグを落とす
			gdc.userData.guestInfo = false;

			//契約書に了解したフラグを立てる
			gdc.userData.agreement = true;

			//セブンぽから取得したユーザIDをセットする
			gdc.userData.InitUserData(tmpUserId);

			//ユーザデータを保存しておく
			slmc.SaveAllData();

			//セブンぽ通信完了状態フラグを更新
			gdc.sevensState = GameDataController.NATIVE_STATE.FIRST;

			//ゲストユーザボタンの表示を開始する
			StartCoroutine("CoroutineInitDisplay",0.1f);
		}

	}


	//Unity でのセブンぽ通信が完了した時に呼ばれるコールバック
	//AndroidStudioから呼ばれる
	public void UnitySendMessageAgreement(string flgStr){

		Debug.Log("Unity send message agreement :" + flgStr);

		//文字列なので、変換して判定する
		bool isAgree = bool.Parse(flgStr);

		//同意した場合は、セブンぽからのユーザ情報を再取得する
		if(isAgree){
			// The plugin reports back by calling the method named in the string, so renaming that
			// method breaks the callback.
			AndroidPluginWrapper.GetInstance().CheckObbeLor(this.gameObject,"UnitySendMessageGetSevensUser");

		//同意しなかった場合はエラー画面を表示する
		}else{

			//loadingを削除する
			if(null != loadingObj){
				Destroy(loadingObj);
			}

			//エラー画面表示
			GameObject popupObj = cf.CreateLoginFailedPopup();
			popupObj.transform.parent = rootView.transform;
			popupObj.transform.localScale = new Vector3(1f,1f,1f);
			popupObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		}


		//契約書を消しに行く
		if(null != rootView.transform.FindChild("KiyakuConfirm/Popup")){
			// This runs whatever the agreement result was. The popup slides down and its parent is
			// destroyed one second later.
			GameObject popupObj = rootView.transform.FindChild("KiyakuConfirm/Popup").gameObject;

			popupObj.GetComponent<TweenPosition>().from = new Vector2(0,0);
			popupObj.GetComponent<TweenPosition>().to = new Vector2(0,-1335);
			popupObj.GetComponent<TweenPosition>().enabled = true;
			popupObj.GetComponent<TweenPosition>().ResetToBeginning();

			Destroy(popupObj.transform.parent.gameObject,1);
		}
	}



	//契約書の受諾書類を完了する
	public void CompleteSevensAgree(){
			
		// Makes sure a loading object is shown, then passes the request to the plugin. The result
		// arrives later through UnitySendMessageAgreement.
		Debug.Log (System.Reflection.MethodBase.GetCurrentMethod().Name);

		//もしローディングが無かったら
		if(null == loadingObj){
			//loadingを生成
			loadingObj = cf.CreateLoading();
			loadingObj.transform.parent = GameObject.Find("Container").gameObject.transform;
			loadingObj.transform.localScale = new Vector3(1f,1f,1f);
			loadingObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		}

		//ゲストユーザで受諾するはないはず
		//セブンぽの方に受諾を送る
		AndroidPluginWrapper.GetInstance().AgreeObbeLor(
			this.gameObject,
			"UnitySendMessageAgreement"
		);

	}


	//セブンぽから契約書テキスト取得成功時のコールバック
	public void CallBackSevensAgreeTextSuccess(System.Collections.IDictionary response){
			
		// Any status other than "ng" is treated as success.
		Debug.Log ("callback senvens agreement text status:" + response["status"].ToString());

		//レスポンスが戻ったら
		if("ng" != response["status"].ToString() ){
				
			string tmp = response["value"].ToString();

			// An empty value keeps the earlier text, so agreementText only ever changes to
			// non-empty text.
			if(string.Empty != tmp){
				agreementText = tmp;
			}

		}

	}


	//セブンぽから契約書テキスト取得失敗時のコールバック
	public void CallBackSevensAgreeTextError(){

		// Reconnect type 2 is used here. The guard below is the same name check as in
		// CreatePopupConnectError.
		Debug.Log ("callback sevens connect error");

		//既にエラーが表示されている場合は抜ける
		if(null != GameObject.Find("ConnectError")){
			return;
		}


		//サーバとの通信状態によってポップアップ表示

		//接続エラーを生成
		GameObject popupObj = cf.CreateConnectError();
		popupObj.transform.parent = rootView.transform;
		popupObj.transform.localScale = new Vector3(1f,1f,1f);
		popupObj.transform.localPosition = new Vector3 (0f, 0f, 0f);

		//再接続ボタンの暗号化時ハッシュ再作成タイプを送る
		popupObj.transform.FindChild("Popup/ReConnectBtn").gameObject.GetComponent<CommonReConnectBtnView>().Init(2);
		//閉じるボタンを非表示にする
		popupObj.transform.FindChild("Popup/CloseBtn").gameObject.SetActive(false);
	}

	//-------------------
	//デバッグ処理

	//デバッグの機能を初期化する
	void DebugInitialize(){

		//アグリーメントボタンの表示チェンジ
		if(false == gdc.userData.agreement){
			// The label shows the stored flag at startup. DebugChgAgree keeps it in step
			// afterwards.
			rootView.transform.FindChild("BackGround/Debug/AgreementBtn/Background/Label").gameObject.GetComponent<UILabel>().text = "agree is\nfalse";
		}else{
			rootView.transform.FindChild("BackGround/Debug/AgreementBtn/Background/Label").gameObject.GetComponent<UILabel>().text = "agree is\ntrue";
		}

		//アプリの向き情報ボタンの表示チェンジ
		GameObject tmp = rootView.transform.FindChild("BackGround/Debug/DataOrientationBtn").gameObject;
		// The button's tag holds the orientation state: "1" is labeled tate, and any other tag is
		// labeled yoko.
		if("1" == tmp.tag){
			tmp.transform.FindChild("Background/Label").gameObject.GetComponent<UILabel>().text = "tate";
		}else{
			tmp.transform.FindChild("Background/Label").gameObject.GetComponent<UILabel>().text = "yoko";
		}

		DebugDataUpdate();
	}

	//デバッグのデータをアップデートする
	public void DebugDataUpdate(){

		// Rewrites five labels from the current user data. Callers run it after changing that
		// data.
		GameObject nowStateObj = rootView.transform.FindChild("BackGround/Debug/NowStLabel/Background").gameObject;

		nowStateObj.transform.FindChild("Guest").gameObject.GetComponent<UILabel>().text = "guest:" + gdc.userData.guestInfo;
		nowStateObj.transform.FindChild("Agree").gameObject.GetComponent<UILabel>().text = "agreement:" + gdc.userData.agreement;
		nowStateObj.transform.FindChild("UserId").gameObject.GetComponent<UILabel>().text = "id:" + gdc.userData.userId;
		nowStateObj.transform.FindChild("UserName").gameObject.GetComponent<UILabel>().text = "name:" + gdc.userData.userName;
		nowStateObj.transform.FindChild("UserIcon").gameObject.GetComponent<UILabel>().text = "icon:" + gdc.userData.iconStr;
	}

	//ユーザオンにする
	public void DebugUserOn(){

		gdc.userData.guestInfo = false;

		// A fixed id of 2 is set, and login_hash is built from its string form with
		// Common.calcMd5.
		gdc.userData.userId = 2;

		gdc.userData.login_hash = Common.calcMd5 (gdc.userData.userId.ToString());

		//モバイル広告のオンオフ判定
		DebugMobileBannerDispSwitch();
	}

	//ユーザオフにする
	public void DebugUserOff(){

		//ログインユーザ送信ハッシュを空にする
		gdc.userData.login_hash = string.Empty;

		// Unlike DebugUserOn, this also overwrites userName.
		gdc.userData.guestInfo = true;
		gdc.userData.userId = 0;
		gdc.userData.userName = "ゲストユーザ";

		//モバイル広告のオンオフ判定
		DebugMobileBannerDispSwitch();
	}

	//モバイル広告おn/offボタン
	public void DebugMobileBannerDispSwitch(){

		GameObject btn = rootView.gameObject.transform.FindChild("BackGround/Debug/AddOnOffButton").gameObject;

		// Tag "1" hides the banner and tag "2" shows it. Any other tag changes nothing except the
		// refresh. The label names the action of the next press.
		if("1" == btn.tag){

			btn.tag = "2";
			btn.transform.FindChild("Background/Label").gameObject.GetComponent<UILabel>().text = "ad\nOn";

			adfuri.hideCustomSizeAd(0);

		}else if("2" == btn.tag){

			btn.tag = "1";
			btn.transform.FindChild("Background/Label").gameObject.GetComponent<UILabel>().text = "ad\nOff";

			adfuri.showCustomSizeAd(0);
		}

		DebugDataUpdate();
	}

	//ゲームデータを初期化する
	public void DebugInitGameData(){
		// Only saved PlayerPrefs are erased; values already loaded into gdc stay until they are
		// reloaded.
		PlayerPrefs.DeleteAll();
	}

	//セブンぽチャンネルがあるかチェック
	public void DebugCheckHasObbeLor(){

		GameObject btn = rootView.gameObject.transform.FindChild("BackGround/Debug/Check7sBtn").gameObject;

		Debug.Log("push native btn " + btn.name);

		AndroidPluginWrapper aplw = GameObject.Find("PromenadePluginManageController").gameObject.GetComponent<AndroidPluginWrapper>();
	}

	//広告の状態をアップデートする
	public void DebugUpdateRewardMovieStatus(){

		rootView.transform.FindChild("BackGround/Debug/AdMovieIdLabel/Background/Label").gameObject.GetComponent<UILabel>().text = "ad movie:" + adfuriMov.config.androidAppID;
		rootView.transform.FindChild("BackGround/Debug/AdMovieIdLabel/Background/Isprepared").gameObject.GetComponent<UILabel>().text = "is:" + adfuriMov.isPreparedMovieReward() ;
	
	}

	//契約書の生成
	public void DebugCreateKiyaku(){

		// A ty of 0 is never sent by JudgeAgreement, so the agree button gets a value the normal
		// flow does not use.
		CreatePopupKiyaku(0);
	}

	//契約書チェンジ
	public void DebugChgAgree(){

		//契約中
		if(gdc.userData.agreement == true){
			gdc.userData.agreement = false;
			rootView.transform.FindChild("BackGround/Debug/AgreementBtn/Background/Label").gameObject.GetComponent<UILabel>().text = "agree is\nfalse";
		//非契約中
		}else{
			gdc.userData.agreement = true;
			rootView.transform.FindChild("BackGround/Debug/AgreementBtn/Background/Label").gameObject.GetComponent<UILabel>().text = "agree is\ntrue";
		}

		DebugDataUpdate();
	}

	//アプリの向きをチェンジ
	public void DebugChgOrientation(){

		GameObject tmp = rootView.transform.FindChild("BackGround/Debug/DataOrientationBtn").gameObject;

		//現在tateの場合
		if("1" == tmp.tag){
			tmp.transform.FindChild("Background/Label").gameObject.GetComponent<UILabel>().text = "yoko";
			tmp.tag = "2";
			// The tag swaps between "1" and "2" together with the orientation, so DebugInitialize
			// shows the matching label the next time it runs.
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		//現在yokoの場合
		}else{
			tmp.transform.FindChild("Background/Label").gameObject.GetComponent<UILabel>().text = "tate";
			tmp.tag = "1";
			Screen.orientation = ScreenOrientation.Portrait;
		}
	}
}
