/*
 * Play button in the stage confirm popup: a tap plays the commit sound and replays its scale
 * tween. When the tween ends it starts the stored stage, or opens the store page when
 * permitSelectFlg is false.
 */
using UnityEngine;

public class SelectGoGameBtnView : MonoBehaviour {
	
	private SelectManageController	_smctl;
	public int stageId;
	public bool permitSelectFlg;
	
	// Use this for initialization
	void Start () {
		_smctl = GameObject.Find("SelectManageController").gameObject.GetComponent<SelectManageController>();
		EventDelegate.Set(gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
	}
	
	void OnClick(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("commit", 0.0f);
		
		gameObject.GetComponent<TweenScale>().enabled = true;
		gameObject.GetComponent<TweenScale>().ResetToBeginning();
	}
	
	public void FinishedCallback()
	{
		if(true == permitSelectFlg){
			_smctl.ExecMoveGameScene(stageId);
		} else {
			Application.OpenURL("market://details?id=com.sevenschannel");
		}
	}
}
