/*
 * Start button for the title screen. A click plays a sound and restarts the scale tween, and when
 * the tween finishes the button's tag, parsed as an int, goes to JudgeAgreement with the select
 * scene.
 */
using UnityEngine;

public class TitleStartBtnView : MonoBehaviour
{

	TitleManageController _titlemc;

	private void Start ()
	{
		EventDelegate.Set(gameObject.GetComponent<TweenScale>().onFinished,new EventDelegate.Callback(FinishedCallback));
		_titlemc = GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>();
	}
	
	private void OnClick(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn");

		gameObject.GetComponent<TweenScale>().enabled = true;
		gameObject.GetComponent<TweenScale>().ResetToBeginning();
	}

	public void FinishedCallback(){

		// The tag has to be a number that JudgeAgreement handles, 1 or 2; int.Parse throws on a
		// non-numeric tag.
		_titlemc.JudgeAgreement(int.Parse(gameObject.tag),GDConst.SCENE_CODE.SELECT);
	}
}
