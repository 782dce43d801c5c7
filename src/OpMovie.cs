//プロジェクト情報のPlayer:Otherの項目
//　Auto Graphics APIのチェックを外す
//　Graphics API OrderにDirect9_3_0を入れる（MovieTextureを使用するため）
using UnityEngine;

public class OpMovie : MonoBehaviour {

	
	Main Sys;
	public MovieTexture MovTex;
	
	void Start () {
		Sys = FindObjectOfType(typeof(Main)) as Main;		//同じファイルから呼ぶならFindObjectOf〜は不要
		GetComponent<GUITexture>().texture = MovTex;
		// Update ends the movie on a trigger of any face or shoulder button, or when playback
		// stops. It then requests TITLE and disables itself so the request is made once.
		MovTex.Play();
	}
	
	//更新
	void Update () {
		//ボタン入力か動画終わりでタイトルへ移行
		if((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.ANY)) || (!MovTex.isPlaying)) { Sys.SetGameFlow((int)Main.FLOW.TITLE); enabled = false; }
	}
	
	void OnGUI()
	{
		// GUIの拡大率を解像度が960*544になるように調整
		float scale_base_x = 960.0f;
		float scale_base_y = 544.0f;
		// Maps a 960x544 layout onto the real screen. For example, a 1920x1088 screen gives a
		// scale of 2 on both axes.
		GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, new Vector3(Screen.width/scale_base_x , Screen.height/scale_base_y , 1 ));
	}
}
