/*
 * Confirms going back: a click plays the commit sound and replays the scale tween, whose finish
 * callback has the game manager return to the select scene.
 */
using UnityEngine;

public class GameBackCommitBtnView : MonoBehaviour {

	private GameManageController _gmctl;
	
	// Use this for initialization
	void Start () {
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
		
		// Set replaces any earlier onFinished handlers with this one.
		EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
	}
	
	//ボタン押下した時
	void OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("commit", 0f);
		this.gameObject.GetComponent<TweenScale>().enabled = true;
		this.gameObject.GetComponent<TweenScale>().ResetToBeginning();
	}
	
	//アニメーション終了したらシーン遷移
	public void FinishedCallback() {
		_gmctl.BackSelectScene();
	}
}
