/*
 * Settings popup button: a tap plays the button sound and replays its scale tween, and only when
 * the tween ends does the stored actionId pick what happens.
 */
using UnityEngine;

public class SelectConfigBtnView : MonoBehaviour {
	
	public int actionId;
	public int userId;
	
	private string				_url;
	private string				_ua;
	private string				_appVersion;
	private SelectManageController	_smctl;
	
	// Use this for initialization
	void Start () {
		EventDelegate.Set(gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
		
		_url = "market://details?id=com.example.selectgame";
		_ua = "Android";
		
		_smctl = GameObject.Find("SelectManageController").gameObject.GetComponent<SelectManageController>();
	}
	
	void OnClick(){
		gameObject.GetComponent<TweenScale>().enabled = true;
		gameObject.GetComponent<TweenScale>().ResetToBeginning();
		
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn", 0.0f);
	}
	
	public void FinishedCallback(){
		Debug.Log("action_id:"+actionId);
		// actionId 1 opens the store page held in _url, 2 opens the contact page and 3 returns to
		// the title scene; any other value only logs.
		if(1 == actionId){
			// レビューを促すURL
			Application.OpenURL(_url);
		} else if(2 == actionId){
			// お問い合わせメール
			Application.OpenURL("http://contact.example/contact/");
		} else if(3 == actionId){
			// ユーザーデータを消すボタン
			_smctl.ExecMoveTitleScene();
		}
	}
}
