/*
 * A send button: clicking asks the game manager to send the currently selected message.
 */
using UnityEngine;

public class GameSendView : MonoBehaviour {
	private GameManageController _gmctl;

	// Use this for initialization
	void Start () {
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
	}
	
	//ボタン押下した時
	void OnClick() {
		_gmctl.SendSelectMsg();
	}
}
