/*
 * A button that replays its scale tween on click and, once the tween finishes, asks the game
 * manager to start the reward ad movie.
 */
using UnityEngine;

public class GameStartMovieBtnView : MonoBehaviour {
	
	private GameManageController _gmctl;

	// Use this for initialization
	void Start () {
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();

		EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
	}

	//ボタン押下した時
	void OnClick() {
		// Enabling and rewinding the tween restarts it from its first frame.
		this.gameObject.GetComponent<TweenScale>().enabled = true;
		this.gameObject.GetComponent<TweenScale>().ResetToBeginning();
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn", 0f);
	}
	
	//アニメーション終了したら動画再生開始
	public void FinishedCallback() {
		_gmctl.StartRewardAdMovie();
	}
}
