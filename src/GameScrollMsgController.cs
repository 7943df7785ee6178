/*
 * Drives the scrolling message list under this object's parent. It wires the parent's UIScrollView
 * drag events and the Wrap child's UICenterOnChild callback, so starting a drag pauses
 * auto-centering and stopping resumes it. When a valid button lands in the center, its number and
 * label text go to the game manager as the input message. SetUsedMsg later greys out a sent
 * message, so centering on it no longer updates the input.
 */
using UnityEngine;

public class GameScrollMsgController : CommonController {

	private GameObject _wrapContents;
	private GameManageController _gmctl;

	//生成後処理
	protected override void Awake() {
		base.Awake();
	}

	// Use this for initialization
	private void Start () {
		// rootView comes from CommonController and here is the parent, which holds the scroll view
		// and the Wrap child.
		rootView = this.gameObject.transform.parent.gameObject;
		_gmctl = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
		_wrapContents = this.gameObject.transform.parent.gameObject.transform.FindChild("Wrap").gameObject;
		_wrapContents.GetComponent<UICenterOnChild>().onCenter = CallBackCenterObject;
		this.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().onStoppedMoving = OnDragFinished;
		this.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().onDragStarted = OnDragStarted;
	}
	
	/// <summary>
	/// Points the controller at another wrap object and rewires the center and drag callbacks, so
	/// later drags toggle centering on that object.
	/// </summary>
	public void RegisterCenterOnCallBack(GameObject wObj)
	{
		Debug.Log(" register cb ");
		wObj.GetComponent<UICenterOnChild>().onCenter = CallBackCenterObject;
		_wrapContents = wObj;
		
		//コールバック登録
		this.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().onStoppedMoving = OnDragFinished;
		this.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().onDragStarted = OnDragStarted;
	}
	
	//フォーカスが当たった時のコールバック実装
	public void CallBackCenterObject(GameObject obj) {
		UnityEngine.Debug.Log("cb center obj " + obj.name);

		//メッセージ選択対象のbtnならば処理
		if(obj.GetComponent<GameCenterAdjustView>().isValid)
		{
			//調整したボタンから数値を取得して
			_gmctl.UpdateInputMsg(obj.GetComponent<GameCenterAdjustView>().msgno, obj.GetComponent<UILabel>().text);
		}
	}
	
	//ボタンをセンターに吸着させる
	public void AdjustCenterOn(GameObject obj)
	{
		if(obj.GetComponent<GameCenterAdjustView>().isValid)
		{
			// Wrap is looked up again here, replacing any object set through
			// RegisterCenterOnCallBack.
			_wrapContents = this.gameObject.transform.parent.gameObject.transform.FindChild("Wrap").gameObject;
			if(null != _wrapContents.GetComponent<UICenterOnChild>()) {
				_wrapContents.GetComponent<UICenterOnChild>().CenterOn(obj.transform);
			}
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("scroll", 0f);
			UnityEngine.Debug.Log("adjust center on");
		}
	}

    public void OnMomentumMove()
    {
        UnityEngine.Debug.Log("moment:");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("scroll", 0f);
    }

	public void OnDragStarted()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("scroll", 0f);

		//ドラッグ開始したら自動スクロール処理を停止させる
		if(null != _wrapContents)
		{
			_wrapContents.GetComponent<UICenterOnChild>().enabled = false;
		}
	}

	public void OnDragFinished()
	{
		Debug.Log("wwwwww:");
		//ドラッグ終わったら自動スクロール開始
		if(null != _wrapContents)
		{
			_wrapContents.GetComponent<UICenterOnChild>().enabled = true;
		}
	}
	
	//参照先のボタンを「使用済み」表示に切り替える 
	public void SetUsedMsg(int msgId)
	{
		Debug.Log("Set Used");

		//参照先リストから、対象のメッセージボタンを取得する
		GameObject targetObj = null;
		// Every child of the wrap is scanned, so if several share the number, the last match wins.
		foreach(Transform placeTrns in _wrapContents.transform)
		{
			if(msgId == placeTrns.gameObject.GetComponent<GameCenterAdjustView>().msgno)
			{
				targetObj = placeTrns.gameObject;
			}
		}
		// An unknown number leaves the list untouched.
		if(null == targetObj)
		{
			return;
		}

		//対象ボタンのプロパティを設定
		targetObj.GetComponent<GameCenterAdjustView>().isValid = false;
		// Grey text and the active Sign child show the button as used.
		targetObj.GetComponent<UILabel>().color = new Color(0.78f, 0.78f, 0.78f);
		targetObj.transform.FindChild("Sign").gameObject.SetActive(true);
	}
	
}
