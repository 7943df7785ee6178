/*
 * Holds the selected stage and the BGM and SE volumes behind plain get/set properties. InitEtcData
 * overwrites all three at once, and SaveLoadManageController stores only the two volumes.
 */
using UnityEngine;

/// <summary>
/// 保存データクラス(その他データ等)
/// </summary>
public class ClassEtcData
{
    //アクセッサ用Private
    int _selStage; // 選択ステージ

    float _volBgm; // BGMボリューム
    float _volSe; // SEボリューム

    public int selStage { set { _selStage = value; } get { return _selStage; } }
    public float volBgm { set { _volBgm = value; } get { return _volBgm; } }
    public float volSe { set { _volSe = value; } get { return _volSe; } }

    /// <summary>
    ///  初期化メソッド
    /// </summary>
    public void InitEtcData(int st,float volB, float volS)
    {
        _selStage = st;
        _volBgm = volB;
        _volSe = volS;
    }


}
