/*
 * Keeps game data in storage for the session. The first instance survives scene loads, sets the
 * EncryptedPlayerPrefs key list and loads saved data into the GameDataController on the same
 * object; later copies are destroyed. User data and settings become string dictionaries,
 * serialized with MiniJSON and stored under "ud" and "etc". Loading reverses this or falls back to
 * defaults.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// データ制御クラス
/// </summary>
public class SaveLoadManageController : MonoBehaviour
{
    //生成時フラグ
    public static bool created;
    //GameDataControllerの参照
    GameDataController _gdc;

    void Awake()
    {
        // The static flag stays set for the process, so any later copy of this object destroys
        // itself.
        if (!created)
        {
            //シーンが変わってもオブジェクトが壊れないように
            DontDestroyOnLoad(gameObject);
            created = true;
            //参照取得
            _gdc = this.gameObject.GetComponent<GameDataController>();
        }
        else
        {
            // The return skips key setup and loading, so a duplicate never reloads the live data.
            Destroy(this.gameObject);
            return;
        }

        //プレハブからは外部のimportやりたくないので、最初に取得
        EncryptedPlayerPrefs.keys = new string[] { "KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3", "KEY_PLACEHOLDER_4", "KEY_PLACEHOLDER_5" };
        //データのロード
        LoadAllData();
    }
    //ポーズ時
    void OnApplicationPause(bool pStatus)
    {
        // True means the app is going to the background, so everything is saved. On resume the
        // data is still in memory, so only a log line is written.
        if(pStatus){
            Debug.Log("Pause");
            //全体の保存
            SaveAllData();
        }else{
            Debug.Log("Resume");
        }
    }
    /// <summary>
    /// セーブ(全)
    /// </summary>
    public void SaveAllData()
    {
        //セーブ
        SaveUserData();
        SaveEtcData();
        //書き込み
        PlayerPrefs.Save();
    }
    /// <summary>
    /// ロード(全)
    /// </summary>
    public void LoadAllData()
    {
        //ロード
        LoadUserData();
        LoadEtcData();
    }
    /// <summary>
    /// プレイヤー情報保存(暗号化)
    /// </summary>
    public void SaveUserData()
    {
        //値を入れる箱
        Dictionary<string, object> _dic = new Dictionary<string, object>();

        //値の追加
        _dic.Add("user_id", _gdc.userData.userId.ToString());
        // These fields must be non-null here. A guest from InitUserData(0) has them set, and a
        // loaded profile takes them from the JSON.
        _dic.Add("user_name", _gdc.userData.userName.ToString());
        _dic.Add("login_hash", _gdc.userData.login_hash.ToString());
        _dic.Add("agreement", _gdc.userData.agreement.ToString());
        _dic.Add("guest_info", _gdc.userData.guestInfo.ToString());
        _dic.Add("icon_str", _gdc.userData.iconStr.ToString());

        // Progress keys use the enumeration position, not the entry's own key: the third entry
        // enumerated is saved as prog_03 whatever its key. Two digits cover positions 1 to 99.
        int _i=1;
        foreach (KeyValuePair<int, bool> _kvp in _gdc.userData.progList)
        {
          _dic.Add("prog_"+_i.ToString("D2"), _kvp.Value.ToString());
          _i ++;
        }

        //DictionaryをJSONに変換
        string _json = MiniJSON.Json.Serialize(_dic);
        
            //ファイル保存(暗号化)
        if (string.IsNullOrEmpty(_json) || _json.Length == 2) 
            return;
        // This is reached only when the JSON is non-empty and longer than an empty object such as
        // {}, so otherwise the previous save stays.
        EncryptedPlayerPrefs.SetString("ud",_json);
    }
    /// <summary>
    /// プレイヤー情報ロード(暗号化)
    /// </summary>
    public void LoadUserData()
    {
        //ファイル取得(暗号化)
        string _json = EncryptedPlayerPrefs.GetString("ud","default");

        //JSONが無い場合(初期データ設定)
        if (string.IsNullOrEmpty(_json) || _json.Length == 2 || "default"==_json)
        {
            // "default" is what GetString returns when "ud" was never saved. So a first run, like
            // an empty or {} value, starts as a guest.
            Debug.Log("load init user ");
            _gdc.userData.InitUserData(0);
            return;
        }

        //JSONから復元
        Dictionary<string, object> _dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_json);
        
        // A failed parse returns without touching the current user data.
        if(null == _dic) return;

        Debug.Log("user_id:"+_dic["user_id"].ToString());

        // Every key read here must exist, since a missing key makes the indexer throw. Parse
        // expects the forms SaveUserData wrote, such as "True" for bools.
        _gdc.userData.userId = int.Parse(_dic["user_id"].ToString());
        _gdc.userData.userName = _dic["user_name"].ToString();
        _gdc.userData.login_hash = _dic["login_hash"].ToString();
        _gdc.userData.agreement = bool.Parse(_dic["agreement"].ToString());
        _gdc.userData.guestInfo = bool.Parse(_dic["guest_info"].ToString());
        _gdc.userData.iconStr = _dic["icon_str"].ToString();
        _gdc.userData.progList.Clear();

        Dictionary<int,bool> _progs = new Dictionary<int,bool>();

        foreach (KeyValuePair<string, object> _kvp in _dic)
        {
          if(_kvp.Key.Contains("prog_")){
              bool _value = bool.Parse(_kvp.Value.ToString());
              // The two characters after "prog_" give the key, so prog_03 becomes 3.
              string _wkStr = _kvp.Key.Substring(5,2);
              _progs.Add(int.Parse(_wkStr),_value);
            }
        }

        foreach (KeyValuePair<int, bool> _kvp in _progs)
        {
          _gdc.userData.progList.Add(_kvp.Key,_kvp.Value);
        }

    }
    
    /// <summary>
    /// ゲーム設定データ保存(暗号化)
    /// </summary>
    public void SaveEtcData()
    {
        //値を入れる箱
        Dictionary<string, object> _dic = new Dictionary<string, object>();

        //値の追加
        _dic.Add("bgm_vol", _gdc.etcData.volBgm.ToString());
        // selStage is not written, so LoadEtcData never restores it from a save.
        _dic.Add("se_vol", _gdc.etcData.volSe.ToString());

        //DictionaryをJSONに変換
        string _json = MiniJSON.Json.Serialize(_dic);

        //ファイル保存(暗号化)
        if (string.IsNullOrEmpty(_json) || _json.Length == 2) 
            return;
         EncryptedPlayerPrefs.SetString("etc",_json);
    }

    /// <summary>
    /// ゲーム設定データロード(暗号化)
    /// </summary>
    public void LoadEtcData()
    {
         //ファイル取得(暗号化)
        string _json = EncryptedPlayerPrefs.GetString("etc","default");

        //JSONが無い場合(初期データ設定)
        if (string.IsNullOrEmpty(_json) || _json.Length == 2 || "default"==_json)
        {
            // With nothing saved, the defaults are stage 1 and both volumes at 1.
            _gdc.etcData.InitEtcData(1,1f,1f);
            return;
        }

        //JSONから復元
        Dictionary<string, object> _dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_json);
        
        if(null == _dic) return;

        _gdc.etcData.volBgm = float.Parse(_dic["bgm_vol"].ToString());
        _gdc.etcData.volSe = float.Parse(_dic["se_vol"].ToString());
    }
}
