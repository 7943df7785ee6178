/*
 * Header bar button: a tap plays the button sound and replays its scale tween; when the tween
 * ends, headerNo is passed to the controller, which maps 1 to 5 to its header actions.
 */
using UnityEngine;

public class SelectHeaderBtnView : MonoBehaviour {
	
	private SelectManageController	_smctl;
	public int headerNo;
	
	// Use this for initialization
	void Start () {
		_smctl = GameObject.Find("SelectManageController").gameObject.GetComponent<SelectManageController>();
		EventDelegate.Set(gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
	}
	
	void OnClick(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn", 0.0f);
		
		gameObject.GetComponent<TweenScale>().enabled = true;
		gameObject.GetComponent<TweenScale>().ResetToBeginning();
	}
	
	public void FinishedCallback(){
		_smctl.ActionHeaderContents(headerNo);
	}
}
