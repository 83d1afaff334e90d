/*
 * Creates one lens-flare child through CommonLensFlare.CreateObject, initializes it with default
 * brightness and depth, and stores it under the "default" key for lookup by string.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonLensFlareManager : MonoBehaviour
{
	const string DEFALT_LENS_FLARE_KEY = "default";				//レンズフレアのデフォルトキー
	
	//メンバー変数
	[SerializeField] private Camera lensFlareCamera;			//レンズフレア用カメラ
	private Dictionary<string,CommonLensFlare> dicLensFlare = new Dictionary<string,CommonLensFlare>();					//空のリスト
	
	//通常レンズフレア初期化
	public void Init()
	{
		CommonLensFlare commonLensFlare = CommonLensFlare.CreateObject(gameObject);
		commonLensFlare.Init();
		// Dictionary.Add throws if the key already exists, so Init can run only once per manager.
		dicLensFlare.Add(DEFALT_LENS_FLARE_KEY, commonLensFlare);
	}
	
	//レンズフレア取得
	public CommonLensFlare GetLensFlare(string key = DEFALT_LENS_FLARE_KEY)
	{
		//該当キーあるか調べ返却
		if(dicLensFlare.ContainsKey(key))
		{
			// Unknown keys, including any lookup before Init runs, yield null rather than an
			// exception.
			return dicLensFlare[key];
		}
		
		//なかった
		return null;
	}
	
	//オブジェクト生成
	public static CommonLensFlareManager CreateObject(bool activeFlg = true)
	{
		string path = "Prefabs/Common/LensFlare/CommonLensFlareManager";
		GameObject obj = GameObject.Instantiate(Resources.Load(path)) as GameObject;
		
		obj.SetActive(activeFlg);
		
		return obj.GetComponent<CommonLensFlareManager>();
	}
}
