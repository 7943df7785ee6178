/*
 * Install button inside a popup. A click restarts its TweenScale and plays the commit sound. When
 * the tween finishes, the popup root two levels up is destroyed and a store page is opened through
 * Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// 共通インストーラビュー
/// </summary>
public class CommonInstallBtnView : MonoBehaviour
{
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
        // The tween restarts from its first frame on each click, so each completed run ends in
        // FinishedCallback.
        this.gameObject.GetComponent<TweenScale>().enabled = true;
        this.gameObject.GetComponent<TweenScale>().ResetToBeginning();//最初から再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("commit",0.0f);
    }
    /// <summary>
    /// 拡大縮小完了(処理完了)時の動き
    /// </summary>
    public void FinishedCallback()
    {
        Debug.Log("cb installed  ");
        //ポップアップ削除
        Destroy(this.gameObject.transform.parent.gameObject.transform.parent.gameObject);
        //実際にインストール
        Application.OpenURL("market://details?id=com.obbelor");
    }

}
