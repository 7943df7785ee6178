/*
 * A message button in the scroll list: a click asks the scroll controller to center it, and a
 * double click sends the selected message.
 */
using UnityEngine;

public class GameCenterAdjustView : MonoBehaviour {
	private GameScrollMsgController _gsmctl;
	private GameManageController _gmctl;
	public int msgno;
	/// <summary>
	/// Set to false once the message is used, after which centering skips it.
	/// </summary>
	public bool isValid;

	// Use this for initialization
	void Start () {
		_gsmctl = GameObject.Find("GameScrollMsgController").gameObject.GetComponent<GameScrollMsgController>();
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
	}

	//クリックしたらセンターをフォーカスに持ってくる
	void OnClick() {
		_gsmctl.AdjustCenterOn(this.gameObject);
	}
	
	//ダブルクリックした時
	void OnDoubleClick() {
		UnityEngine.Debug.Log("double click:" + gameObject.name);
		_gmctl.SendSelectMsg();
	}
}
