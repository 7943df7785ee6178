/*
 * Reacts to reward-video events from AdfurikunMovieRewardUtility. When a play finishes, it
 * restores portrait orientation, removes the game-over screen and continues the game. When a play
 * fails, it restores orientation and removes that screen only. Update registers this GameObject as
 * the callback target on its first frame and runs a quit sequence in which QUIT_WAIT waits one
 * frame before QUIT calls Application.Quit.
 */
using System.Collections;
using UnityEngine;

public class MovieRewardControllerCSharp : MonoBehaviour
{

    /// <summary>
    /// シーン状態をenumで宣言
    /// </summary>
    enum SCENE_STATE
    {
        MAIN,
        QUIT_WAIT,
        QUIT,
        END
    }

    /// <summary>
    /// Set on the first Update so the callback target is registered only once.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// Defaults to MAIN, the first enum value, which does nothing each frame.
    /// </summary>
    private SCENE_STATE _sceneState;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!_initialized)
        {
            //initializeを呼び出していないと動画のコールバックが取れない
            _initialized = true;

            //プラグインのビデオのコールバック先を設定（このクラスのオブジェクトを設定すること）
            AdfurikunMovieRewardUtility.instance.setMovieRewardSrcObject(gameObject);
        }

        switch (_sceneState)
        {
            case SCENE_STATE.MAIN:
                break;
            //終了処理開始
            case SCENE_STATE.QUIT_WAIT:
                _sceneState = SCENE_STATE.QUIT;
                break;
            //終了
            case SCENE_STATE.QUIT:
                _sceneState = SCENE_STATE.END;
                Application.Quit();
                break;
        }
    }

    public void MovieRewardCallback(System.Collections.ArrayList vars)
    {

        // vars holds the status code, app id and ad network key in that order; the code is cast
        // straight to ADF_MovieStatus, and statuses without a case are ignored.
        int stateName = int.Parse(vars[0].ToString());
        string appId = vars[1].ToString();
        string adnetworkKey = vars[2].ToString();
        Debug.Log("adfuri call movie reward callback -> stateName:" + stateName + " appId:" + appId + " adnetworkKey:" + adnetworkKey);

        AdfurikunMovieRewardUtility.ADF_MovieStatus state = (AdfurikunMovieRewardUtility.ADF_MovieStatus)stateName;
        switch (state)
        {
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PRELOAD_START:
                Debug.Log("adfuri preload start");
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PRELOAD_FINISH:
                Debug.Log("adfuri preload completed");
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PRELOAD_ERROR:
                Debug.Log("adfuri preload failuer");
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PLAY_START:
                Debug.Log("adfuri play start");
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PLAY_FINISH:
                Debug.Log("adfuri play completed");
                Screen.orientation = ScreenOrientation.Portrait;
                // GameObject.Find needs GameOverScreen, and later GameManageController, in the
                // scene; if either is missing, the lookup throws.
                Destroy(GameObject.Find("GameOverScreen").gameObject);
       
					GameManageController gmc = GameObject.Find("GameManageController").gameObject.GetComponent<GameManageController>();
					gmc.ContinueGame();
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PLAY_ERROR:
                Debug.Log("adfuri play failure");
                Screen.orientation = ScreenOrientation.Portrait;
                Destroy(GameObject.Find("GameOverScreen").gameObject);
                break;
        }
    }
}
