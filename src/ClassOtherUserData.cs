/*
 * Plain holder for another player's id, name, progress, sex, address and icon string. Each is a
 * private field behind an unchecked get/set property, and unset fields keep their defaults of 0 or
 * null.
 */
using UnityEngine;

/// <summary>
/// データ保存クラス(他プレイヤーデータ)
/// </summary>
public class ClassOtherUserData
{
    int _userId;
    string _userName;
    int _progress;
    int _sex;
    string _address;
    string _iconStr;

    //アクセサ
    public int userId { set { _userId = value; } get { return _userId; } }
    public string userName { set { _userName = value; } get { return _userName; } }
    public int progress { set { _progress = value; } get { return _progress; } }
    public int sex { set { _sex = value; } get { return _sex; } }
    public string address { set { _address = value; } get { return _address; } }
    public string iconStr { set { _iconStr = value; } get { return _iconStr; } }

}
