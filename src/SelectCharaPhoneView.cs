/*
 * Stage cell handler: Init stores a stage id and whether it is playable, and each tap plays the
 * button sound and opens the controller's confirm popup with both values.
 */
using UnityEngine;

public class SelectCharaPhoneView : MonoBehaviour 
{
	private SelectManageController	_smctl;
	private int _selChara;
	private bool _possible;
	
	void Start ()
	{
		_smctl = GameObject.Find("SelectManageController").gameObject.GetComponent<SelectManageController>();
	}
	
	void OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn", 0.0f);
		_smctl.CreateCharaConfirmPopup(_selChara, _possible);
	}
	
	public void Init(int cId, bool possible)
	{
		_selChara = cId;
		_possible = possible;
	}
}
