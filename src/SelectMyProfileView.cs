/*
 * Fills a profile panel with an icon, the user name and a cleared-stage label, and shows a loading
 * object until this is done. Start runs as a coroutine. A guest gets a fixed sprite from an atlas
 * loaded from Resources. Any other user gets a texture downloaded from userData.iconStr, and Start
 * waits for that download. Both branches then set the same name and stage labels. userData and
 * clearCount are public and are read as soon as Start runs, so they must be assigned before then.
 */
using UnityEngine;
using System.Collections;

public class SelectMyProfileView : MonoBehaviour
{

	//ユーザデータ
	public ClassUserData userData = null;

	//クリアしたステージ数
	public int clearCount = 0;

	//共通ファクトリ
	CommonFactory _cf = null;


	IEnumerator Start () {

		// GameObject.Find returns null when no active object has this name, and reading
		// .gameObject on that null throws before the loading object is created.
		_cf = GameObject.Find("SelectManageController").gameObject.GetComponent<CommonFactory>();

		//Loading用のオブジェクトを生成
		GameObject loading = _cf.CreateLoading();
		// The loading object is parented under Container and then gets local scale 1 and position
		// 0, so it sits centered at unit size whatever Container's own transform is.
		loading.transform.parent = GameObject.Find("Container").gameObject.transform;
		loading.transform.localScale = new Vector3(1f,1f,1f);
		loading.transform.localPosition = new Vector3 (0f, 0f, 0f);

		//ゲストユーザの場合
		if(userData.guestInfo == true){

			//アイコンスプライトをセットする
			transform.FindChild("IconBg/Icon").gameObject.AddComponent<UISprite>();

			//リソースよりアトラスデータを参照
			GameObject refAtlas = Resources.Load("Atlas/CommonAtlas",typeof(GameObject)) as GameObject;
			//アイコンプレハブにアトラスをセットする
			transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().atlas = refAtlas.GetComponent<UIAtlas>();
			//アイコンスプライトのアトラスから指定スプライトを表示
			transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().spriteName = "chara_none";
			//背景板より一つ優先度を上げる
			transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().depth = transform.FindChild("IconBg").gameObject.GetComponent<UISprite>().depth + 1;
			// The icon is fixed at 150 by 150, the same size the texture branch uses.
			transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().width = 150;
			transform.FindChild("IconBg/Icon").gameObject.GetComponent<UISprite>().height = 150;

			transform.FindChild("Name").gameObject.GetComponent<UILabel>().text = userData.userName;

			//ステージを１回クリアしていない場合は未プレイテキストを表示する
			if(clearCount == 0){
				// A clearCount of 0 gives a grey label; any other value is shown as a number, so 3
				// gives "STAGE 3".
				transform.FindChild("Stage").gameObject.GetComponent<UILabel>().text = "未クリア";
				transform.FindChild("Stage").gameObject.GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f);
			}else{
				transform.FindChild("Stage").gameObject.GetComponent<UILabel>().text = "STAGE " + clearCount.ToString();
			}

		//ログインユーザの場合
		}else{

			Debug.Log("my icon string:" + userData.iconStr);

			//イメージを取得
			WWW www = new WWW(userData.iconStr);
			// Start is suspended here until the download ends, and the loading object stays
			// visible for that time.
			yield return www;

			//問題が無いか判定
			if ( string.IsNullOrEmpty(www.error)){
				//アイコンテクスチャをセットする
				transform.FindChild("IconBg/Icon").gameObject.AddComponent<UITexture>();

				transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().mainTexture = www.textureNonReadable;
				transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().depth = transform.FindChild("IconBg").gameObject.GetComponent<UISprite>().depth + 1;
				transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().width = 150;
				transform.FindChild("IconBg/Icon").gameObject.GetComponent<UITexture>().height = 150;

				Destroy(www.textureNonReadable);
			}
			www.Dispose();

			transform.FindChild("Name").gameObject.GetComponent<UILabel>().text = userData.userName;

			if(clearCount == 0){
				transform.FindChild("Stage").gameObject.GetComponent<UILabel>().text = "未クリア";
				transform.FindChild("Stage").gameObject.GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f);
			}else{
				transform.FindChild("Stage").gameObject.GetComponent<UILabel>().text = "STAGE " + clearCount.ToString();
			}
		}

		// The loading object is removed only at the end of either branch, after every label has
		// been set.
		Destroy (loading);
	}

}
