/*
 * Holds game state shared across scenes and the persistent settings: a flow value, battle and
 * script bookkeeping, and a SaveWork record of level, unlock flags and options. InitSaveWork fills
 * in the defaults. SaveData writes each field to PlayerPrefs under short keys, together with a
 * fixed code and an additive sum. LoadData keeps the stored values only when the code and the sum
 * both match; otherwise it resets to the defaults and writes them back.
 */
using UnityEngine;

public class Work
{
	public Work() {}

	//-----------------------------
	//|　　ゲームフロー定義　　　|
	//-----------------------------
	GAME_FLOW	GameFlow;

	public enum GAME_FLOW
	{				//'18/07/30現在使用
		MAKER_LOGO = 0,	//---
		OPDEMO,			//○
		TITLE,			//○
		MAIN_MENU,		//○
		OPTION,			//○
		ADV,			//○
		BATTLE,			//○
		CG,				//○
        STAFF,			//○
		STAFF_O,		//---
		STAFF_I,		//---
		STAFF_R,		//---
		SAVE,			//○
		SAVE_M,			//---
		SAVE_O,			//---
		TERM			//---
	}

	public void SetGameFlow(GAME_FLOW flow) { GameFlow = flow;}
	public GAME_FLOW GetGameFlow() { return GameFlow;}

	//-----------------------------
	//|　　　　ワーク値定義　　　|
	//-----------------------------
	public void InitWork() 
	{
		BattleStage = 0;			//戦闘に行くステージ番号
	}

	//-----------------------------
	//|　　　　セーブワーク　　　|
	//-----------------------------
	public class SaveWork
	{
		public byte	BattleLevel;					//戦闘レベル
		/// <summary>
		/// There is one byte per SELECT entry, saved under the keys UNL0 to UNL(MAX-1).
		/// </summary>
		public byte[] Unlock = new byte[(int)SELECT.MAX];			//選択肢解禁フラグ
		public byte BgmVolume;						//バックミュージック音量
		public byte SeVolume;						//効果音音量
		public byte VoiceVolume;					//ボイス音量
		public byte MessageSpeed;					//下線表示速度
		public byte BattleAnime;					//戦闘時アニメ有り無し
		public byte BattleEffect;					//戦闘時エフェクト有り無し
		public byte BattleSpeed;					// 戦闘時スピード
	}
	public int SaveLoadStat;
	public enum SAVE_STATUS
	{
		WAIT = 0,
	}
	public enum DEFAULT
	{
		BGM_VOLUME = 75,
		SE_VOLUME = 75,
		VOICE_VOLUME = 100,
		BATTLE_ANIME = 1,
		BATTLE_EFFECT = 1,
	}
	public enum MESSAGE_SPEED
	{
		NORMAL		= 0,
		FAST,
	}
	int CheckSum;
	public SaveWork Sw = new SaveWork();
	/// <summary>
	/// Written under CODE on every save. LoadData treats any other stored value as meaning no save
	/// exists, including the default PlayerPrefs returns for a missing key.
	/// </summary>
	int SaveCode = 0x35a1f75;

	public void InitSaveWork() 
	{
		Sw.BattleLevel = 1;	//初期戦闘レベル
		// Only P starts unlocked, and the loop clears every later entry.
		Sw.Unlock[(int)SELECT.P] = 1;	//選択肢開放フラグ
		for(int i = (int)SELECT.P+1; i < (int)SELECT.MAX; i++)
		{
			Sw.Unlock[i] = 0;
		}
		Sw.BgmVolume			= (int)DEFAULT.BGM_VOLUME;	//初期BGM音量
		Sw.SeVolume				= (int)DEFAULT.SE_VOLUME;		//初期効果音音量
		Sw.VoiceVolume			= (int)DEFAULT.VOICE_VOLUME;	//初期ボイス音量
		Sw.MessageSpeed			= (int)MESSAGE_SPEED.NORMAL; //下線表示速度
		Sw.BattleAnime			= (int)DEFAULT.BATTLE_ANIME;	//初期戦闘時アニメ有り無し
		Sw.BattleEffect			= (int)DEFAULT.BATTLE_EFFECT;	//初期戦闘時エフェクト有り無し
		Sw.BattleSpeed			= 0;
	}
	//----------------------------
	public int MakeSum()		//チェックサム作成
	{
		// Adds every byte field. With the defaults the sum is 1 + 1 + 75 + 75 + 100 + 0 + 1 + 1 +
		// 0 = 254.
		int sum = 0;

		sum += Sw.BattleLevel;

		for(int i = 0; i < (int)SELECT.MAX; i++)
		{
			sum += Sw.Unlock[i];
		}
		sum += Sw.BgmVolume;
		sum += Sw.SeVolume;
		sum += Sw.VoiceVolume;
		sum += Sw.MessageSpeed;
		sum += Sw.BattleAnime;
		sum += Sw.BattleEffect;
		sum += Sw.BattleSpeed;

		return sum;
	}
	//----------------------------
	public int GetSaveStatus() {return SaveLoadStat;}
	//----------------------------
	public int GetLoadStatus() {return SaveLoadStat;}
	//----------------------------
	public void SaveData()		//クリアデータセーブ
	{
		PlayerPrefs.SetInt("CODE", SaveCode);
		PlayerPrefs.SetInt("BL", Sw.BattleLevel);
		for(int i = 0; i < (int)SELECT.MAX; i++)
		{
			PlayerPrefs.SetInt(string.Format("UNL{0:d}",i), Sw.Unlock[i]);
		}
		PlayerPrefs.SetInt("BV", Sw.BgmVolume);
		PlayerPrefs.SetInt("SV", Sw.SeVolume);
		PlayerPrefs.SetInt("VV", Sw.VoiceVolume);
		PlayerPrefs.SetInt("MS", Sw.MessageSpeed);
		PlayerPrefs.SetInt("BA", Sw.BattleAnime);
		PlayerPrefs.SetInt("BE", Sw.BattleEffect);
		PlayerPrefs.SetInt("BS", Sw.BattleSpeed);
		// The sum is recomputed from Sw at save time, so it matches the values just written.
		CheckSum = MakeSum();
		PlayerPrefs.SetInt("SUM", CheckSum);

	}
	//----------------------------
	public void LoadData()
	{
		int code = PlayerPrefs.GetInt("CODE");

		// When the data is missing or does not match, the defaults are written out at once so the
		// next load finds a valid record.
		if(code != SaveCode)
		{
			InitSaveWork();
			SaveData();

			return;
		}

		Sw.BattleLevel			= (byte)PlayerPrefs.GetInt("BL");
		for(int i = 0; i < (int)SELECT.MAX; i++)
		{
			Sw.Unlock[i]		= (byte)PlayerPrefs.GetInt(string.Format("UNL{0:d}",i));
		}
		Sw.BgmVolume			= (byte)PlayerPrefs.GetInt("BV");
		Sw.SeVolume				= (byte)PlayerPrefs.GetInt("SV");
		Sw.VoiceVolume			= (byte)PlayerPrefs.GetInt("VV");
		Sw.MessageSpeed			= (byte)PlayerPrefs.GetInt("MS");
		Sw.BattleAnime			= (byte)PlayerPrefs.GetInt("BA");
		Sw.BattleEffect			= (byte)PlayerPrefs.GetInt("BE");
		Sw.BattleSpeed			= (byte)PlayerPrefs.GetInt("BS");
		
		CheckSum				= PlayerPrefs.GetInt("SUM");

		// A mismatch throws away every loaded field. SaveLoadStat is set to 0 only on this path.
		if(CheckSum != MakeSum())		//チェックサムエラー
		{
			InitSaveWork();		//初期化 
			SaveData();			//クリアデータセーブ
			SaveLoadStat			= 0;
		}

	}
	//-----------------
	public int SelectNo;		//選択肢の番号　・enum SELECT

	public int ScriptFileNo;	//使用しているスクリプトファイル番号
	public int ScriptFileNoAfter; //戦闘後に続けて読み込むipファイルの番号
	public enum MAX
	{
		BATTLE_LEVEL	= 200,
		SCRIPT_BATTLE	= 2,
	}
	public int[] ScriptFileNoBattle = new int[(int)MAX.SCRIPT_BATTLE];
	public int BattleStage;		//戦闘ステージ番号
	public bool BattleLevelUp;		//戦闘レベルアップ
	public int CgNo;			//CGモード入場番号：CG02の指定
	public bool Unlock;			//選択肢解禁要求フラグ
	//-----------
	public enum SELECT	//ゲーム中に一度でも選択（プレイ）した選択肢
	{
		P,			//プロローグ
		M001,		//マップ
		M002,
		M003,
		M004,
		M005,
		M006,
		M007,
		M008,
		M009,
		M010,
		M011,
		M012,
		M013,
		M014,
		M015,

		M016,
		M017,
		M018,
		M019,
		M020,
		M021,
		M022,
		M023,
		M024,
		M025,
		M026,
		M027,
		M028,
		M029,
		M030,
		M031,
		M032,
		
		PO,
		MO001,
		MO002,
		MO003,
		MO004,
		MO005,
		MO006,
		MO007,
		MO008,
		MO009,
		MO010,
		MO011,
		MO012,
		MO013,
		
		EO,
		PI,		//最初の中編
		MI001,
		MI002,
		MI003,
		MI004,
		MI005,
		MI006,
		MI007,
		MI008,
		MI009,
		MI010,
		MI011,
		MI012,
		MI013,
		EI,

		PR,
		MR001,
		MR002,
		MR003,
		MR004,
		MR005,
		MR006,
		MR007,
		MR008,
		MR009,
		MR010,
		MR011,
		MR012,
		MR013,
		MR014,
		MR015,
		ER,

		S001,
		S002,
		S003,
		S004,
		S005,
		S006,
		S007,
		S008,
		S009,

		CG01,
		CG02,
		CG03,
		CG04,
		CG05,
		CG06,
		CG07,
		CG08,
		CG09,
		CG10,
		CG11,
		CG12,
		CG13,
		CG14,
		CG15,
		CG16,
		CG17,
		CG18,
		CG19,
		CG20,
		CG21,
		CG22,
		CG23,
		CG24,
		CG25,
		CG26,
		CG27,
		CG28,
		CG29,
		CG30,
		CG31,
		CG32,
		CG33,
		CG34,
		CG35,
		CG36,
		CG37,
		CG38,
		CG39,
		CG40,
		CG41,
		
		MAX
	}

	/// <summary>
	/// This numbering is separate from SELECT: STAGE.M001 is 0 while SELECT.M001 is 1.
	/// </summary>
	public enum STAGE
	{
		M001,	M002,	M003,	M004,	M005,
		M006,	M007,	M008,	M009,	M010,
		M011,	M012,	M013,	M014,	M015,
		M016,	M017,	M018,	M019,	M020,
		M021,	M022,	M023,	M024,	M025,
		M026,	M027,	M028,	M029,	M030,
		M031,	M032,
		MO001, MO002, MO003, MO004, MO005, MO006, MO007, MO008,
		MO009, MO010, MO011, MO012, MO013,
		MI001, MI002, MI003, MI004, MI005, MI006, MI007,
		MI008, MI009,
		MI011, MI012, MI013,
		MR001, MR002, MR003, MR004, MR005, MR006, MR007,
		MR008, MR009, MR010, MR011, MR012, MR013, MR014,
		MAX
	}
}
