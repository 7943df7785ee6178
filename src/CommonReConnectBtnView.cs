/*
 * Retry button on a connection error popup. A click restarts its TweenScale; when that finishes,
 * the popup is destroyed and the step chosen by _conType runs again. Values 1 to 5 each map to one
 * step on GameDataController or TitleManageController, and any other value only closes the popup.
 */
using UnityEngine;

/// <summary>
/// 通信「再接続」ビュー
/// </summary>
public class CommonReConnectBtnView : MonoBehaviour
{
    /// <summary>
    /// メンバ変数
    /// </summary>
    // ゲームデータコントローラ
    GameDataController _gdc;
    // タイトル管理コントローラ
    TitleManageController _tmc;
    /// <summary>
    /// Set through Init or in the Inspector; it must hold the step to retry before the tween ends.
    /// </summary>
    [SerializeField]
    int _conType;

    // Use this for initialization
    void Start()
    {
        // ゲームデータコントローラから取ってくる
        _gdc = GameObject.Find("GameDataController").gameObject.GetComponent<GameDataController>();

        //終了時に終了処理(ポップアップ[黒背景含む]クローズ)
        EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
    }

    /// <summary>
    /// クリックイベント
    /// </summary>
    void OnClick()
    {
        //拡大縮小開始
        this.gameObject.GetComponent<TweenScale>().enabled = true;
        this.gameObject.GetComponent<TweenScale>().ResetToBeginning();//最初から再生
    }
    /// <summary>
    /// ポップアップ表示時の初期化
    /// 動作ごと
    /// </summary>
    public void Init(int ty)
    {
        _conType = ty;
    }
    /// <summary>
    /// 拡大縮小完了(処理完了)
    /// 表示されていたポップアップを削除
    /// </summary>
    public void FinishedCallback()
    {
        // Destroy is deferred to the end of the frame, so the retry below still runs on this
        // component.
        Destroy(this.gameObject.transform.parent.gameObject.transform.parent.gameObject);
        //タイプ別に再接続
        if(1 == _conType){
            //初期化 SPUから～
            _gdc.sevensState = GameDataController.NATIVE_STATE.FIRST;
        }else if(2 == _conType){
            //規約文 ～再接続 Sevenへ以外
            // タイトル管理コントローラから取ってくる
            _tmc = GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>();
            // The controller is found by object name on every retry rather than cached, so an
            // object called TitleManageController must exist when this runs.
            _tmc.GetAgreementTextFromSevens();
        }else if(3 == _conType){
            //規約同意処理 Sevenへ～
            // タイトル管理コントローラから取ってくる
            _tmc = GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>();
            _tmc.CompleteSevensAgree();
        }else if(4 == _conType){
            //規約同意処理 ～反映 
            // タイトル管理コントローラから取ってくる
            _tmc = GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>();
            _tmc.UnitySendMessageAgreement("true");
        }else if(5 == _conType){
            // タイトル管理コントローラから取ってくる
            _tmc = GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>();
            _tmc.GetUserInfoFromSevens();
        }
    }

}
