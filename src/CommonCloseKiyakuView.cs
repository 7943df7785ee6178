/*
 * Close button for the terms popup. A click plays the cancel sound and restarts the TweenScale,
 * and the tween's finish calls FinishedCallback. That slides the button's parent panel down and
 * destroys the panel's parent half a second later. Init stores the user data and ad panel it is
 * given.
 */
using UnityEngine;

/// <summary>
/// 規約等確認ポップアップ ビュー
/// 閉じる相当表示
/// </summary>
public class CommonCloseKiyakuView : MonoBehaviour
{
   ///////////////////////
    // メンバ変数
    ///////////////////////
    //プレイヤーデータ
    ClassUserData _userData;
    //広告表示パネル
    GameObject _adPanel;

    // Use this for initialization
    void Start()
    {
        //終了時に終了処理(ポップアップ[黒背景含む]クローズ)
        EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
    }

    /// <summary>
    /// クリックイベント
    /// </summary>
    void OnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("cancel",0.0f);

        this.gameObject.GetComponent<TweenScale>().enabled = true;
        this.gameObject.GetComponent<TweenScale>().ResetToBeginning();//最初から再生
    }

    /// <summary>
    /// 規約ポップアップの初期設定、クローズ時に必要
    /// </summary>
    public void Init(ClassUserData ud,GameObject adp)
    {
        _userData = ud;
        _adPanel = adp;
    }

    /// <summary>
    /// 拡大縮小完了(処理完了)時の動き
    /// </summary>
    public void FinishedCallback()
    {
        //下にさげる
        GameObject _panel = this.gameObject.transform.parent.gameObject;
        // The panel tweens from (0,0) to y = -1335, moving 1335 units down, and restarts from its
        // first frame each time.
        _panel.GetComponent<TweenPosition>().from = new Vector2(0,0);
        _panel.GetComponent<TweenPosition>().to = new Vector2(0,-1335);
        _panel.GetComponent<TweenPosition>().enabled = true;
        _panel.GetComponent<TweenPosition>().ResetToBeginning();
        // The 0.5 second delay lets the slide play before the popup root, two levels above this
        // button, is removed.
        Destroy(_panel.transform.parent.gameObject, 0.5f);
    }

}
