/*
 * Plays the click sound and restarts the scale tween on each click; the store page opens only from
 * FinishedCallback, so it opens after the press animation ends.
 */
using UnityEngine;

public class SelectInstallBtnView : MonoBehaviour
{
    private void Start()
    {
        EventDelegate.Set(gameObject.GetComponent<TweenScale>().onFinished,new EventDelegate.Callback(FinishedCallback));
    }

    private void OnClick(){
        gameObject.GetComponent<TweenScale>().enabled = true;
		gameObject.GetComponent<TweenScale>().ResetToBeginning();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("commit");

    }

    public void FinishedCallback(){

		Debug.Log("cb installed  " );
		Application.OpenURL ("market://details?id=com.obbelor");
	}
}
