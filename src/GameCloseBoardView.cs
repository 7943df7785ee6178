/*
 * A button that passes its closeFlg to the game manager to switch the game display.
 */
using UnityEngine;

public class GameCloseBoardView : MonoBehaviour {

	private GameManageController _gmctl;
	public bool closeFlg;
	public int selMsgNo;

	// Use this for initialization
	void Start () {
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
	}

	// ボタン押下したらゲーム表示を切り替える
	void OnClick() {
		
		_gmctl.SwitchGameDisplay(closeFlg);
	}
}
