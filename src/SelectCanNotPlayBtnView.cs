/*
 * Button that, once its press scale animation finishes, asks the scene controller to show the
 * cannot-play popup. A tap plays the button sound and restarts the tween from its beginning.
 */
using UnityEngine;

public class SelectCanNotPlayBtnView : MonoBehaviour {
	
	private SelectManageController	_smctl;
	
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
	
	public void FinishedCallback()
	{
		_smctl.CreateCanNotPlayPopup();
	}
}
