/*
 * Holds the local player's profile: id, name, login hash, agreement and guest flags, icon string,
 * and a progress map from number to bool. InitUserData either derives a hash for a real id or
 * resets everything to a guest profile.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// データ保存クラス(プレイヤーデータ)
/// </summary>
public class ClassUserData
{
    int _userId;
    string _userName;
    int _sex;

    string _login_hash;
    bool _agreement;
    bool _guestInfo;
    string _iconStr;

    //進捗リスト
    public Dictionary<int,bool> progList = new Dictionary<int, bool>();

    //アクセサ
    public int userId { set { _userId = value; } get { return _userId; } }
    public string userName { set { _userName = value; } get { return _userName; } }
    public int sex { set { _sex = value; } get { return _sex; } }
    public string login_hash { set { _login_hash = value; } get { return _login_hash; } }
    public bool agreement { set { _agreement = value; } get { return _agreement; } }
    public bool guestInfo { set { _guestInfo = value; } get { return _guestInfo; } }
    public string iconStr { set { _iconStr = value; } get { return _iconStr; } }

    /// <summary>
    ///  初期化メソッド
    /// </summary>
    public void InitUserData(int uId)
    {
        _userId = uId;
        if(uId != 0){
            // A non-zero id only gets a new hash from Common.calcMd5 of its decimal text, so id 42
            // hashes "42". Name, agreement, icon and progList keep what they held.
            _login_hash = Common.calcMd5(uId.ToString());
            _guestInfo = false;
        }else{
            _agreement = false;
            _guestInfo = true;
            _login_hash = string.Empty;
            _iconStr = string.Empty;
            _userName = "ゲストユーザ";
            progList.Clear();
            // Guest progress restarts with a single entry: key 1 set to false.
            progList.Add(1,false);
        }
    }
}
