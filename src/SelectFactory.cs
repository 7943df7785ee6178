/*
 * Instantiates the select-scene prefabs from Resources by name and gives each copy a fixed or
 * indexed object name. Every method spawns at (1,1,1) with no rotation and returns the new object
 * for the caller to place.
 */
using UnityEngine;

public class SelectFactory : MonoBehaviour {
	/// <summary>
	/// Resources folder prefix shared by every loader here; prefabs must live under this path.
	/// </summary>
	private string prePath = "Prefabs/Select/";
	public GameObject CreateSelectPhone(int stageId)
	{
		string res = "CharaSelectIphone";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		// The stage id is zero-padded to two digits, so stage 3 yields "CharaSelectIphone_03".
		prefab.name = res + "_" + string.Format ("{0:D2}", stageId);

		return prefab;
	}

	/// <summary>
	/// Fixed names such as this one let other code find a single popup by name.
	/// </summary>
	public GameObject CreateSelectConfirmPopup(){
		string res = "SelectCharaConfirm";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res;
		
		return prefab;
	}
	public GameObject CreateHelpPopup(){
		string res = "PopupHelp";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res;
		
		return prefab;
	}

	public GameObject CreateConfigPopup(){
		string res = "PopupConfig";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res;
		
		return prefab;
	}

	public GameObject CreateRankingList(){
		string res = "SelectRankingList";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res;
		
		return prefab;
	}

	/// <summary>
	/// The guest flag picks a separate prefab. The suffix is the unpadded order number, for example
	/// "RankProfile_12".
	/// </summary>
	public GameObject CreateRankingProfile(int orderNo, bool guestFlg){
		string res = string.Empty;
		if(guestFlg){
		    res = "RankProfileGuest";
		}else{
			res = "RankProfile";
		}
		
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res + "_" + orderNo.ToString();
		
		return prefab;
	}

	/// <summary>
	/// The caller supplies the prefab name, and the instance keeps that same name.
	/// </summary>
	public GameObject CreateRankingProfileDetail(string prefab_name){
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + prefab_name),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = prefab_name;
		
		return prefab;
	}

	/// <summary>
	/// Loads the popup shown when a stage cannot be played.
	/// </summary>
	public GameObject CreateCanNotPlayPopup(){
		string res = "PopupCanNotPlay";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res;
		
		return prefab;
	}

	/// <summary>
	/// Loads the install-confirmation popup and names it after its prefab.
	/// </summary>
	public GameObject CreateInstallConfirmPopup(){
		string res = "PopupInstallConfirm";
		GameObject prefab = (GameObject)Instantiate(Resources.Load(prePath + res),
		                                            new Vector3(1f, 1f, 1f),
		                                            Quaternion.identity);
		prefab.name = res;
		
		return prefab;
	}
}
