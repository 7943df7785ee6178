/*
 * Close button for a shared popup. A click plays the cancel sound and restarts its TweenScale, and
 * when that tween finishes the popup root two levels above the button is destroyed.
 */
using UnityEngine;

/// <summary>
/// 共通ポップアップ削除ビュー
/// </summary>
public class CommonClosePopupView : MonoBehaviour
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
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("cancel",0.0f);

        this.gameObject.GetComponent<TweenScale>().enabled = true;
        this.gameObject.GetComponent<TweenScale>().ResetToBeginning();//最初から再生
    }
    /// <summary>
    /// 拡大縮小完了(処理完了)時の動き
    /// </summary>
    public void FinishedCallback()
    {
          // Destroying the grandparent also removes this button and its parent with it.
          Destroy(this.gameObject.transform.parent.gameObject.transform.parent.gameObject);
    }

}
