/*
 * Loads prefabs from Prefabs/Scene in a Resources folder. CreateScene clones the prefab named by
 * its argument and gives the clone that same name. CreateBlackScreen clones the fade-in or
 * fade-out curtain. SceneManageController parents both under its scene root and finds them again
 * by these names.
 */
using UnityEngine;

/// <summary>
/// シーンファクトリー(キービジュアルオブジェクト)
/// </summary>
public class SceneFactory : MonoBehaviour
{
    /// <summary>
    /// prefabの格納パス
    /// アクセス時のスラッシュの重複に注意！
    /// </summary>
    string prePath = "Prefabs/Scene/";
    /// <summary>
    /// シーン生成処理
    /// </summary>
    /// <returns>The scene.</returns>
    /// <param name="sceneName">Scene name.</param>
    public GameObject CreateScene(string sceneName)
    {
        string _prefabName = sceneName;
        
        GameObject _prefabObj = (GameObject)Instantiate(
        Resources.Load(prePath+_prefabName),
        new Vector3(1, 1, 1),
        Quaternion.identity
        );
        
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
    /// <summary>
    /// 黒いカーテンオブジェクト生成処理
    /// (インorアウト)
    /// </summary>
    /// <returns>The black screen.</returns>
    public GameObject CreateBlackScreen(string kindStr)
    {
        string _prefabName = string.Empty;
        
        // "in" picks BlackInScreen and "out" picks BlackOutScreen; the comparison is
        // case-sensitive.
        if("in" == kindStr){
            _prefabName = "BlackInScreen";
        }else if("out" == kindStr){
            _prefabName = "BlackOutScreen";
        }
        

        GameObject _prefabObj = (GameObject)Instantiate(
        Resources.Load(prePath+_prefabName),
        new Vector3(1, 1, 1),
        Quaternion.identity
        );
        
        // ChangeScene finds the fade-out curtain by this name to destroy it.
        _prefabObj.name = _prefabName;

        return _prefabObj;
    }
}
