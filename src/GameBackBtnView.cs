/*
 * Clicking plays a sound and replays the button's scale tween, and the tween's finish callback
 * then asks the game manager to open the back-to-top popup.
 */
using UnityEngine;

public class GameBackBtnView : MonoBehaviour {
	
	private GameManageController _gmctl;

	// Use this for initialization
	void Start () {
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
		
		EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
	}
	
	//ボタン押下した時
	void OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn", 0f);
		this.gameObject.GetComponent<TweenScale>().enabled = true;
		// Rewinding to the beginning makes every click replay the whole animation.
		this.gameObject.GetComponent<TweenScale>().ResetToBeginning();
	}
	
	//アニメーション終了したら確認ポップアップ表示
	public void FinishedCallback() {
		_gmctl.CreatePopupBackTop();
	}
}
