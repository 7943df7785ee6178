/*
 * When the scale tween finishes, the life icon is greyed out and the tween is rewound to its
 * start.
 */
using UnityEngine;

public class GameLifeView : MonoBehaviour {

	// Use this for initialization
	void Start () {
		EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
	}
	
	public void FinishedCallback() {
		GetComponent<UISprite>().color = new Color(0.33f,0.33f,0.33f);
		this.gameObject.GetComponent<TweenScale>().ResetToBeginning();
	}
}
