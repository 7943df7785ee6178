/*
 * Ranking row handler: Init stores a user, and a tap passes that user's id to the scene
 * controller, so Init must run before any tap.
 */
using UnityEngine;

public class SelectCharaDetailView : MonoBehaviour {
	
	private SelectManageController	_smctl;
	private ClassOtherUserData		_userInfo;
	
	// Use this for initialization
	void Start () {
		_smctl = GameObject.Find("SelectManageController").gameObject.GetComponent<SelectManageController>();
	}
	
	void OnClick(){
		_smctl.ActionSelectUserData(_userInfo.userId);
	}
	
	public void Init(ClassOtherUserData uInfo){
		_userInfo = uInfo;
	}
}
