/*
 * Instantiates the shared prefabs kept under Prefabs/Common in a Resources folder: loading
 * indicator, connection error popup, terms popup and login failed popup. Each method loads its
 * prefab by name, clones it at (1,1,1) with no rotation, renames the clone to the bare prefab name
 * and returns it for the caller to parent and place.
 */
using UnityEngine;

/// <summary>
/// 共通ファクトリー(共通オブジェクト)
/// </summary>
public class CommonFactory : MonoBehaviour
{
    //prefabの格納パス
    string prePath = "Prefabs/Common/";
//各生成メソッド定義

    /// <summary>
    /// ローディング(クルクル)生成
    /// </summary>
    public GameObject CreateLoading()
    {
        string _prefabName = "Loading";
        // Resources.Load gives null when no prefab exists at this path, and Instantiate then
        // throws, so the name must match the asset.
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath + _prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        // Renaming drops the "(Clone)" suffix Unity adds, so the object can be found by its prefab
        // name.
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }

    /// <summary>
    /// 接続エラーポップアップを生成
    /// </summary>
    /// <returns>The connect error popup.</returns>
    public GameObject CreateConnectError()
    {
        string _prefabName = "ConnectError";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath + _prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }


    /// <summary>
    /// 規約確認ポップアップを生成
    /// </summary>
    /// <returns>The keiyaku popup.</returns>
    public GameObject CreateKiyakuPopup()
    {
        string _prefabName = "KiyakuConfirm";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath + _prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }


    /// <summary>
    /// ログイン失敗(退会処理中)ポップアップを生成
    /// </summary>
    /// <returns>createLoginFailedPopup.</returns>
    public GameObject CreateLoginFailedPopup()
    {
        string _prefabName = "PopupLoginFailedConfirm";
        GameObject _prefabObj = (GameObject)Instantiate(
            Resources.Load(prePath + _prefabName),
            new Vector3(1, 1, 1),
            Quaternion.identity);
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
}
