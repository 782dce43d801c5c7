/*
 * Fills gmBattle's lookup tables: per-stage music, story-script bases and StageParam rows; the 3D
 * model for each CSV model column, on land and on ships; grid offsets by facing for attacks and
 * AI; and the texts and colours of the battle screen. Bgm, Script and StageData share one stage
 * index, with 71 rows in the same order, so a stage must be added or moved in all three. In each
 * StageParam row, the three ints after the types are win values (unit numbers, a percent or a
 * turn), the next two are lose values, and the last is the AI range, with -1 when unused. For
 * example, M009 wins on units 22 and 23 and loses at turn 10.
 */
using UnityEngine;
using M = Battle3D.UNIT_MDL;

public partial class gmBattle : MonoBehaviour {
	//==========================================================================
	// Stage data (by gmBattle.Stage)
	//==========================================================================

	// BGM
	private static int[] Bgm = {
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M001
		SoundMan.STRM_BGM03_MENU,	// M002
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M003
		SoundMan.STRM_BGM03_MENU,	// M004
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M005
		SoundMan.STRM_BGM03_MENU,	// M006
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M007
		SoundMan.STRM_BGM03_MENU,	// M008
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M009
		SoundMan.STRM_BGM03_MENU,	// M010
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M011
		SoundMan.STRM_BGM03_MENU,	// M012
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M013
		SoundMan.STRM_BGM03_MENU,	// M014
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M015
		SoundMan.STRM_BGM03_MENU,	// M016
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M017
		SoundMan.STRM_BGM03_MENU,	// M018
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M019
		SoundMan.STRM_BGM03_MENU,	// M020
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M021
		SoundMan.STRM_BGM03_MENU,	// M022
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M023
		SoundMan.STRM_BGM03_MENU,	// M024
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M025
		SoundMan.STRM_BGM03_MENU,	// M026
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M027
		SoundMan.STRM_BGM03_MENU,	// M028
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M029
		SoundMan.STRM_BGM03_MENU,	// M030
		SoundMan.STRM_BGM01_THEME_SHOKU,	// M031
		SoundMan.STRM_BGM03_MENU,	// M032
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO001
		SoundMan.STRM_BGM03_MENU,	// MO002
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO003
		SoundMan.STRM_BGM03_MENU,	// MO004
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO005
		SoundMan.STRM_BGM03_MENU,	// MO006
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO007
		SoundMan.STRM_BGM03_MENU,	// MO008
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO009
		SoundMan.STRM_BGM03_MENU,	// MO010
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO011
		SoundMan.STRM_BGM03_MENU,	// MO012
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MO013
		SoundMan.STRM_BGM03_MENU,	// MI001
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MI002
		SoundMan.STRM_BGM03_MENU,	// MI003
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MI004
		SoundMan.STRM_BGM03_MENU,	// MI005
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MI006
		SoundMan.STRM_BGM03_MENU,	// MI007
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MI008
		SoundMan.STRM_BGM03_MENU,	// MI009
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MI011
		SoundMan.STRM_BGM03_MENU,	// MI012
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MI013
		SoundMan.STRM_BGM03_MENU,	// MR001
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR002
		SoundMan.STRM_BGM03_MENU,	// MR003
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR004
		SoundMan.STRM_BGM03_MENU,	// MR005
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR006
		SoundMan.STRM_BGM03_MENU,	// MR007
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR008
		SoundMan.STRM_BGM03_MENU,	// MR009
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR010
		SoundMan.STRM_BGM03_MENU,	// MR011
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR012
		SoundMan.STRM_BGM03_MENU,	// MR013
		SoundMan.STRM_BGM01_THEME_SHOKU,	// MR014
	};

	// 戦闘中のイベントが始めるスクリプト (その面の先頭)
	private static gmAdv.Script[] Script = {
		gmAdv.Script.NONE,	// M001
		gmAdv.Script.NONE,	// M002
		gmAdv.Script.M003_01,	// M003
		gmAdv.Script.NONE,	// M004
		gmAdv.Script.NONE,	// M005
		gmAdv.Script.NONE,	// M006
		gmAdv.Script.NONE,	// M007
		gmAdv.Script.NONE,	// M008
		gmAdv.Script.NONE,	// M009
		gmAdv.Script.M010_01,	// M010
		gmAdv.Script.NONE,	// M011
		gmAdv.Script.NONE,	// M012
		gmAdv.Script.NONE,	// M013
		gmAdv.Script.NONE,	// M014
		gmAdv.Script.NONE,	// M015
		gmAdv.Script.NONE,	// M016
		gmAdv.Script.NONE,	// M017
		gmAdv.Script.NONE,	// M018
		gmAdv.Script.NONE,	// M019
		gmAdv.Script.NONE,	// M020
		gmAdv.Script.NONE,	// M021
		gmAdv.Script.NONE,	// M022
		gmAdv.Script.NONE,	// M023
		gmAdv.Script.NONE,	// M024
		gmAdv.Script.NONE,	// M025
		gmAdv.Script.NONE,	// M026
		gmAdv.Script.NONE,	// M027
		gmAdv.Script.NONE,	// M028
		gmAdv.Script.NONE,	// M029
		gmAdv.Script.NONE,	// M030
		gmAdv.Script.NONE,	// M031
		gmAdv.Script.NONE,	// M032
		gmAdv.Script.MO001_01,	// MO001
		gmAdv.Script.NONE,	// MO002
		gmAdv.Script.NONE,	// MO003
		gmAdv.Script.NONE,	// MO004
		gmAdv.Script.NONE,	// MO005
		gmAdv.Script.NONE,	// MO006
		gmAdv.Script.NONE,	// MO007
		gmAdv.Script.NONE,	// MO008
		gmAdv.Script.NONE,	// MO009
		gmAdv.Script.NONE,	// MO010
		gmAdv.Script.NONE,	// MO011
		gmAdv.Script.NONE,	// MO012
		gmAdv.Script.NONE,	// MO013
		gmAdv.Script.NONE,	// MI001
		gmAdv.Script.NONE,	// MI002
		gmAdv.Script.NONE,	// MI003
		gmAdv.Script.NONE,	// MI004
		gmAdv.Script.NONE,	// MI005
		gmAdv.Script.NONE,	// MI006
		gmAdv.Script.NONE,	// MI007
		gmAdv.Script.NONE,	// MI008
		gmAdv.Script.NONE,	// MI009
		gmAdv.Script.NONE,	// MI011
		gmAdv.Script.NONE,	// MI012
		gmAdv.Script.NONE,	// MI013
		gmAdv.Script.NONE,	// MR001
		gmAdv.Script.NONE,	// MR002
		gmAdv.Script.NONE,	// MR003
		gmAdv.Script.NONE,	// MR004
		gmAdv.Script.NONE,	// MR005
		gmAdv.Script.NONE,	// MR006
		gmAdv.Script.NONE,	// MR007
		gmAdv.Script.NONE,	// MR008
		gmAdv.Script.NONE,	// MR009
		gmAdv.Script.NONE,	// MR010
		gmAdv.Script.NONE,	// MR011
		gmAdv.Script.NONE,	// MR012
		gmAdv.Script.NONE,	// MR013
		gmAdv.Script.NONE,	// MR014
	};

	// 面の名前、勝利／敗北条件 (ユニット番号は CSV の番号 - 1)、AI の移動範囲
	private static StageParam[] StageData = {
		new StageParam("M001", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M002", "敵の城をひとつ落とす", "味方の全滅", WinTypeNo.CASTLE1, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M003", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M004", "張任の撃破", "劉備の敗走", WinTypeNo.UNIT1, LoseTypeNo.UNIT1, 11, -1, -1, 0, -1, -1),
		new StageParam("M005", "敵の城をすべて落とす", "味方の城の陥落", WinTypeNo.CASTLE2, LoseTypeNo.CASTLE, -1, -1, -1, -1, -1, -1),
		new StageParam("M006", "曹仁の撃破と敵の城の制圧", "味方の全滅", WinTypeNo.CASTLE3, LoseTypeNo.PLAYER, 19, -1, -1, -1, -1, -1),
		new StageParam("M007", "敵兵力の60%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 60, -1, -1, -1, -1, -1),
		new StageParam("M008", "夏候惇・夏侯淵・張遼のうち二人の撃破", "劉備・馬超の敗走", WinTypeNo.UNIT2, LoseTypeNo.UNIT2, 17, 18, 21, 0, 5, -1),
		new StageParam("M009", "許チョ・張コウの撃破", "10ターン目の終わり", WinTypeNo.UNIT3, LoseTypeNo.TURN, 22, 23, -1, 10, -1, -1),
		new StageParam("M010", "5ターン目の終わりまで耐える", "味方の全滅", WinTypeNo.TURN, LoseTypeNo.PLAYER, 5, -1, -1, -1, -1, -1),
		new StageParam("M011", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M012", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M013", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, 20),
		new StageParam("M014", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M015", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M016", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M017", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M018", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("M019", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("M020", "許チョの撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 22, -1, -1, -1, -1, -1),
		new StageParam("M021", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M022", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("M023", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M024", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("M025", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("M026", "張任の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 11, -1, -1, -1, -1, -1),
		new StageParam("M027", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M028", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("M029", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("M030", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("M031", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("M032", "夏候惇の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 17, -1, -1, -1, -1, -1),
		new StageParam("MO001", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MO002", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MO003", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MO004", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("MO005", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MO006", "陸遜の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 37, -1, -1, -1, -1, -1),
		new StageParam("MO007", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MO008", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MO009", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MO010", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("MO011", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MO012", "呂雉の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 80, -1, -1, -1, -1, -1),
		new StageParam("MO013", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MI001", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MI002", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MI003", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("MI004", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MI005", "許チョの撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 22, -1, -1, -1, -1, -1),
		new StageParam("MI006", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MI007", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MI008", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MI009", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("MI011", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MI012", "張任の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 11, -1, -1, -1, -1, -1),
		new StageParam("MI013", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MR001", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MR002", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MR003", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("MR004", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MR005", "夏候惇の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 17, -1, -1, -1, -1, -1),
		new StageParam("MR006", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MR007", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MR008", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MR009", "敵兵力の50%を倒す", "味方の全滅", WinTypeNo.PERCENT, LoseTypeNo.PLAYER, 50, -1, -1, -1, -1, -1),
		new StageParam("MR010", "敵軍の全滅", "劉備の敗走", WinTypeNo.ENEMY, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MR011", "陸遜の撃破", "味方の全滅", WinTypeNo.UNIT1, LoseTypeNo.PLAYER, 37, -1, -1, -1, -1, -1),
		new StageParam("MR012", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
		new StageParam("MR013", "敵の城をひとつ落とす", "劉備の敗走", WinTypeNo.CASTLE1, LoseTypeNo.UNIT1, -1, -1, -1, 0, -1, -1),
		new StageParam("MR014", "敵軍の全滅", "味方の全滅", WinTypeNo.ENEMY, LoseTypeNo.PLAYER, -1, -1, -1, -1, -1, -1),
	};

	//==========================================================================
	// Rule tables
	//==========================================================================

	// 3D model of each CSV model column (see InitBattle): row 0 on land, row 1 on ships.
	private static int[,] UnitModelNo = new int[2, 93] {
		{
			(int)M.KEN_MI, (int)M.YARI_MI, (int)M.GEKI_MI, (int)M.YUMI_MI, (int)M.KIBA_MI, (int)M.HAKUBA_MI, (int)M.JYUUBA_MI, (int)M.JUJUTU_MI,
			(int)M.KEN_MO, (int)M.YARI_MO, (int)M.GEKI_MO, (int)M.YUMI_MO, (int)M.KIBA_MO, (int)M.HAKUBA_MO, (int)M.JYUUBA_MO, (int)M.JUJUTU_MO,
			(int)M.KEN_M, (int)M.YARI_M, (int)M.GEKI_M, (int)M.YUMI_M, (int)M.KIBA_M, (int)M.HAKUBA_M, (int)M.JYUUBA_M, (int)M.JUJUTU_M,
			(int)M.KEN_MR, (int)M.YARI_MR, (int)M.GEKI_MR, (int)M.YUMI_MR, (int)M.KIBA_MR, (int)M.HAKUBA_MR, (int)M.JYUUBA_MR, (int)M.JUJUTU_MR,
			(int)M.KYO_F, (int)M.BACHOU_F, (int)M.CHOUUN_F, (int)M.MOUKAKU_F, (int)M.HOUTOU_F, (int)M.KAKU_F, (int)M.CHOURYOU_F, (int)M.TOUGAI_F,
			(int)M.KAKOUEN_F, (int)M.KAKOUTON_F, (int)M.KANNEI_F, (int)M.RYOCHI_F, (int)M.RYUUBI, (int)M.KANU, (int)M.CHOUHI, (int)M.CHOUUN,
			(int)M.KOUCHUU, (int)M.BACHOU, (int)M.SYOKATURYO, (int)M.HOUTOU, (int)M.BATAI, (int)M.SYUUSOU, (int)M.GIEN, (int)M.CHOUJIN,
			(int)M.MOUKAKU, (int)M.BASYOKU, (int)M.KYO, (int)M.KYO_B, (int)M.SOUSOU, (int)M.KAKOUTON, (int)M.KAKOUEN, (int)M.SOUJIN,
			(int)M.KAKU, (int)M.CHOURYOU, (int)M.KYOCHO, (int)M.CHOUKOU, (int)M.JOKOU, (int)M.GAKUSIN, (int)M.RITEN, (int)M.MANCHOU,
			(int)M.UKIN, (int)M.SIBAI, (int)M.TOUGAI, (int)M.KAKUSYOU, (int)M.SYOUKAI, (int)M.KADA, (int)M.HOUTOKU, (int)M.SYUYU,
			(int)M.RYOMOU, (int)M.RIKUSON, (int)M.KANNEI, (int)M.SYOUKIN, (int)M.SYUUTAI, (int)M.RYOUTOU, (int)M.JOSEI, (int)M.SYUKAN,
			(int)M.KOUGAI, (int)M.KANTOU, (int)M.TEIHU, (int)M.RYOCHI, (int)M.UKITU,
		},
		{
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MO, (int)M.HUNE_MO, (int)M.HUNE_MO, (int)M.HUNE_MO, (int)M.HUNE_MO, (int)M.HUNE_MO, (int)M.HUNE_MO, (int)M.HUNE_MO,
			(int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M,
			(int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M, (int)M.HUNE_M,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
			(int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI, (int)M.HUNE_MI,
		}
	};
	// One more than the CSV models: a ChrNo -1 entry ends the list.
	private UnitSet3D[] UnitSet3DData = new UnitSet3D[(int)slgUnit.Max.CSV_MODEL_NO + 1];

	/// <summary>
	/// Holds one flag per win-data entry, and all flags start false. Static fields last for the
	/// whole process, so whatever is written here is still present when the next gmBattle starts,
	/// unless other code clears it.
	/// </summary>
	private static bool[] StageWinDel = new bool[(int)Max.STAGE_WIN_DATA];
	/// <summary>
	/// Works like StageWinDel but for the lose-data entries. It is sized by Max.STAGE_LOSE_DATA
	/// rather than STAGE_WIN_DATA, so the two arrays can differ in length, and an index valid for
	/// one need not be valid for the other.
	/// </summary>
	private static bool[] StageLoseDel = new bool[(int)Max.STAGE_LOSE_DATA];

	// イベント後の戦闘再開用
	private static bool Restart;
	/// <summary>
	/// Static, so the saved state survives the gmBattle component being destroyed and created again
	/// with the battle scene. It has one entry per unit slot (Max.UNIT), the same count as
	/// SelectUnitAttackCastle. The array is created here; its elements are filled in by the static
	/// constructor.
	/// </summary>
	private static RestartUnitParam[] RestartUnit = new RestartUnitParam[(int)Max.UNIT];
	/// <summary>
	/// Has one entry per effect slot (Max.EFFECT) and is filled by the static constructor in the
	/// same way as RestartUnit.
	/// </summary>
	private static RestartEffectParam[] RestartEffect = new RestartEffectParam[(int)Max.EFFECT];
	/// <summary>
	/// Three slots, all starting at NONE (-1, no script). Values use gmAdv.Script's numbering,
	/// which counts up from 0 after NONE: M003_01 is 0, M010_01 is 1, M010_02 is 2 and MO001_01 is
	/// 3. In that numbering, M010's base 1 from the Script table plus the v2 offset 1 gives 2,
	/// which is M010_02.
	/// </summary>
	private static gmAdv.Script[] RestartScriptNo = { gmAdv.Script.NONE, gmAdv.Script.NONE, gmAdv.Script.NONE };

	/// <summary>
	/// Runs once per process, before gmBattle is first used. C# runs the field initializers above
	/// first, in textual order, so RestartUnit and RestartEffect already exist and only their slots
	/// need filling. Because this constructor never runs again, this file does not reset these
	/// objects or any other static between battles.
	/// </summary>
	static gmBattle() {
		// Gives each slot its own RestartUnitParam, so writing one unit's saved state never
		// overwrites another's.
		for (int i = 0; i < (int)Max.UNIT; i++) RestartUnit[i] = new RestartUnitParam();
		for (int i = 0; i < (int)Max.EFFECT; i++) RestartEffect[i] = new RestartEffectParam();
	}

	// 城の４マス (CSV の座標から)
	private static int[,] CastlePositionData = { {0, 0}, {1, 0}, {0, 1}, {1, 1} };

	// カーソル位置の ATK, DEF, CRT (%)
	private static int[] InfoMapData = new int[3];

	// slgUnit.TypeDir ごとの１マス
	private static int[,] BackData = {
		{0, -1}, {1, 0}, {0, 1}, {-1, 0}, {1, -1}, {1, 1}, {-1, 1}, {-1, -1}
	};

	// RANGE3: the two cells beside the target, across the attack's direction (by TypeDir)
	private static int[,,] Range3AttackData = {
		{ {-1, 0}, {1, 0} }, { {0, -1}, {0, 1} }, { {-1, 0}, {1, 0} }, { {0, -1}, {0, 1} },
		{ {-1, -1}, {1, 1} }, { {1, -1}, {-1, 1} }, { {-1, -1}, {1, 1} }, { {1, -1}, {-1, 1} }
	};

	// AI: for each side of a target, [0] the cell the attacker stands on and [1] the step onward
	// past the target; AiB3DirData is the facing from that cell to the target.
	private static int[,,] AiB3Data = {
		{ {0, 1}, {0, -1} }, { {-1, 0}, {1, 0} }, { {0, -1}, {0, 1} }, { {1, 0}, {-1, 0} },
		{ {-1, 1}, {1, -1} }, { {-1, -1}, {1, 1} }, { {1, -1}, {-1, 1} }, { {1, 1}, {-1, -1} }
	};
	/// <summary>
	/// Row i here belongs with row i of AiB3Data. In every row, the step in [1] is the negation of
	/// the stand cell in [0], and it equals BackData's entry at the same index. For example, row 0
	/// stands at target + (0, 1), steps (0, -1) and faces U; row 4 stands at target + (-1, 1),
	/// steps (1, -1) and faces UR. Reordering any one of these three tables breaks the match.
	/// </summary>
	private static slgUnit.TypeDir[] AiB3DirData = {
		slgUnit.TypeDir.U, slgUnit.TypeDir.R, slgUnit.TypeDir.D, slgUnit.TypeDir.L,
		slgUnit.TypeDir.UR, slgUnit.TypeDir.DR, slgUnit.TypeDir.DL, slgUnit.TypeDir.UL
	};

	/// <summary>
	/// Holds Max.ATTACK_SUB unit numbers, all zero at start. Because it is static, entries keep
	/// their last values until they are overwritten.
	/// </summary>
	private static int[] SelectAttackSubUnitNo = new int[(int)Max.ATTACK_SUB];
	/// <summary>
	/// Holds one flag per unit slot, indexed like RestartUnit (Max.UNIT); all flags start false.
	/// </summary>
	private static bool[] SelectUnitAttackCastle = new bool[(int)Max.UNIT];

	// 攻撃音 (slgUnit.Kind)
	private static int[] AttackSe = {
		SoundMan.WSD_SE69_PANCH, SoundMan.WSD_SE69_PANCH, SoundMan.WSD_SE69_PANCH,
		SoundMan.WSD_SE69_PANCH, SoundMan.WSD_SE69_PANCH, SoundMan.WSD_SE69_PANCH,
		SoundMan.WSD_SE69_PANCH, SoundMan.WSD_SE69_PANCH, SoundMan.WSD_SE69_PANCH
	};

	// カットイン (CutIn - 1): ボイス (-1 はカットイン無し)、背景 0..3
	private static int[,] CutInData = new int[(int)Max.FACE, 2] {
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 1}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 2}, {SoundMan.CRI_RAISICUESHEET_CRT_KOT, 3},
		{SoundMan.CRI_RAISICUESHEET_CRT_KOT, 0},
	};

	//==========================================================================
	// Display tables
	//==========================================================================

	// 地形 (slgMap の属性)
	private static Color[] MapColor = {
		new Color(0.55f, 0.75f, 0.35f), new Color(0.15f, 0.45f, 0.15f), new Color(0.5f, 0.4f, 0.3f),
		new Color(0.2f, 0.4f, 0.9f), new Color(0.6f, 0.45f, 0.25f), new Color(0.7f, 0.7f, 0.7f),
		new Color(0.85f, 0.7f, 0.4f), new Color(0.35f, 0.35f, 0.35f), new Color(0.8f, 0.75f, 0.55f),
		new Color(0.6f, 0.2f, 0.2f), new Color(0.45f, 0.65f, 0.95f)
	};
	/// <summary>
	/// Eleven names, matched index for index with the eleven MapColor entries. For example,
	/// attribute 3 uses the fourth colour (0.2, 0.4, 0.9) with the name 川. A new terrain attribute
	/// needs an entry in both arrays so that its colour and its name stay paired.
	/// </summary>
	private static string[] MapAttrText = {
		"平地", "森", "山", "川", "橋", "城", "村", "城壁", "道", "兵器", "浅瀬"
	};

	// ユニット (未行動／行動済, slgUnit.Type)
	private static Color[,] UnitColor = {
		{ new Color(0.2f, 0.3f, 1f), new Color(1f, 0.9f, 0.2f), new Color(1f, 0.2f, 0.2f), new Color(0.3f, 0.9f, 1f), new Color(1f, 0.5f, 0.1f) },
		{ new Color(0.2f, 0.25f, 0.5f), new Color(0.5f, 0.45f, 0.1f), new Color(0.5f, 0.1f, 0.1f), new Color(0.15f, 0.45f, 0.5f), new Color(0.5f, 0.25f, 0.05f) }
	};

	// 兵種 (slgUnit.Kind)
	private static string[] UnitKindText = {
		"拠点", "剣", "槍", "戟", "弓", "騎馬１", "騎馬２", "騎馬３", "術"
	};
	// 兵種の能力 (slgUnit.Ability)
	private static string[] UnitKindInfoText = {
		"なし", "二回攻撃", "常時反撃", "３攻撃", "遠距離スキル", "すり抜けスキル", "背後攻撃", "横陣攻撃"
	};

	// 特殊能力 (slgUnit.Special - 1)
	private static string[] UnitSpecialText = {
		"大切断", "切断", "突撃", "雷撃", "剛撃", "魔聖", "攻撃土特", "攻撃陸特", "攻撃海特", "竜闘",
		"飛撃", "執念", "怯懦", "臆病", "驚懼", "騎乗鬼神", "騎乗武神", "騎乗特防", "槍攻鬼神", "槍攻武神",
		"槍攻特防", "戦隊鬼神", "戦隊武神", "戦隊特防", "観射", "超射", "一騎当千", "戦玉", "神行", "急襲",
		"勇功", "設置兵器", "兵力再建１", "兵力再建２", "防守", "防御低下", "魔法", "回復"
	};
	/// <summary>
	/// Holds 38 entries, matched index for index with the 38 names in UnitSpecialText, so both are
	/// read at Special - 1: Special 1 reads entry 0 in each, and Special 38 reads the last. Entries
	/// 1 to 30 form ten groups of three, each one effect at strongest, middle and weakest, or
	/// combined, attack-only and defence-only for 騎馬１, 槍 and 戟. The last eight entries stand alone.
	/// </summary>
	private static string[] UnitSpecialInfoText = {
		"周囲３マスの味方のクリティカル率+10%",
		"周囲２マスの味方のクリティカル率+10%",
		"周囲１マスの味方のクリティカル率+10%",
		"周囲３マスの味方の攻撃力+20%",
		"周囲２マスの味方の攻撃力+20%",
		"周囲１マスの味方の攻撃力+20%",
		"攻撃力+30%",
		"攻撃力+20%",
		"攻撃力+10%",
		"攻撃回数が２倍",
		"40%の確率で攻撃回数が２倍",
		"20%の確率で攻撃回数が２倍",
		"クリティカルを与えた相手を混乱させる",
		"クリティカルを与えた相手を40%の確率で混乱させる",
		"クリティカルを与えた相手を20%の確率で混乱させる",
		"騎馬１への攻撃+20%、騎馬１からの被害-10%",
		"騎馬１への攻撃+20%",
		"騎馬１からの被害-10%",
		"槍への攻撃+20%、槍からの被害-10%",
		"槍への攻撃+20%",
		"槍からの被害-10%",
		"戟への攻撃+20%、戟からの被害-10%",
		"戟への攻撃+20%",
		"戟からの被害-10%",
		"攻撃範囲+1、クリティカル率+10%",
		"攻撃範囲+1、クリティカル率+5%",
		"攻撃範囲+1",
		"移動力+3",
		"移動力+2",
		"移動力+1",
		"クリティカルのダメージが３倍",
		"行動の後、すべての敵に2000のダメージ",
		"５の倍数のターンの行動の後、すべての敵を混乱させる",
		"行動の後、周囲２マスの味方の兵力を20%回復",
		"周囲３マスの味方の防御力+10%",
		"周囲３マスの敵の防御力-10%",
		"攻撃回数が２倍、術からの被害-40%",
		"行動の後、自分の兵力を30000回復"
	};
}
