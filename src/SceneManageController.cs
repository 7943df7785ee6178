/*
 * Keeps one scene controller across scene loads and swaps the active screen, a prefab under
 * sceneRoot, in three steps. BlackFadeOut adds the fade-out curtain and stores the target number.
 * When the curtain's alpha tween ends, ChangeScene swaps the screen prefab and removes the
 * curtain. BlackFadeIn then adds a fade-in curtain and makes the target current. Screens are found
 * by their prefab names SceneTitle, SceneSelect and SceneGame.
 */
using UnityEngine;

/// <summary>
/// シーンマネージコントローラ
/// シーン管理
/// </summary>
public class SceneManageController : MonoBehaviour {
    //生成時フラグ
    public static bool created;
    //シーンルートオブジェクト
    public GameObject sceneRoot;
    //シーンファクトリー
    SceneFactory sf;
    //現在シーンNO
    int _currentNo;
    //次シーンNO
    int _nextNo;

//アクセサ定義
    /// <summary>
    /// シーン定義
    /// </summary>
    /// <value>The current no.</value>
    public int currentNo {
        get{ return _currentNo;}
        set{ _currentNo = value;}
    }

    /// <summary>
    /// ネクストシーン定義
    /// </summary>
    /// <value>The next no.</value>
    public int nextNo {
        get{ return _nextNo;}
        set{ _nextNo = value;}
    }

//各メソッド定義
        //起動時 生成時フラグを設定
    void Awake() 
    {
        //自データ
        if (!created) 
        {
            //シーン間で消さない
            DontDestroyOnLoad(gameObject);
            // Only the first instance sets the flag. The factory is taken from the object named
            // SceneManageController, so this object must carry that name and a SceneFactory.
            created = true;
            //シーンファクト
            sf = GameObject.Find("SceneManageController").gameObject.GetComponent<SceneFactory>();
        } 
        else 
        {
            Destroy(this.gameObject);
        }
    }

/// <summary>
/// Start this instance.
/// </summary>
    void Start()
    {
        //現在NO初期化
        _currentNo = GDConst.SCENE_CODE.TITLE;
        // Start builds the screen for the current number unless it already exists, placing it
        // under sceneRoot at the local origin with unit scale. The TITLE value set just above
        // decides which branch runs.
        if(GDConst.SCENE_CODE.MAIN == _currentNo){
            //既に生成されている場合
            if(null != GameObject.Find("SceneGame")){
                // Returning keeps an existing screen instead of stacking a second copy.
                return;
            }
            GameObject _sObj = sf.CreateScene("SceneGame");
            _sObj.transform.parent = sceneRoot.transform;
            _sObj.transform.localScale = new Vector3(1f,1f,1f);
            _sObj.transform.localPosition = new Vector3(0f,0f,0f);
        }else if(GDConst.SCENE_CODE.SELECT == _currentNo){
            //既に生成されている場合
            if(null != GameObject.Find("SceneSelect")){
                return;
            }
            GameObject _sObj = sf.CreateScene("SceneSelect");
            _sObj.transform.parent = sceneRoot.transform;
            _sObj.transform.localScale = new Vector3(1f,1f,1f);
            _sObj.transform.localPosition = new Vector3(0f,0f,0f);
        }else if(GDConst.SCENE_CODE.TITLE == _currentNo){
            //既に生成されている場合
            if(null != GameObject.Find("SceneTitle")){
                return;
            }
            GameObject _sObj = sf.CreateScene("SceneTitle");
            _sObj.transform.parent = sceneRoot.transform;
            _sObj.transform.localScale = new Vector3(1f,1f,1f);
            _sObj.transform.localPosition = new Vector3(0f,0f,0f);
        }
    }

/// <summary>
/// ページ移動
/// フェードアウトを作成
/// </summary>
    public void BlackFadeOut(int nNo)
    {
        // The curtain gets the same placement as the screens: under sceneRoot, unit scale, local
        // origin.
        GameObject _fObj = sf.CreateBlackScreen("out");
        _fObj.transform.parent = sceneRoot.transform;
        _fObj.transform.localScale = new Vector3(1f,1f,1f);
        // ChangeScene is hooked to the Sprite child's TweenAlpha, so the swap waits for the
        // fade-out and reads the _nextNo set here.
        _fObj.transform.localPosition = new Vector3(0f,0f,0f);
        //次シーンナビ指示番
        _nextNo = nNo;
        //フェードアウト終了時にシーン切り替え指示(実際は次フレームで切り替わる)
        EventDelegate.Set(_fObj.transform.FindChild("Sprite").gameObject.GetComponent<TweenAlpha>().onFinished, ChangeScene);       
    }
/// <summary>
/// ページ移動
/// フェードインを作成
/// </summary>
    public void BlackFadeIn()
    {
        // The fade-in curtain replaces the fade-out one that ChangeScene removed and is destroyed
        // after one second. Only here does currentNo take the target, so during ChangeScene it
        // still names the screen being left.
        GameObject _fObj = sf.CreateBlackScreen("in");
        _fObj.transform.parent = sceneRoot.transform;
        _fObj.transform.localScale = new Vector3(1f,1f,1f);
        _fObj.transform.localPosition = new Vector3(0f,0f,0f);
        //現在シーンナビ指示番は前フレームのNextno
        _currentNo = nextNo;
        //意味の無い一秒(継続判断があるのでゲームオーバーへの処理なども待たせることはない)
        //現在は削除時にカーテン消去に集中させるので気にしない
        Destroy(_fObj, 1);
    }
/// <summary>
/// ページ移動
/// シーン切り替え
/// </summary>
    public void ChangeScene()
    {
        // Only four moves swap screens: game to select, select to game, title to select and select
        // to title. Any other pair still removes the curtain and fades in, and currentNo takes the
        // target anyway. Example: current TITLE and BlackFadeOut(SELECT) destroy SceneTitle and
        // create SceneSelect, after which current becomes SELECT.
        if(GDConst.SCENE_CODE.MAIN == _currentNo &&
         GDConst.SCENE_CODE.SELECT == _nextNo
        ){
            //ゲーム→シーンセレクト
            Destroy(sceneRoot.transform.FindChild("SceneGame").gameObject);
            Debug.Log("move game -> select:");
            // This asks Unity to release assets no longer referenced; the call runs
            // asynchronously.
            Resources.UnloadUnusedAssets();
            GameObject _sObj = sf.CreateScene("SceneSelect");
            _sObj.transform.parent = sceneRoot.transform;
            _sObj.transform.localScale = new Vector3(1f,1f,1f);
            _sObj.transform.localPosition = new Vector3(0f,0f,0f);
        }else if(GDConst.SCENE_CODE.SELECT == _currentNo &&
         GDConst.SCENE_CODE.MAIN == _nextNo
        ){
            //シーンセレクト→ゲーム
            Destroy(sceneRoot.transform.FindChild("SceneSelect").gameObject);
            Debug.Log("move select -> game:");
            Resources.UnloadUnusedAssets();
            GameObject _gObj = sf.CreateScene("SceneGame");
            _gObj.transform.parent = sceneRoot.transform;
            _gObj.transform.localScale = new Vector3(1f,1f,1f);
            _gObj.transform.localPosition = new Vector3(0f,0f,0f);
        }else if(GDConst.SCENE_CODE.TITLE == _currentNo &&
          GDConst.SCENE_CODE.SELECT == _nextNo
        ){
            //タイトル→シーンセレクト
            Destroy(sceneRoot.transform.FindChild("SceneTitle").gameObject);
            Debug.Log("move title -> select:");
            Resources.UnloadUnusedAssets();
            GameObject _sObj = sf.CreateScene("SceneSelect");
            _sObj.transform.parent = sceneRoot.transform;
            _sObj.transform.localScale = new Vector3(1f,1f,1f);
            _sObj.transform.localPosition = new Vector3(0f,0f,0f);
        }else if(GDConst.SCENE_CODE.SELECT == _currentNo &&
          GDConst.SCENE_CODE.TITLE == _nextNo
        ){
            //シーンセレクト→タイトル
            Destroy(sceneRoot.transform.FindChild("SceneSelect").gameObject);
            Debug.Log("move select -> title:");
            Resources.UnloadUnusedAssets();
            //フェードアウトする
            SingletonMonoBehaviour<AudioManager>.Instance.FadeOutBGM(1.0f);
            // Only the move back to the title fades out the BGM before SceneTitle is created.
            GameObject _sObj = sf.CreateScene("SceneTitle");
            _sObj.transform.parent = sceneRoot.transform;
            _sObj.transform.localScale = new Vector3(1f,1f,1f);
            _sObj.transform.localPosition = new Vector3(0f,0f,0f);
        }
        //ブラック消去
        if(null != sceneRoot.transform.FindChild("BlackOutScreen")){
            // FindChild gives null when no fade-out curtain is present, hence the check.
            Destroy(sceneRoot.transform.FindChild("BlackOutScreen").gameObject);
        }
        BlackFadeIn();
    }

}
