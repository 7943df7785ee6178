/*
 * Drives the stage-select scene. On start it builds the stage grid from the stage table, plays
 * music, requests member profile data, logs the screen, shows an interstitial ad and puts up a
 * loading overlay. Button views in the scene call back into its public methods, which spawn popups
 * from the attached factory under rootView and either switch scenes or open external pages. Most
 * branches split on the shared guest flag: guests get install prompts, an unranked list and a
 * limited stage range. The factory and rootView must be set in Start before any popup method runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class SelectManageController : CommonController
{
	public GameObject headerPanel;
	public GameObject selectScroll;
	private SelectFactory	sf;
	
	protected override void Awake()
	{
		base.Awake();
		// Caps rendering at 60 frames per second for this scene; it is set in Awake, which runs
		// before Start.
		Application.targetFrameRate = 60;
	}
	
	// Use this for initialization
	void Start ()
	{
		// The factory must be fetched first: InitStageList below and every popup method create
		// their objects through it, and rootView is the parent all popups attach to.
		sf = gameObject.GetComponent<SelectFactory>();
		rootView = GameObject.Find("SceneSelect").gameObject;
		
		// ステージリスト表示
		InitStageList();
		
		// BGM再生
		audioc.PlayBGM("select_stage", 0.9f);
		
		// プレイヤーの詳細情報を取得する
		GetMyDataSevensChannel();
		
		// ログストア
		analytics.LogScreen(
			new AppViewHitBuilder()
	        .SetScreenName("Select Stage"));
		
		// 広告
		adfuri.showIntersAd(this.gameObject, 0);
		
		// プログレス
		loadingObj = cf.CreateLoading();
		// The loading overlay is parented to the Container object at unit scale and origin. Only
		// the two ad callbacks at the end of this class destroy it, so it stays up until the ad
		// closes or reports that it was not shown.
		loadingObj.transform.parent = GameObject.Find("Container").gameObject.transform;
		loadingObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		loadingObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	// セブンズからユーザ情報取得
	private void GetMyDataSevensChannel()
	{
		// 非会員ユーザない場合はスルー
		if(gdc.userData.guestInfo == true){
			// Guests have no member profile to fetch, so no request is sent and the shared user
			// data keeps its current name, sex and icon.
			return;
		}
		// Asynchronous request keyed by the user id as text; the reply arrives in
		// CallBackSevensSetMyData, which overwrites the shared user data.
		HttpManageController.GetInstance().SevensGetUserInfo(gdc.userData.userId.ToString(), CallBackSevensSetMyData, null);
	}
	
	// ランキングリスト生成
	private void CreateRankingList()
	{
		// Builds a new ranking popup under rootView each time the ranking header button is used;
		// it reads only data already held in the shared game data and sends no request.
		GameObject obj = sf.CreateRankingList();
		obj.transform.parent = rootView.transform;
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		// ランキングタイトル設定
		GameObject title = obj.transform.FindChild("Popup/TitleBg/Title").gameObject;
		// Guests and members get different titles; the same guest flag also decides sorting and
		// whether rank labels are filled in below.
		if(true == gdc.userData.guestInfo){
			title.GetComponent<UILabel>().text = "最近のプレイユーザー";
		} else {
			title.GetComponent<UILabel>().text = "ともだちのユーザー";
		}
		
		// 自身のプロフィール情報
		GameObject myProfile = obj.transform.FindChild("Popup/MyProfile").gameObject;
		// The profile view is added at runtime and filled with the shared user data and the
		// cleared-stage count right after being added.
		myProfile.AddComponent<SelectMyProfileView>();
		myProfile.GetComponent<SelectMyProfileView>().userData = gdc.userData;
		myProfile.GetComponent<SelectMyProfileView>().clearCount = gdc.GetStageProgressClearCount();
		
		// ランキングリストに対象プレイヤーを描画
		GameObject grid = obj.transform.FindChild("Popup/RankScroll/Grid").gameObject;
		
		// 会員なら進捗の降順に並べる
		List<ClassOtherUserData> sortedList = new List<ClassOtherUserData>(gdc.rankList);
		if(false == gdc.userData.guestInfo){
			sortedList.Sort((a, b) => b.progress - a.progress);
		}
		
		// ユーザ数取得
		int count = 0;
		// Rank state: count is the rank shown, rankCount is how many users share the current
		// progress, and beforeProgress is the previous user's progress. Ties share a rank and the
		// next rank skips past them: progress 5, 5, 3 gives labels 1, 1 and 3.
		int rankCount = 1;
		int beforeProgress = 0;
		foreach (ClassOtherUserData user in sortedList){
			
			// プレイ進捗とゲストユーザか否かでオブジェクト生成変更
			GameObject profile = sf.CreateRankingProfile(user.progress, gdc.userData.guestInfo);
			profile.transform.parent = grid.transform;
			profile.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			profile.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			
			profile.transform.FindChild("Name").gameObject.GetComponent<UILabel>().text = user.userName;
			
			//性別(1:男、2:女）
			if (user.sex == 1) {
				profile.transform.FindChild("Name").gameObject.GetComponent<UILabel>().color = new Color(0.15f, 0.55f, 1f);
				profile.transform.FindChild("SexIcon").gameObject.GetComponent<UISprite>().spriteName = "icon_man";
				profile.transform.FindChild("SexIcon").gameObject.GetComponent<UISprite>().color = new Color(0.15f, 0.55f, 1f);
			} else if (user.sex == 2) {
				profile.transform.FindChild("Name").gameObject.GetComponent<UILabel>().color = new Color(0.98f, 0.33f, 0.87f);
				profile.transform.FindChild("SexIcon").gameObject.GetComponent<UISprite>().spriteName = "icon_woman";
				profile.transform.FindChild("SexIcon").gameObject.GetComponent<UISprite>().color = new Color(0.98f, 0.33f, 0.87f);
			}
			
			// Zero or negative progress shows a grey not-played label instead of a stage number.
			if(0 < user.progress){
				profile.transform.FindChild("Stage").gameObject.GetComponent<UILabel>().text = "STAGE " + user.progress.ToString();
			} else {
				profile.transform.FindChild("Stage").gameObject.GetComponent<UILabel>().text = "未プレイ";
				profile.transform.FindChild("Stage").gameObject.GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f);
			}
			
			//都道府県
			profile.transform.FindChild("AddressIcon/Label").gameObject.GetComponent<UILabel>().text = user.address;
			
			if(false == gdc.userData.guestInfo){ // 会員情報なら順位を表示
				// If the first users have progress 0, the equal branch runs and count stays 0; the
				// check below lifts it to 1, so all leading zero-progress users show rank 1. For
				// 5, 0, 0 the labels are 1, 2, 2.
				if( beforeProgress == user.progress ){
					rankCount ++;
				}else{
					beforeProgress = user.progress;
					count += rankCount;
					rankCount = 1;
				}
				
				if( count == 0 ){
					count = 1;
				}
				
				// Ranks 1, 2 and 3 get orange, grey and brown tints; every other rank gets blue.
				profile.transform.FindChild("IconRank/Label").gameObject.GetComponent<UILabel>().text = count.ToString()+"位";
				if(count == 1){
					profile.transform.FindChild("IconRank").gameObject.GetComponent<UISprite>().color = new Color(1.0f, 0.7f, 0.0f);
				} else if(count == 2){
					profile.transform.FindChild("IconRank").gameObject.GetComponent<UISprite>().color = new Color(0.67f, 0.67f, 0.67f);
				} else if(count == 3){
					profile.transform.FindChild("IconRank").gameObject.GetComponent<UISprite>().color = new Color(0.51f, 0.3f, 0.0f);
				} else {
					profile.transform.FindChild("IconRank").gameObject.GetComponent<UISprite>().color = new Color(0.33f, 0.52f, 0.89f);
				}
			}
			
			//ここからが画像リソース　リストで表示するバージョンパターン
			Texture2D t1 = null;
			// An icon texture cached in otherTextureList under the user id is shown at 140 by 140;
			// without one, a placeholder sprite from the common atlas is used at the same size.
			// Either way the icon's depth is one above its background so it draws on top.
			if(gdc.otherTextureList.ContainsKey(user.userId)){
				t1 = gdc.otherTextureList[user.userId];
				profile.transform.FindChild("IconBg/Icon").gameObject.AddComponent<UITexture>();
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().mainTexture = t1;
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().depth = profile.transform.FindChild("IconBg").gameObject.GetComponent<UISprite>().depth + 1;
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().width = 140;
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().height = 140;
			} else {
				profile.transform.FindChild("IconBg/Icon").gameObject.AddComponent<UISprite>();
				GameObject prefab = Resources.Load("Atlas/CommonAtlas", typeof(GameObject)) as GameObject;
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().atlas = prefab.GetComponent<UIAtlas>();
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().spriteName = "chara_none";
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().depth = profile.transform.FindChild("IconBg").gameObject.GetComponent<UISprite>().depth + 1;
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().width = 140;
				profile.transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().height = 140;
			}
			
			// Tapping the row sends this user's id to ActionSelectUserData through the added
			// SelectCharaDetailView.
			profile.AddComponent<SelectCharaDetailView>();
			profile.GetComponent<SelectCharaDetailView>().Init(user);
		}
	}
	
	// ステージ選択リスト生成
	private void InitStageList()
	{
		// One cell is created per stage-table row, in table order; the grid is repositioned once
		// after all cells exist, so layout happens in a single pass at the end.
		List<ExcelGameData.StageInfo> stageInfoList = excelc.GetStageList();
		Debug.Log("stage list count:"+stageInfoList.Count);
		
		GameObject grid = selectScroll.transform.FindChild("Grid").gameObject;
		
		// 取得したステージリストを描画
		foreach (ExcelGameData.StageInfo stage in stageInfoList){
			// 基本ステージ情報
			GameObject stageObj = sf.CreateSelectPhone(stage.stageId);
			stageObj.transform.parent = grid.transform;
			stageObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			stageObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			stageObj.transform.FindChild("ProfileBg/Stage").gameObject.GetComponent<UILabel>().text = ("STAGE " + stage.stageId.ToString());
			stageObj.transform.FindChild("ProfileBg/Name").gameObject.GetComponent<UILabel>().text = stage.charaName;
			// Character art comes from a per-stage atlas and a two-digit sprite name: atlasId 2
			// and charaId 7 load Atlas/CharaAtlas_2 and the sprite chara_07.
			GameObject prefab = Resources.Load("Atlas/CharaAtlas_" + stage.atlasId.ToString(), typeof(GameObject)) as GameObject;
			stageObj.transform.FindChild("Panel/CharaSprite").gameObject.GetComponent<UISprite>().atlas = prefab.GetComponent<UIAtlas>();
			stageObj.transform.FindChild("Panel/CharaSprite").gameObject.GetComponent<UISprite>().spriteName = "chara_" + string.Format("{0:D2}", stage.charaId);
			
			// 難易度はテキストで★で表示するようにする
			string star = string.Empty;
			// One star per difficulty point, so difficulty 3 gives three stars and 0 or less
			// leaves the label empty.
			for(int i=0; i<stage.difficulty; i++)
			{
				star += "★";
			}
			stageObj.transform.FindChild("ProfileBg/Difficulty").gameObject.GetComponent<UILabel>().text = star;
			
			// 入り口ルーティン追加
			stageObj.AddComponent<SelectCharaPhoneView>();
			
			// エキスパートクラスタ以降はベースカラー変更
			if((int)GDConst.STAGE_CODE.EXPERT <= stage.stageId ){
				// Stages whose id is at or beyond the EXPERT stage code get a red base colour.
				stageObj.GetComponent<UISprite>().color = new Color(0.78f, 0.0f, 0.05f);
			}
			
			// ステージ到達ユーザかどうかを判定する
			if(true == gdc.userData.progList.ContainsKey(stage.stageId)){
				// A stage key present in progList means the user has reached it, so the cell opens
				// a playable confirm popup; a true value also marks it cleared. Stages absent from
				// progList still open a popup, but with possible set to false.
				stageObj.GetComponent<SelectCharaPhoneView>().Init(stage.stageId, true);
				// クリアステージは表示を変える
				if(true == gdc.userData.progList[stage.stageId]){
					stageObj.transform.FindChild("Panel/Clear").gameObject.SetActive(true);
				}
			} else {
				stageObj.GetComponent<SelectCharaPhoneView>().Init(stage.stageId, false);
			}
			
		}
		
		// セルのリポジションを行い、描画を完了する
		grid.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Handles the profile reply: only a status of ok is read, and value must be a list of
	/// dictionaries with name, sex and thumbnail_img_path keys. Each entry overwrites the shared
	/// user data in turn, so with several entries the last one wins; an entry whose text is False
	/// ends the loop. int.Parse throws if sex is not a whole number.
	/// </summary>
	public void CallBackSevensSetMyData(IDictionary response)
	{
		Debug.Log("callback set sevens my info :" + response["status"].ToString());
		
		if("ok" == response["status"].ToString()){
			var arraylist = response["value"] as List<object>;
			if(null != arraylist)
			{
				foreach (object o in arraylist)
				{
					Dictionary<string, object> data = o as Dictionary<string, object>;
					if(o.ToString() == "False"){
						break;
					}
					
					gdc.userData.userName = data["name"].ToString();
					gdc.userData.sex = int.Parse( data["sex"].ToString() );
					gdc.userData.iconStr = data["thumbnail_img_path"].ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Guests get the failed variant of the detail popup with no user data filled in; members get
	/// the success variant with name, address and icon. A null texture falls back to the
	/// placeholder sprite at 100 by 100, while a given texture is placed without changing its size.
	/// </summary>
	public void CreateUserDetailPopup(ClassOtherUserData otherUser, Texture2D t2d)
	{
		
		if(true == gdc.userData.guestInfo)
		{
			GameObject popup = sf.CreateRankingProfileDetail("PopupRankDetailFailed");
			popup.transform.parent = rootView.transform;
			popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		} else {
			GameObject popup = sf.CreateRankingProfileDetail("PopupRankDetailSuccess");
			popup.transform.parent = rootView.transform;
			popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			
			if(null != t2d )
			{
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.AddComponent<UITexture>();
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UITexture>().mainTexture = t2d;
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UITexture>().depth = popup.transform.FindChild("Popup/IconBg").gameObject.GetComponent<UISprite>().depth + 1;
			} else {
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.AddComponent<UISprite>();
				GameObject prefab = Resources.Load("Atlas/CommonAtlas", typeof(GameObject)) as GameObject;
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UISprite>().atlas = prefab.GetComponent<UIAtlas>();
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UISprite>().spriteName = "chara_none";
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UISprite>().depth = popup.transform.FindChild("Popup/IconBg").gameObject.GetComponent<UISprite>().depth + 1;
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UISprite>().width = 100;
				popup.transform.FindChild("Popup/IconBg/Icon").gameObject.GetComponent<UISprite>().height = 100;
			}
			
			popup.transform.FindChild("Popup/Name").gameObject.GetComponent<UILabel>().text = otherUser.userName;
			popup.transform.FindChild("Popup/AddressIcon/Address").gameObject.GetComponent<UILabel>().text = otherUser.address;
		}
	}
	
	/// <summary>
	/// Guests only see the install prompt. For members the native plugin shows the user's detail
	/// and later calls UnitySendMessageSelectUser on this object by name, so that method's name
	/// must match the string passed here.
	/// </summary>
	public void ActionSelectUserData(int userId)
	{
		Debug.Log( MethodBase.GetCurrentMethod().Name +" user_id:"+ userId );
		
		// ゲストユーザの時は、ランキング詳細を変更
		if(true == gdc.userData.guestInfo)
		{
			GameObject popup = sf.CreateInstallConfirmPopup();
			popup.transform.parent = rootView.transform;
			popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			return;
		}
		
		AndroidPluginWrapper.GetInstance().DispUserDetailSevensChannel(userId, this.gameObject, "UnitySendMessageSelectUser");
		
	}
	
	/// <summary>
	/// A stage id missing from the stage table does nothing. Guests asking for a stage above 3 get
	/// a download prompt, and the button opens the store page instead of starting the game.
	/// Otherwise difficulty shows as stars, difficulty 2 giving Lv ★★, and the button is armed for
	/// the stage only when possible is true.
	/// </summary>
	public void CreateCharaConfirmPopup(int stageId, bool possible){
		
		// 指定したステージ番号から、説明テキスト・ステージ難易度・クリア状況を確認する
		ExcelGameData.StageInfo stageInfo = excelc.GetStageInfoByStageId(stageId);
		
		// stageInfoが見つからなければ、抜ける
		if(null == stageInfo){
			return;
		}
		
		GameObject popup = sf.CreateSelectConfirmPopup();
		popup.transform.parent = rootView.transform;
		popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		popup.transform.FindChild("Popup/Scroll View/Explanation").gameObject.GetComponent<UILabel>().text = stageInfo.explanation;
		// The icon sprite name uses the two-digit character id, so charaId 5 gives chara_icon_05.
		popup.transform.FindChild("Popup/Chara").gameObject.GetComponent<UISprite>().spriteName = "chara_icon_" + stageInfo.charaId.ToString("D2");
		
		if(true == gdc.userData.guestInfo && 3 < stageId){
			popup.transform.FindChild("Popup/ReturnBtn/Label").gameObject.GetComponent<UILabel>().text = "今すぐダウンロード（無料）";
			popup.transform.FindChild("Popup/Explanation").gameObject.GetComponent<UILabel>().text = "このステージをプレイするには\nセブンズチャネルをDLしてください";
			popup.transform.FindChild("Popup/ReturnBtn").gameObject.GetComponent<SelectGoGameBtnView>().permitSelectFlg = false;
		} else {
			string star = "Lv ";
			for(int i=0; i<stageInfo.difficulty; i++)
			{
				star += "★";
			}
			popup.transform.FindChild("Popup/Explanation").gameObject.GetComponent<UILabel>().text = star;
			popup.transform.FindChild("Popup/Explanation").gameObject.GetComponent<UILabel>().fontSize = 50;
			
			
			// プレイが可能な場合には、プレイボタンを描画する
			// プレイ可能であればプレイ可能なステージへのボタンに割り当て
			if(possible){
				popup.transform.FindChild("Popup/ReturnBtn").gameObject.GetComponent<SelectGoGameBtnView>().stageId = stageId;
				popup.transform.FindChild("Popup/ReturnBtn").gameObject.GetComponent<SelectGoGameBtnView>().permitSelectFlg = true;
			} else {
				// For a stage not yet reached, the button is greyed and its game-start view is
				// swapped for SelectCanNotPlayBtnView, so a tap opens the cannot-play popup
				// instead. Destroy takes effect only after the current update, so both views
				// briefly exist together.
				popup.transform.FindChild("Popup/ReturnBtn/Gray").gameObject.SetActive(true);
				Destroy(popup.transform.FindChild("Popup/ReturnBtn").gameObject.GetComponent<SelectGoGameBtnView>());
				popup.transform.FindChild("Popup/ReturnBtn").gameObject.AddComponent<SelectCanNotPlayBtnView>();
			}
		}
	}
	
	public void CreateCanNotPlayPopup()
	{
		// Reached from SelectCanNotPlayBtnView after its press animation; it only adds the popup
		// under rootView.
		GameObject popup = sf.CreateCanNotPlayPopup();
		popup.transform.parent = rootView.transform;
		popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	
	public void ExecMoveGameScene(int sId)
	{
		Debug.Log("go game stage :"+sId);
		// Starts the black fade toward the main scene and records the chosen stage in
		// etcData.selStage.
		smc.BlackFadeOut(GDConst.SCENE_CODE.MAIN);
		gdc.etcData.selStage = sId;
	}
	
	public void ExecMoveTitleScene()
	{
		smc.BlackFadeOut(GDConst.SCENE_CODE.TITLE);
	}
	
	public void ActionHeaderContents(int headerNo)
	{
		// Dispatches header buttons 1 to 5: ranking, share text, the member app page or an install
		// prompt, help, and settings; any other number does nothing.
		switch(headerNo){
			case 1: // ランキング
				CreateRankingList();
				break;
			case 2: // シェア
				// twitterオブジェクト作る
				string sentence = string.Empty;
				sentence = "『俺氏、パチンコに行く。』新生パチゲー誕生！\n【iOS】https://app.example/ios\n【And】https://app.example/android";
				SocialConnector.Share(sentence);
				break;
			case 3: // セブンズ
				if(true == gdc.userData.guestInfo){
					GameObject popup = sf.CreateInstallConfirmPopup();
					popup.transform.parent = rootView.transform;
					popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				} else {
					Application.OpenURL("market://details?id=com.sevenschannel");
				}
				break;
			case 4: // ヘルプ
				GameObject helpPopup = sf.CreateHelpPopup();
				helpPopup.transform.parent = rootView.transform;
				helpPopup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				helpPopup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				TweenScale helpScale = helpPopup.transform.FindChild("Popup").gameObject.GetComponent<TweenScale>();
				// The help scroll view is shown only once the popup's scale tween finishes,
				// through DispHelpScroll.
				EventDelegate.Add(helpScale.onFinished, DispHelpScroll);
				break;
			case 5: // 各種設定
				GameObject configPopup = sf.CreateConfigPopup();
				configPopup.transform.parent = rootView.transform;
				configPopup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				configPopup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				// The review and mail buttons get SelectConfigBtnView actions 1 and 2. The back
				// button, action 3 leading to the title scene, is active only for guests; for
				// members it is hidden and the popup background shrinks by 100 to close the gap.
				configPopup.transform.FindChild("Popup/ReviewBtn").gameObject.AddComponent<SelectConfigBtnView>();
				configPopup.transform.FindChild("Popup/MailBtn").gameObject.AddComponent<SelectConfigBtnView>();
				if(true == gdc.userData.guestInfo){
					configPopup.transform.FindChild("Popup/BackBtn").gameObject.AddComponent<SelectConfigBtnView>();
					configPopup.transform.FindChild("Popup/BackBtn").gameObject.GetComponent<SelectConfigBtnView>().actionId = 3;
				} else {
					configPopup.transform.FindChild("Popup/BackBtn").gameObject.SetActive(false);
					configPopup.transform.FindChild("Popup").gameObject.GetComponent<UISprite>().height -= 100;
				}
				
				configPopup.transform.FindChild("Popup/ReviewBtn").gameObject.GetComponent<SelectConfigBtnView>().actionId = 1;
				configPopup.transform.FindChild("Popup/MailBtn").gameObject.GetComponent<SelectConfigBtnView>().actionId = 2;
				configPopup.transform.FindChild("Popup/MailBtn").gameObject.GetComponent<SelectConfigBtnView>().userId = gdc.userData.userId;
				
				// ポップアップが開いた時に表示する情報取得
				configPopup.transform.FindChild("Popup/BgmTitle/Slider").gameObject.GetComponent<UISlider>().value = gdc.etcData.volBgm;
				configPopup.transform.FindChild("Popup/SeTitle/Slider").gameObject.GetComponent<UISlider>().value = gdc.etcData.volSe;
				
				// Both sliders share one handler, which rereads both values on any change.
				EventDelegate.Add(configPopup.transform.FindChild("Popup/BgmTitle/Slider").gameObject.GetComponent<UISlider>().onChange, ChangeAudioVolume);
				EventDelegate.Add(configPopup.transform.FindChild("Popup/SeTitle/Slider").gameObject.GetComponent<UISlider>().onChange, ChangeAudioVolume);
				break;
		}
	}
	
	public void DispHelpScroll()
	{
		// Finds the help popup by object name, so this works only while an object named PopupHelp
		// exists.
		GameObject.Find("PopupHelp").gameObject.transform.FindChild("Popup/Scroll View").gameObject.SetActive(true);
	}
	
	public void ChangeAudioVolume()
	{
		// Looks up the settings popup at the child path PopupConfig/Popup under rootView, then
		// saves both slider values to shared data and applies them to the audio controller
		// together.
		GameObject popupConfigObj = rootView.transform.FindChild("PopupConfig/Popup").gameObject;
		float valBgm = popupConfigObj.transform.FindChild("BgmTitle/Slider").gameObject.GetComponent<UISlider>().value;
		float valSe = popupConfigObj.transform.FindChild("SeTitle/Slider").gameObject.GetComponent<UISlider>().value;
		
		gdc.etcData.volBgm = valBgm;
		gdc.etcData.volSe = valSe;
		
		audioc.ChangeVolume(valBgm, valSe);
	}
	
	public void UnitySendMessageSelectUser(string response)
	{
		// bool.Parse accepts only true or false in any letter case and throws on other text. True
		// draws nothing here; false shows the install prompt.
		bool isSmrt = bool.Parse(response);
		Debug.Log("get result"+isSmrt);
		
		if(true == isSmrt)
		{
			// スマートフォン対応機種は以下の描写は行わない
		} else {
			GameObject popup = sf.CreateInstallConfirmPopup();
			popup.transform.parent = rootView.transform;
			popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}
	
	/// <summary>
	/// Both ad callbacks remove the loading overlay created in Start, whether the interstitial was
	/// closed or never shown; the null check makes a repeated call harmless.
	/// </summary>
	private void AdfurikunIntersAdClose(int index)
	{
		Debug.Log("call back inter S close");
		if(null != loadingObj){
			Destroy(loadingObj);
		}
	}
	
	private void AdfurikunIntersAdNotDisplayed(int index)
	{
		Debug.Log("call back no disp");
		if(null != loadingObj){
			Destroy(loadingObj);
		}
	}
	
	public void DebugGuestUserBtn()
	{
		// Turns the current user into a guest with id 0, a fixed name and an empty icon, then
		// returns to the title scene, so later screens take the guest branches.
		gdc.userData.userId = 0;
		gdc.userData.userName = "ゲストユーザ";
		gdc.userData.guestInfo = true;
		gdc.userData.iconStr = string.Empty;
		
		ExecMoveTitleScene();
	}
	
	public void DebugMoveNativeScene()
	{
		// Loads the scene named TestNative directly, without the black fade used by the other
		// scene changes.
		Application.LoadLevel("TestNative");
	}
}
