/*
 * Base for the scene controllers: its Awake fills protected fields with the shared data
 * components, the scene manager, the audio singleton, this object's CommonFactory and the
 * analytics and ad objects, most found by object name. A subclass that overrides Awake must call
 * this one before it uses those fields.
 */
using UnityEngine;

/// <summary>
/// 共通コントローラ
/// 各コントローラが使う常駐オブジェクトの参照を持つ
/// </summary>
public class CommonController : MonoBehaviour
{
    //シーンのルートオブジェクト
    protected GameObject rootView;
    //ローディング(クルクル)
    protected GameObject loadingObj;

    //常駐オブジェクトの参照
    protected GameDataController gdc;
    protected SaveLoadManageController slmc;
    protected ExcelDataController excelc;
    protected SceneManageController smc;
    protected AudioManager audioc;
    //同じオブジェクトの共通ファクトリー
    protected CommonFactory cf;
    //解析・広告
    protected GoogleAnalyticsV4 analytics;
    protected AdfurikunUtility adfuri;
    protected AdfurikunMovieRewardUtility adfuriMov;

    /// <summary>
    /// 参照取得
    /// </summary>
    protected virtual void Awake()
    {
        // The three data components share one object, so it is looked up once.
        GameObject dataObj = GameObject.Find("GameDataController").gameObject;
        gdc = dataObj.GetComponent<GameDataController>();
        slmc = dataObj.GetComponent<SaveLoadManageController>();
        excelc = dataObj.GetComponent<ExcelDataController>();
        smc = GameObject.Find("SceneManageController").gameObject.GetComponent<SceneManageController>();
        audioc = SingletonMonoBehaviour<AudioManager>.Instance;
        // Taken from this same object, unlike the others, which are found by name anywhere in the
        // scene.
        cf = this.gameObject.GetComponent<CommonFactory>();
        analytics = GameObject.Find("GoogleAnalyticsV4").gameObject.GetComponent<GoogleAnalyticsV4>();
        adfuri = GameObject.Find("AdfurikunUtility").gameObject.GetComponent<AdfurikunUtility>();
        adfuriMov = GameObject.Find("AdfurikunMovieRewardUtility").gameObject.GetComponent<AdfurikunMovieRewardUtility>();
    }
}
