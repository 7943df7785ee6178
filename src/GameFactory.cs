/*
 * Instantiates game-scene prefabs from Prefabs/Game in a Resources folder: chat balloons, popups,
 * select messages, game over and clear screens, backgrounds and the message wrapper. Every method
 * clones at (1,1,1) with no rotation and returns the object for the caller to parent. Most rename
 * the clone to the prefab name, SelectMsg adds its order, and balloons keep the clone name.
 * CreateGameBalloon is the only method that picks a prefab from its input, and the only one that
 * can return null.
 */
using UnityEngine;

/// <summary>
/// ゲームファクトリー(ゲームシーンオブジェクト)
/// </summary>
public class GameFactory : MonoBehaviour
{
    //prefabの格納パス
    string prePath = "Prefabs/Game/";
//各生成メソッド定義
    /// <summary>
    /// 吹き出しオブジェクトを生成
    /// 引数で配置情報取り込み
    /// </summary>
    /// <param name="dire">方向 true:right false:left</param>
    /// <param name="str">メッセージ内容</param>
    /// <param name="miss">ミスハイライトするか</param>
    public GameObject CreateGameBalloon(bool dire,string str,bool miss){
        // The name stays empty until a size branch picks one; the final branch returns before any
        // load.
        string _prefabName = string.Empty;
        
        // Balloon size comes from the character count, at 14 characters per line.
        int _len = str.Length;
        Debug.Log("strlen:"+_len);
        
        // Branches test length first and side second, so the smallest fitting balloon wins: 20
        // characters on the right miss the 14 limit and take BalloonRightTwo. Right-side balloons
        // stop at three lines (42 characters). The four- and five-line balloons, up to 70
        // characters, exist only for the left. So 50 characters on the right, or 71 on either
        // side, returns null.
        if(14 >= _len && dire != false){
            //吹き出し配置(14):right one行
            _prefabName = "BalloonRightOne";
        }else if(14 >= _len && dire != true){
            //吹き出し配置(14):left one行
            _prefabName = "BalloonLeftOne";
        }else if(28 >= _len && dire != false){
            //吹き出し配置(14):right two行
            _prefabName = "BalloonRightTwo";
        }else if(28 >= _len && dire != true){
            //吹き出し配置(14):left two行
            _prefabName = "BalloonLeftTwo";
        }else if(42 >= _len && dire != false){
            //吹き出し配置(14):right three行
            _prefabName = "BalloonRightThree";
        }else if(42 >= _len && dire != true){
            //吹き出し配置(14):left three行
            _prefabName = "BalloonLeftThree";
        }else if(56 >= _len && dire != true){
            //吹き出し配置(14):left four行
            _prefabName = "BalloonLeftFour";
        }else if(70 >= _len && dire != true){
            //吹き出し配置(14):left five行
            _prefabName = "BalloonLeftFive";
        }else{
            //規定文字数外
            return null;
        }
        
        // The balloon clone keeps Unity's "(Clone)" name. The prefab needs children named Msg,
        // Kidoku and RecvTime, because FindChild returns null otherwise and the calls below would
        // throw.
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath+_prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        
        // The whole message is set; the balloon chosen above decides how many lines it gets.
        _prefabObj.transform.FindChild("Msg").gameObject.GetComponent<UILabel>().text = str;
        
        //方向による設定
        if(dire){
            // Right-side balloons hide Kidoku and RecvTime, while left-side ones keep them as the
            // prefab has them.
            _prefabObj.transform.FindChild("Kidoku").gameObject.SetActive(false);
            _prefabObj.transform.FindChild("RecvTime").gameObject.SetActive(false);
        }
        
        //ミス修正の場合はラベルカラー修正
        if(miss){
            // A miss recolours the message label; otherwise the prefab's label colour stays.
            _prefabObj.transform.FindChild("Msg").gameObject.GetComponent<UILabel>().color = new Color(255f,0f,0f);
        }
        
        return _prefabObj;
    }
    /// <summary>
    /// タップ時アイテム利用確認ポップ生成
    /// </summary>
    public GameObject CreatePopupUseItem(int kindNo)
    {
        string _prefabName = "PopupUseItem";
        
        GameObject _prefabObj = (GameObject)Instantiate(
        Resources.Load(prePath+_prefabName),
        new Vector3(1, 1, 1),
        Quaternion.identity
        );
        
        _prefabObj.name = _prefabName ;
        
        return _prefabObj;
    }
    /// <summary>
    /// 前に戻るポップ生成
    /// </summary>
    public GameObject CreatePopupBackTop()
    {
        string _prefabName = "PopupBackTop";
        
        GameObject _prefabObj = (GameObject)Instantiate(
        Resources.Load(prePath+_prefabName),
        new Vector3(1, 1, 1),
        Quaternion.identity
        );
        
        _prefabObj.name = _prefabName ;
        
        return _prefabObj;
    }
    /// <summary>
    /// 選択肢オブジェクトを生成
    /// </summary>
    public GameObject CreateSelectMsg(int order){
        string _prefabName = "SelectMsg";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath+_prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        // The order is appended to tell select messages apart, so order 2 gives SelectMsg_2.
        _prefabObj.name = _prefabName + "_"+order.ToString();

        return _prefabObj;
    }
    /// <summary>
    /// ゲームオーバー画面生成
    /// </summary>
    public GameObject CreateGameOverScreen()
    {
        string _prefabName = "GameOverScreen";
        
        GameObject _prefabObj = (GameObject)Instantiate(
        Resources.Load(prePath+_prefabName),
        new Vector3(1, 1, 1),
        Quaternion.identity
        );
        
        _prefabObj.name = _prefabName ;
        return _prefabObj;
    }
    /// <summary>
    /// ゲームクリア画面生成
    /// </summary>
    public GameObject CreateGameClearScreen()
    {
        string _prefabName = "GameClearScreen";
        
        GameObject _prefabObj = (GameObject)Instantiate(
        Resources.Load(prePath+_prefabName),
        new Vector3(1, 1, 1),
        Quaternion.identity
        );
        
        _prefabObj.name = _prefabName ;
        return _prefabObj;
    }

    /// <summary>
    /// ゲーム背景(telling)オブジェクトを生成
    /// </summary>
    public GameObject CreateGameBackgroundTelling(){
        // The three background methods differ only in prefab name (telling, town, room). Nothing
        // here removes an earlier background; that is left to the caller.
        string _prefabName = "BackGroundTelling";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath+_prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
    /// <summary>
    /// ゲーム背景(town)オブジェクトを生成
    /// </summary>
    public GameObject CreateGameBackgroundTown(){
        string _prefabName = "BackGroundTown";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath+_prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
    /// <summary>
    /// ゲーム背景(room)オブジェクトを生成
    /// </summary>
    public GameObject CreateGameBackgroundRoom(){
        string _prefabName = "BackGroundRoom";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath+_prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
    /// <summary>
    /// ゲーム発言ラッパオブジェクトを生成
    /// </summary>
    public GameObject CreateGameMsgWrap(){
        string _prefabName = "GameMsgWrap";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath+_prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
    /// <summary>
    /// 続行不可ポップアップ生成
    /// </summary>
    /// <returns>The can not continue popup.</returns>
    public GameObject CreateGamePopupCanNotContinue()
    {
        // This popup loads from the Game folder, not from Prefabs/Common.
        string _prefabName = "PopupCanNotContinue";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath + _prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }

}
