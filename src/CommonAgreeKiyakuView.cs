using UnityEngine;

/// <summary>
/// 規約等確認ポップアップ ビュー
/// ＯＫ相当表示
/// </summary>
public class CommonAgreeKiyakuView : MonoBehaviour
{
   ///////////////////////
    // メンバ変数
    ///////////////////////
    // タイトル管理コントローラ
    TitleManageController _tmc;
    //対象動作
    [SerializeField]
    int _AgreeType;

    // Use this for initialization
    void Start()
    {
        //終了時に終了処理(ポップアップ[黒背景含む]クローズ)
        EventDelegate.Set(this.gameObject.GetComponent<TweenScale>().onFinished, FinishedCallback);
        // タイトル管理コントローラから取ってくる
        _tmc = GameObject.Find("TitleManageController").gameObject.GetComponent<TitleManageController>();
    }

    /// <summary>
    /// クリックイベント
    /// </summary>
    void OnClick()
    {
        // Clicking only plays the sound and restarts the scale tween; the agreement is decided
        // when the tween finishes.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("btn",0.0f);

        this.gameObject.GetComponent<TweenScale>().enabled = true;
        this.gameObject.GetComponent<TweenScale>().ResetToBeginning();//最初から再生
    }

    /// <summary>
    /// 初期化
    /// タイプの設定
    /// </summary>
    public void Init(int ty)
    {
        // The type is passed unchanged to DecideAgreement when the tween finishes.
        _AgreeType = ty;
    }
    /// <summary>
    /// 拡大縮小完了(処理完了)時の動き
    /// </summary>
    public void FinishedCallback()
    {
        // _tmc is set in Start, so the tween must not finish before Start has run.
        _tmc.DecideAgreement(_AgreeType);
    }

}
