/*
 * Drives the 3D side of a battle scene as a MonoBehaviour. InitMapInfo loads a map prefab, a grid
 * sized to the field, a cursor, one hidden attack marker and one hidden move marker per cell, and
 * the starting units. Every frame, Update switches markers on or off from the stored AreaInfo
 * arrays and display flags. Units are spawned from lazily loaded prefabs and tracked in a 512-slot
 * in-use table. ControlUnitAnimation animates them by stepping through sequences built in the
 * constructor, where each step shows a texture for a frame count or issues a control code. Cursor
 * and camera calls forward to the Cursor and Map components, so InitMapInfo must run first; most
 * other methods only store flags or Unit fields.
 */
using UnityEngine;

/*	バトルシーン3D制御クラス
 *	Ver 1.0		2016/07/03
 */
public class Battle3D : MonoBehaviour
{
	// 固定値
	public enum UNIT_TYPE : int {
		/// <summary>
		/// CreateUnit stores the type as a plain int in Unit.UnitType without checking it against
		/// this list.
		/// </summary>
		PLAYER = 0,			// 味方
		NPC,				// 中立
		ENEMY,				// 敵
		EFFECT,				// エフェクト(情報表示)
		EFFECTP,			// エフェクト(味方)
		EFFECTE,			// エフェクト(敵)
		EFFECTN,			// エフェクト(中立)
	};
	/// <summary>
	/// Each value indexes the UnitAnim table. Directional groups are laid out U, R, D, L, so a base
	/// value plus Dir % 4 selects the facing, and MAX sizes the table.
	/// </summary>
	public enum UNIT_ANIM_TYPE : int {
		IDLE_U = 0,			// 待機アニメーション(上)
		IDLE_R,				// 待機アニメーション(右)
		IDLE_D,				// 待機アニメーション(下)
		IDLE_L,				// 待機アニメーション(左)
		ATK_U,				// 攻撃アニメーション(上)
		ATK_R,				// 攻撃アニメーション(右)
		ATK_D,				// 攻撃アニメーション(下)
		ATK_L,				// 攻撃アニメーション(左)
		FUNE_U,				// 船アニメーション(上)
		FUNE_R,				// 船アニメーション(右)
		FUNE_D,				// 船アニメーション(下)
		FUNE_L,				// 船アニメーション(左)
		MAP_FIRE,			// マップ兵器使用アニメーション
		SPELL,				// 錫杖
		FIRE,				// 火矢
		ARROW_U,			// 矢(上)
		ARROW_R,			// 矢(右)
		ARROW_D,			// 矢(下)
		ARROW_L,			// 矢(左)
		SWORD,				// 剣
		LANCE_U,			// 槍(上)
		LANCE_R,			// 槍(右)
		LANCE_D,			// 槍(下)
		LANCE_L,			// 槍(左)
		POISON,				// 毒
		RECOVER,			// 回復
		DAMAGE,				// ダメージ
		MAX
	};
	public enum UNIT_ANIM_PTN : int {
		/// <summary>
		/// Values below 100 are texture numbers: for characters 0-2 are back attack, 3-5 back idle,
		/// 6-8 front attack and 9-11 front idle; ControlUnitAnimation copies them straight into
		/// Unit.TextureNo.
		/// </summary>
		B_ATK1 = 0,			// 後ろ向き攻撃(1)
		B_ATK2,				// 後ろ向き攻撃(2)
		B_ATK3,				// 後ろ向き攻撃(3)
		B_IDL1 = 3,			// 後ろ向き待機(1)
		B_IDL2,				// 後ろ向き待機(2)
		B_IDL3,				// 後ろ向き待機(3)
		F_ATK1 = 6,			// 前向き攻撃(1)
		F_ATK2,				// 前向き攻撃(2)
		F_ATK3,				// 前向き攻撃(3)
		F_IDL1 = 9,			// 前向き待機(1)
		F_IDL2,				// 前向き待機(2)
		F_IDL3,				// 前向き待機(3)
		/// <summary>
		/// ANIM0 to ANIM13 restart at 0, so they share the values 0 to 13 with the names above; the
		/// effect sequences use these names.
		/// </summary>
		ANIM0 = 0,			// 通常アニメーション用
		ANIM1,
		ANIM2,
		ANIM3,
		ANIM4,
		ANIM5,
		ANIM6,
		ANIM7,
		ANIM8,
		ANIM9,
		ANIM10,
		ANIM11,
		ANIM12,
		ANIM13,
		/// <summary>
		/// Control codes start at 100 so they never clash with texture numbers;
		/// ControlUnitAnimation acts on them instead of showing a frame.
		/// </summary>
		LOOP = 100,			// ループ
		IDLE,				// 待機ポーズに戻る
		HIDE,				// アニメーション終了(表示無効)
		END,				// アニメーション終了(表示変更無し)
		DEL,				// アニメーション終了(表示削除)
		/// <summary>
		/// HB_IDL and HF_IDL are 0 and 1 again and are used only by the ship sequences.
		/// </summary>
		HB_IDL = 0,			// 後ろ向き待機
		HF_IDL = 1,			// 前向き待機
		MAX = 2
	};
	/// <summary>
	/// The order here matters: each value indexes UnitPrefabs and UnitObject, and the numeric
	/// prefix of each prefab name matches it (U104RECOVER is RECOVER, 104). CreateUnit and
	/// InitUnitAnimation test ranges such as BACHOU to TOUGAI_F and up to HUNE_M, so inserting a
	/// model shifts those checks.
	/// </summary>
	public enum UNIT_MDL : int {
		KEN_MI = 0,			// 剣(味方)
		YARI_MI,			// 槍
		GEKI_MI,			// 戟
		YUMI_MI,			// 弓
		KIBA_MI,			// 騎馬
		HAKUBA_MI,			// 白馬
		JYUUBA_MI,
		JUJUTU_MI,
		KEN_MO = 8,			// 剣(黒味方)
		YARI_MO,			// 槍
		GEKI_MO,			// 戟
		YUMI_MO,			// 弓
		KIBA_MO,			// 騎馬
		HAKUBA_MO,			// 白馬
		JYUUBA_MO,
		JUJUTU_MO,
		KEN_M = 16,			// 剣(中立)
		YARI_M,				// 槍
		GEKI_M,				// 戟
		YUMI_M,				// 弓
		KIBA_M,				// 騎馬
		HAKUBA_M,			// 白馬
		JYUUBA_M,
		JUJUTU_M,
		KEN_MR = 24,		// 剣(敵)
		YARI_MR,			// 槍
		GEKI_MR,			// 戟
		YUMI_MR,			// 弓
		KIBA_MR,			// 騎馬
		HAKUBA_MR,			// 白馬
		JYUUBA_MR,
		JUJUTU_MR,
		/// <summary>
		/// Named characters run from 32 (BACHOU) to 92 (TOUGAI_F); CreateUnit places their PiC
		/// child at depth 1.02 instead of 1.0.
		/// </summary>
		BACHOU = 32,		// 馬超 キャラ
		BASYOKU,
		BATAI,				// 馬岱
		CHOUHI,				// 張飛
		CHOUJIN,
		CHOUKOU,
		CHOURYOU,			// 張遼
		CHOUUN,
		GAKUSIN,
		GIEN,				// 魏延
		HOUTOKU,			// 龐徳
		HOUTOU,				// 龐統
		JOKOU,
		JOSEI,
		KADA,
		KAKOUEN,			// 夏侯淵
		KAKOUTON,			// 夏候惇
		KAKU,
		KAKUSYOU,
		KANNEI,
		KANTOU,
		KANU,				// 関羽
		KOUCHUU,
		KOUGAI,
		KYO,
		KYO_B,
		KYOCHO,
		MANCHOU,			// 満寵
		MOUKAKU,
		RIKUSON,			// 陸遜
		RITEN,				// 李典
		RYOCHI,
		RYOMOU,				// 呂蒙
		RYOUTOU,
		RYUUBI,				// 劉備
		SIBAI,				// 司馬懿
		SOUJIN,				// 曹仁
		SOUSOU,				// 曹操
		SYOKATURYO,			// 諸葛亮
		SYOUKAI,			// 鐘会
		SYOUKIN,
		SYUKAN,				// 朱桓
		SYUUSOU,			// 周倉
		SYUUTAI,			// 周泰
		SYUYU,				// 周瑜
		TEIHU,				// 丁奉
		TOUGAI,
		UKIN,				// 于禁
		UKITU,
		BACHOU_F,			// 馬超
		CHOURYOU_F,			// 張遼
		CHOUUN_F,
		HOUTOU_F,			// 龐統
		KAKOUEN_F,			// 夏侯淵
		KAKOUTON_F,			// 夏候惇
		KAKU_F,
		KANNEI_F,
		KYO_F,
		MOUKAKU_F,
		RYOCHI_F,
		TOUGAI_F,
		/// <summary>
		/// Ships, 93 to 95, get the FUNE sequences; every model after them is an effect with its
		/// own case in InitUnitAnimation.
		/// </summary>
		HUNE_MI,			// 輸送船（味方)
		HUNE_MO,			// 輸送船（黒味方）
		HUNE_M,				// 輸送船（中立）
		MAP_FIRE,			// マップ兵器
		ATK_HIT1,			// 中央エフェクト 剣
		ATK_HIT2,			// 中央エフェクト 槍, 戟
		ARROW,				// 矢
		SPELL,				// 錫杖
		FIRE,				// 火
		POISON,				// 毒
		DAMAGE,				// ダメージ数字
		RECOVER,			// 回復数字

		/// <summary>
		/// MAX equals RECOVER + 1 and sizes UnitPref and UnitObject, so it has to grow whenever a
		/// model is added.
		/// </summary>
		MAX = 105,			// モデル数
		SP01 = 0,
		SP02 = 0,
		SP03 = 0,
		SP04 = 0,
		SP05 = 0,
		SP06 = 0,
		SP07 = 0,
		SP08 = 0,
		SP09 = 0,
		SP10 = 0,
		SP11 = 0,
		SP12 = 0
	};
	/// <summary>
	/// Diagonals come after the four straight directions, so Dir % 4 folds UR, DR, DL and UL onto
	/// U, R, D and L when a sequence is chosen.
	/// </summary>
	public enum UNIT_DIR : int {
		U = 0,				// 上
		R,					// 右
		D,					// 下
		L,					// 左
		UR, DR, DL, UL		// 斜め
	};
	/// <summary>
	/// The animation table uses only flip values 0 and 1, which numerically equal NONE and H.
	/// </summary>
	public enum UNIT_FLIP : int {
		NONE = 0,
		H,
		V,
		HV
	};
	public enum UNIT_COL : int {
		R = 0,
		G,
		B,
		A,
		MAX
	};
	/// <summary>
	/// Bit flags, so values can be combined with bitwise OR.
	/// </summary>
	public enum UNIT_CTRL : uint {
		DISP = 0x00000001,		// 表示する
		FINISH = 0x00000002,	// 行動終了
		HPHIDE = 0x00000004,	// HPバー表示しない
		STATE = 0x00000008,		// 状態変化表示
	};
	public static float AdjustPosY = 0.7f;		// ユニット配置調整用座標オフセット

	private Map MapObj = null;					// マップオブジェクト
	private Cursor CurObj = null;				// カーソルオブジェクト
	public GameObject CurPref;					// カーソルプレハブ
	public GameObject AreaA = null;				// 攻撃範囲プレハブ
	public GameObject AreaM = null;				// 移動範囲プレハブ
	/// <summary>
	/// One marker per cell of a grid up to 30 by 30, indexed y*30+x; cells outside the current
	/// field size hold null.
	/// </summary>
	private GameObject[] AreaAobj = new GameObject[900];	// 攻撃範囲オブジェクト
	private GameObject[] AreaMobj = new GameObject[900];	// 移動範囲オブジェクト
	/// <summary>
	/// Slot table for Unit.UnitIndex: CreateUnit claims the lowest free slot and ClearUnitUse
	/// releases it.
	/// </summary>
	private bool[] UnitUse = new bool[512];		// ユニット使用中フラグ

	public bool Hide3D = false;					// 3D描画非表示フラグ
	public bool HideMap = false;				// マップ描画非表示フラグ
	public bool HideGrid = false;				// グリッド描画非表示フラグ
	public bool HideCur = false;				// カーソル描画非表示フラグ
	public bool HideSqr = false;				// 升目描画非表示フラグ

	public bool DispAreaA = false;				// 攻撃範囲表示ON/OFF
	public bool DispAreaM = false;				// 移動範囲表示ON/OFF
	public AreaInfo AreaAttack = null;			// 攻撃範囲情報
	public AreaInfo AreaMove = null;			// 移動範囲情報

	/// <summary>
	/// Multiplies Time.deltaTime in ControlUnitAnimation. At 2 every step lasts half as long, and
	/// at 0 a step with a nonzero frame count never advances.
	/// </summary>
	public float AnimRate = 1.0f;				// 待機アニメーションレート
	/// <summary>
	/// Divides each step's frame count to give seconds: a 4-frame step lasts 4/60, about 0.067 s,
	/// at AnimRate 1.
	/// </summary>
	public float AnimFrame = 60.0f;				// 待機アニメーションフレーム

	// Prefab
	public GameObject[] MapPref = new GameObject[71];						// マッププレハブ
	public GameObject[] UnitPref = new GameObject[(int)UNIT_MDL.MAX];	// ユニットプレハブ
	public GameObject[] GridPref = new GameObject[3];						// マップグリッドプレハブ
	/// <summary>
	/// Caches Resources.Load results per model, so CreateUnit loads each prefab once and only
	/// instantiates it afterwards.
	/// </summary>
	private Object[] UnitObject = new Object[(int)UNIT_MDL.MAX];		// ユニット複製用

	// アニメーションデータ
	private UnitAnim3D[][] UnitAnim = new UnitAnim3D[(int)UNIT_ANIM_TYPE.MAX][];

	// Prefab内容
	private string[] MapPrefabs = {
		"Prefabs/Map/map_m001",
		"Prefabs/Map/map_m002",
		"Prefabs/Map/map_m003",
		"Prefabs/Map/map_m004",
		"Prefabs/Map/map_m005",
		"Prefabs/Map/map_m006",
		"Prefabs/Map/map_m007",
		"Prefabs/Map/map_m008",
		"Prefabs/Map/map_m009",
		"Prefabs/Map/map_m010",
		"Prefabs/Map/map_m011",
		"Prefabs/Map/map_m012",
		"Prefabs/Map/map_m013",
		"Prefabs/Map/map_m014",
		"Prefabs/Map/map_m015",
		"Prefabs/Map/map_m016",
		"Prefabs/Map/map_m017",
		"Prefabs/Map/map_m018",
		"Prefabs/Map/map_m019",
		"Prefabs/Map/map_m020",
		"Prefabs/Map/map_m021",
		"Prefabs/Map/map_m022",
		"Prefabs/Map/map_m023",
		"Prefabs/Map/map_m024",
		"Prefabs/Map/map_m025",
		"Prefabs/Map/map_m026",
		"Prefabs/Map/map_m027",
		"Prefabs/Map/map_m028",
		"Prefabs/Map/map_m029",
		"Prefabs/Map/map_m030",
		"Prefabs/Map/map_m031",
		"Prefabs/Map/map_m032",
		"Prefabs/Map/map_mo001",
		"Prefabs/Map/map_mo002",
		"Prefabs/Map/map_mo003",
		"Prefabs/Map/map_mo004",
		"Prefabs/Map/map_mo005",
		"Prefabs/Map/map_mo006",
		"Prefabs/Map/map_mo007",
		"Prefabs/Map/map_mo008",
		"Prefabs/Map/map_mo009",
		"Prefabs/Map/map_mo010",
		"Prefabs/Map/map_mo011",
		"Prefabs/Map/map_mo012",
		"Prefabs/Map/map_mo013",
		"Prefabs/Map/map_mi001",
		"Prefabs/Map/map_mi002",
		"Prefabs/Map/map_mi003",
		"Prefabs/Map/map_mi004",
		"Prefabs/Map/map_mi005",
		"Prefabs/Map/map_mi006",
		"Prefabs/Map/map_mi007",
		"Prefabs/Map/map_mr014",
		"Prefabs/Map/map_mi009",
		"Prefabs/Map/map_mi011",
		"Prefabs/Map/map_mi012",
		"Prefabs/Map/map_mi013",
		"Prefabs/Map/map_mr001",
		"Prefabs/Map/map_mr002",
		"Prefabs/Map/map_mr003",
		"Prefabs/Map/map_mr004",
		"Prefabs/Map/map_mr005",
		"Prefabs/Map/map_mr006",
		"Prefabs/Map/map_mr007",
		"Prefabs/Map/map_mr008",
		"Prefabs/Map/map_mr009",
		"Prefabs/Map/map_mr010",
		"Prefabs/Map/map_mr011",
		"Prefabs/Map/map_mr012",
		"Prefabs/Map/map_mr013",
		"Prefabs/Map/map_mr014"
	};
		
	/// <summary>
	/// Indexed 0, 1 and 2 for fields of 10, 20 and 30 cells by the switch in InitMapInfo.
	/// </summary>
	private string[] GridPrefabs =                         // Gridプレハブ
	{
		"Prefabs/MapObj/MapGrid10",
		"Prefabs/MapObj/MapGrid20",
		"Prefabs/MapObj/MapGrid30"
	};

	/// <summary>
	/// Entry n is the prefab for UNIT_MDL value n, so the list length must equal UNIT_MDL.MAX.
	/// </summary>
	private string[] UnitPrefabs =                         // Unitプレハブ
	{
		"Prefabs/Unit/U000KEN_MI",
		"Prefabs/Unit/U001YARI_MI",
		"Prefabs/Unit/U002GEKI_MI",
		"Prefabs/Unit/U003YUMI_MI",
		"Prefabs/Unit/U004KIBA_MI",
		"Prefabs/Unit/U005HAKUBA_MI",
		"Prefabs/Unit/U006JYUUBA_MI",
		"Prefabs/Unit/U007JUJUTU_MI",
		"Prefabs/Unit/U008KEN_MO",
		"Prefabs/Unit/U009YARI_MO",
		"Prefabs/Unit/U010GEKI_MO",
		"Prefabs/Unit/U011YUMI_MO",
		"Prefabs/Unit/U012KIBA_MO",
		"Prefabs/Unit/U013HAKUBA_MO",
		"Prefabs/Unit/U014JYUUBA_MO",
		"Prefabs/Unit/U015JUJUTU_MO",
		"Prefabs/Unit/U016KEN_M",
		"Prefabs/Unit/U017YARI_M",
		"Prefabs/Unit/U018GEKI_M",
		"Prefabs/Unit/U019YUMI_M",
		"Prefabs/Unit/U020KIBA_M",
		"Prefabs/Unit/U021HAKUBA_M",
		"Prefabs/Unit/U022JYUUBA_M",
		"Prefabs/Unit/U023JUJUTU_M",
		"Prefabs/Unit/U024KEN_MR",
		"Prefabs/Unit/U025YARI_MR",
		"Prefabs/Unit/U026GEKI_MR",
		"Prefabs/Unit/U027YUMI_MR",
		"Prefabs/Unit/U028KIBA_MR",
		"Prefabs/Unit/U029HAKUBA_MR",
		"Prefabs/Unit/U030JUUBA_MR",
		"Prefabs/Unit/U031JUJUTU_MR",
		"Prefabs/Unit/U032BACHOU",
		"Prefabs/Unit/U033BASYOKU",
		"Prefabs/Unit/U034BATAI",
		"Prefabs/Unit/U035CHOUHI",
		"Prefabs/Unit/U036CHOUJIN",
		"Prefabs/Unit/U037CHOUKOU",
		"Prefabs/Unit/U038CHOURYOU",
		"Prefabs/Unit/U039CHOUUN",
		"Prefabs/Unit/U040GAKUSIN",
		"Prefabs/Unit/U041GIEN",
		"Prefabs/Unit/U042HOUTOKU",
		"Prefabs/Unit/U043HOUTOU",
		"Prefabs/Unit/U044JOKOU",
		"Prefabs/Unit/U045JOSEI",
		"Prefabs/Unit/U046KADA",
		"Prefabs/Unit/U047KAKOUEN",
		"Prefabs/Unit/U048KAKOUTON",
		"Prefabs/Unit/U049KAKU",
		"Prefabs/Unit/U050KAKUSYOU",
		"Prefabs/Unit/U051KANNEI",
		"Prefabs/Unit/U052KANTOU",
		"Prefabs/Unit/U053KANU",
		"Prefabs/Unit/U054KOUCHUU",
		"Prefabs/Unit/U055KOUGAI",
		"Prefabs/Unit/U056KYO",
		"Prefabs/Unit/U057KYO_B",
		"Prefabs/Unit/U058KYOCHO",
		"Prefabs/Unit/U059MANCHOU",
		"Prefabs/Unit/U060MOUKAKU",
		"Prefabs/Unit/U061RIKUSON",
		"Prefabs/Unit/U062RITEN",
		"Prefabs/Unit/U063RYOCHI",
		"Prefabs/Unit/U064RYOMOU",
		"Prefabs/Unit/U065RYOUTOU",
		"Prefabs/Unit/U066RYUUBI",
		"Prefabs/Unit/U067SIBAI",
		"Prefabs/Unit/U068SOUJIN",
		"Prefabs/Unit/U069SOUSOU",
		"Prefabs/Unit/U070SYOKATURYO",
		"Prefabs/Unit/U071SYOUKAI",
		"Prefabs/Unit/U072SYOUKIN",
		"Prefabs/Unit/U073SYUKAN",
		"Prefabs/Unit/U074SYUUSOU",
		"Prefabs/Unit/U075SYUUTAI",
		"Prefabs/Unit/U076SYUYU",
		"Prefabs/Unit/U077TEIHU",
		"Prefabs/Unit/U078TOUGAI",
		"Prefabs/Unit/U079UKIN",
		"Prefabs/Unit/U080UKITU",
		"Prefabs/Unit/U081BACHOU_F",
		"Prefabs/Unit/U082CHOURYOU_F",
		"Prefabs/Unit/U083CHOUUN_F",
		"Prefabs/Unit/U084KOUTOU_F",
		"Prefabs/Unit/U085KAKOUEN_F",
		"Prefabs/Unit/U086KAKOUTON_F",
		"Prefabs/Unit/U087KAKU_F",
		"Prefabs/Unit/U088KANNEI_F",
		"Prefabs/Unit/U089KYO_F",
		"Prefabs/Unit/U090MOUKAKU_F",
		"Prefabs/Unit/U091RYOCHI_F",
		"Prefabs/Unit/U092TOUGAI_F",
		"Prefabs/Unit/U093HUNE_MI",
		"Prefabs/Unit/U094HUNE_MO",
		"Prefabs/Unit/U095HUNE_M",
		"Prefabs/Unit/U096MAP_FIRE",
		"Prefabs/Unit/U097SWORD",
		"Prefabs/Unit/U098LANCE",
		"Prefabs/Unit/U099ARROW",
		"Prefabs/Unit/U100SPELL",
		"Prefabs/Unit/U101FIRE",
		"Prefabs/Unit/U102POISON",
		"Prefabs/Unit/U103DAMAGE",
		"Prefabs/Unit/U104RECOVER"
	};

	/*	コンストラクター
	 */
	public Battle3D()
	{
		// Each entry is (texture or control code, frames, flip). Up and down reuse the left and
		// right textures with flip 1. The final LOOP code repeats the sequence.
		UnitAnim[(int)UNIT_ANIM_TYPE.IDLE_U] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_IDL1, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_IDL2, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_IDL3, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.IDLE_R] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_IDL1, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_IDL2, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_IDL3, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.IDLE_D] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_IDL1, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_IDL2, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_IDL3, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.IDLE_L] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_IDL1, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_IDL2, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_IDL3, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		// Attack sequences end in IDLE, so they return to the idle pose for the current Dir
		// instead of repeating.
		UnitAnim[(int)UNIT_ANIM_TYPE.ATK_U] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_ATK1, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_ATK2, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_ATK3, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.IDLE, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.ATK_R] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_ATK1, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_ATK2, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_ATK3, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.IDLE, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.ATK_D] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_ATK1, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_ATK2, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.F_ATK3, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.IDLE, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.ATK_L] = new UnitAnim3D[4] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_ATK1, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_ATK2, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.B_ATK3, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.IDLE, 0f, 0)
		};
		// Ships have one pose per facing, HB_IDL from behind and HF_IDL from the front, held for 4
		// frames and looped.
		UnitAnim[(int)UNIT_ANIM_TYPE.FUNE_U] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.HB_IDL, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.FUNE_R] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.HF_IDL, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.FUNE_D] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.HF_IDL, 4f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.FUNE_L] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.HB_IDL, 4f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		// Looping effect of four frames of 2 each: one cycle takes 8/60 s at the default rate,
		// plus one call spent on the LOOP step.
		UnitAnim[(int)UNIT_ANIM_TYPE.MAP_FIRE] = new UnitAnim3D[5] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		// The entry after LOOP is never reached, because the loop resets AnimSeqNo to 0
		// first.
		UnitAnim[(int)UNIT_ANIM_TYPE.SPELL] = new UnitAnim3D[8] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM4, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM5, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0),
			null
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.FIRE] = new UnitAnim3D[5] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0), 
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		// Arrows are a single still frame held for 10 frames and looped. ANIM0 serves up and left
		// and ANIM1 serves right and down, with flip 1 for up and down.
		UnitAnim[(int)UNIT_ANIM_TYPE.ARROW_U] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 10f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.ARROW_R] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 10f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.ARROW_D] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 10f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.ARROW_L] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 10f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.LOOP, 0f, 0)
		};
		// Effect sequences end in DEL, which marks the unit for deletion once it has played.
		UnitAnim[(int)UNIT_ANIM_TYPE.SWORD] = new UnitAnim3D[7] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM4, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM5, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 0)
		};
		// Lance sequences use ANIM0 to ANIM6 for up and left and ANIM7 to ANIM13 for right and
		// down, seven frames each before DEL.
		UnitAnim[(int)UNIT_ANIM_TYPE.LANCE_U] = new UnitAnim3D[8] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM4, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM5, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM6, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.LANCE_R] = new UnitAnim3D[8] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM7, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM8, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM9, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM10, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM11, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM12, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM13, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.LANCE_D] = new UnitAnim3D[8] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM7, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM8, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM9, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM10, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM11, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM12, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM13, 2f, 1),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 1)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.LANCE_L] = new UnitAnim3D[8] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM4, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM5, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM6, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.POISON] = new UnitAnim3D[8] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM4, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM5, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM6, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 0)
		};
		UnitAnim[(int)UNIT_ANIM_TYPE.RECOVER] = new UnitAnim3D[7] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM1, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM2, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM3, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM4, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM5, 2f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 0)
		};
		// The damage number shows one frame for 30 frames, 30/60 = 0.5 s at AnimRate 1, and is
		// then flagged by DEL.
		UnitAnim[(int)UNIT_ANIM_TYPE.DAMAGE] = new UnitAnim3D[2] {
			new UnitAnim3D((int)UNIT_ANIM_PTN.ANIM0, 30f, 0),
			new UnitAnim3D((int)UNIT_ANIM_PTN.DEL, 0f, 0)
		};
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// 行動範囲の表示を更新
		if (MapObj != null) {
			// Runs every frame once InitMapInfo has set MapObj and rebuilds both overlays from
			// scratch, so changes to the AreaInfo arrays or flags appear on the next frame without
			// any notify call.
			int i, j;
			Area ar;
			// 攻撃範囲表示
			if (DispAreaA && AreaAttack != null && !Hide3D) {
				// Only cells below MapFieldSize are visited, and their markers must exist; this
				// holds when MapFieldSize is no larger than the fs given to InitMapInfo, because
				// cells beyond fs are null.
				for (i=0; i<MapObj.MapFieldSize; i++) {
					for (j=0; j<MapObj.MapFieldSize; j++) {
						// A value of 0 or more marks a cell in range and a negative value hides
						// it; Init is re-run with x=j and y=i on each visible cell every frame.
						if (AreaAttack.area[i*30+j] >= 0) {
							AreaAobj[i*30+j].SetActive(true);
							ar = AreaAobj[i*30+j].GetComponent<Area>();
							ar.Init(MapObj, j, i);
						} else {
							AreaAobj[i*30+j].SetActive(false);
						}
					}
				}
			} else {
				// With the display off, Hide3D set or no AreaInfo stored, every marker in the
				// field is deactivated.
				for (i=0; i<MapObj.MapFieldSize; i++) {
					for (j=0; j<MapObj.MapFieldSize; j++) {
						AreaAobj[i*30+j].SetActive(false);
					}
				}
			}

			// 移動範囲表示
			if (DispAreaM && AreaMove != null && !Hide3D) {
				for (i=0; i<MapObj.MapFieldSize; i++) {
					for (j=0; j<MapObj.MapFieldSize; j++) {
						// Same rule as the attack overlay, read from AreaMove.
						if (AreaMove.area[i*30+j] >= 0) {
							AreaMobj[i*30+j].SetActive(true);
							ar = AreaMobj[i*30+j].GetComponent<Area>();
							ar.Init(MapObj, j, i);
						} else {
							AreaMobj[i*30+j].SetActive(false);
						}
					}
				}
			} else {
				for (i=0; i<MapObj.MapFieldSize; i++) {
					for (j=0; j<MapObj.MapFieldSize; j++) {
						AreaMobj[i*30+j].SetActive(false);
					}
				}
			}
		}
	}

	/*	マップ情報初期化
	 */
	public void InitMapInfo(int no, int fs, UnitSet3D[] uset)
	{
		int i;

		// マップオブジェクトを設定
		GameObject obj;
		// no selects one of the 71 map prefabs. The Map component has to exist before the markers
		// below, because each Area.Init receives it.
		obj = Instantiate(Resources.Load(MapPrefabs[no])) as GameObject;
		MapObj = obj.GetComponent<Map>();
		MapObj.Init(fs);

		// マップグリッドオブジェクトを生成
		switch(fs) {
		// Any size other than 20 or 30 falls through to the 10-cell grid; the grid object's
		// reference is not kept.
		case 10:
		default:
			Instantiate(Resources.Load(GridPrefabs[0]));
			break;
		case 20:
			Instantiate(Resources.Load(GridPrefabs[1]));
			break;
		case 30:
			Instantiate(Resources.Load(GridPrefabs[2]));
			break;
		}

		// カーソルオブジェクトを生成
		obj = (GameObject)Instantiate(CurPref);
		// The cursor comes from the CurPref inspector field, not from Resources.
		CurObj = obj.GetComponent<Cursor>();
		CurObj.Init();

		// 攻撃/移動範囲オブジェクトを生成
		int x, y;
		Area ar;
		// All 900 slots are rewritten. Cells inside fs get fresh, deactivated attack and move
		// markers, and the rest are set to null; with fs 20, for example, slot 25 (x 25, y 0) is
		// null.
		for (y=0; y<30; y++) {
			for (x=0; x<30; x++) {
				if(x < fs && y < fs) {
					AreaAobj[y*30+x] = (GameObject)Instantiate(AreaA);
					AreaMobj[y*30+x] = (GameObject)Instantiate(AreaM);
					ar = AreaAobj[y*30+x].GetComponent<Area>();
					ar.Init(MapObj, x, y);
					ar = AreaMobj[y*30+x].GetComponent<Area>();
					ar.Init(MapObj, x, y);
					AreaAobj[y*30+x].SetActive(false);
					AreaMobj[y*30+x].SetActive(false);
				} else {
					AreaAobj[y*30+x] = null;
					AreaMobj[y*30+x] = null;
				}
			}
		}

		// ユニットを生成
		for(i=0; uset[i].Chr>=0; i++) {
			// uset must end with an entry whose Chr is negative, because the loop has no other
			// bound. Each created Unit is written back into that entry's Id.
			uset[i].Id = CreateUnit(uset[i].Chr, uset[i].FieldPos.x, uset[i].FieldPos.y, uset[i].Dir, uset[i].Hide, uset[i].Type);
		}
	}

	/*	表示/非表示
	 */
	public void Set3DHide(bool sw)
	{
		// Hide3D also hides both range overlays in Update, whatever DispAreaA and DispAreaM say.
		Hide3D = sw;
	}

	/*	カーソル座標設定
	 */
	public void SetCursorPosition(float fx, float fy, float frm = 1f)
	{
		// CurObj is null until InitMapInfo has run, so cursor calls need it first; frm is passed
		// through unchanged.
		CurObj.SetCursorPosition(fx, fy, frm);
	}

	public void MoveCursorPosition(float fx, float fy, float frm = 1f)
	{
		CurObj.MoveCursorPosition(fx, fy, frm);
	}
	
	/*	カーソル表示/非表示
	 */
	public void SetCursorHide(bool sw)
	{
		HideCur = sw;
	}
	
	public bool GetCursorHide()
	{
		return HideCur;
	}
	
	/*	升目表示/非表示
	 */
	public void SetSquareHide(bool sw)
	{
		HideSqr = sw;
	}
	
	public bool GetSquareHide()
	{
		return HideSqr;
	}
	
	/*	カメラ座標設定
	 */
	public void SetCameraPosition(float fx, float fy, float frm = 1f)
	{
		// Camera calls go through the Map component and likewise need InitMapInfo first.
		MapObj.SetCameraPosition(fx, fy, frm);
	}
	
	public void MoveCameraPosition(float fx, float fy, float frm = 1f)
	{
		MapObj.MoveCameraPosition(fx, fy, frm);
	}
	
	/*	マップ表示/非表示
	 */
	public void SetMapHide(bool sw)
	{
		HideMap = sw;
	}
	
	public bool GetMapHide()
	{
		return HideMap;
	}
	
	/*	マップグリッド表示/非表示
	 */
	public void SetMapGridHide(bool sw)
	{
		HideGrid = sw;
	}
	
	public bool GetMapGridHide()
	{
		return HideGrid;
	}
	
	/*	移動範囲情報設定
	 */
	public void SetMoveArea(AreaInfo ai)
	{
		// The AreaInfo is kept by reference, and Update reads its area array each frame with
		// y*30+x indexing.
		AreaMove = ai;
	}

	/*	移動範囲表示設定
	 */
	public void SetMoveAreaDisp(bool sw)
	{
		DispAreaM = sw;
	}

	public bool GetMoveAreaDisp()
	{
		return DispAreaM;
	}

	/*	攻撃範囲情報設定
	 */
	public void SetAttackArea(AreaInfo ai)
	{
		// Same storage rule as SetMoveArea, for the attack overlay.
		AreaAttack = ai;
	}
	
	/*	攻撃範囲表示設定
	 */
	public void SetAttackAreaDisp(bool sw)
	{
		DispAreaA = sw;
	}
	
	public bool GetAttackAreaDisp()
	{
		return DispAreaA;
	}

	/*	ユニット生成
	 * 	返値 : ユニット
	 */
	public Unit CreateUnit(int chr, float fx, float fy, int dir = 0, bool hide = true, int type = 0)
	{
		// chr must be a UNIT_MDL value from 0 to 104, since it indexes both the prefab cache and
		// UnitPrefabs.
		if(UnitObject[chr] == null) {
			UnitObject[chr] = Resources.Load(UnitPrefabs[chr]);
		}

		GameObject obj;
		obj = Instantiate(UnitObject[chr]) as GameObject;
		Unit ut = obj.GetComponent<Unit>();
		ut.ChrNo = chr;
		ut.FieldPos.x = fx;
		ut.FieldPos.y = fy;
		ut.Dir = dir;
		// hide defaults to true, so a unit made with the defaults starts hidden.
		ut.Hide = hide;
		ut.UnitType = type;
		// If all 512 slots are taken, GetEmptyUnitIndex returns 0 and this unit shares slot 0.
		ut.UnitIndex = GetEmptyUnitIndex();
		UnitUse[ut.UnitIndex] = true;

		// Named characters and generic soldiers both need a child called PiC, while ships and
		// effects skip this block. The value is assigned to transform.position, which in Unity is
		// the world position.
		if(ut.ChrNo >= (int)UNIT_MDL.BACHOU && ut.ChrNo <= (int)UNIT_MDL.TOUGAI_F) {
			GameObject piC = ut.transform.FindChild("PiC").gameObject;
			piC.transform.position = new Vector3(0f, 0f, 1.02f);
		} else if(ut.ChrNo >= (int)UNIT_MDL.KEN_MI && ut.ChrNo <= (int)UNIT_MDL.JUJUTU_MR) {
			GameObject piC = ut.transform.FindChild("PiC").gameObject;
			piC.transform.position = new Vector3(0f, 0f, 1.0f);
		}

		// The animation fields are not set here; InitUnitAnimation chooses the sequence from ChrNo
		// and Dir.
		return ut;
	}

	/*	ユニット移動
	 */
	public void MoveUnit(Unit ut, float fx, float fy)
	{
		// fx and fy are offsets added to FieldPos, not a target position.
		int old_dir = ut.Dir;
		ut.FieldPos.x += fx;
		ut.FieldPos.y += fy;

		// The larger offset picks the facing and a tie goes vertical: (1, -1) gives U, (2, 1)
		// gives R, and (0, 0) gives U because fy is not positive.
		if(Mathf.Abs(fy) >= Mathf.Abs(fx)) {
			if(fy > 0) {
				ut.Dir = (int)UNIT_DIR.D;
			} else {
				ut.Dir = (int)UNIT_DIR.U;
			}
		} else {
			if(fx < 0) {
				ut.Dir = (int)UNIT_DIR.L;
			} else {
				ut.Dir = (int)UNIT_DIR.R;
			}
		}
		// The sequence restarts only when the facing changes, so steady movement keeps the idle
		// loop running; a change also replaces any attack in progress with idle.
		if (old_dir != ut.Dir) {
			InitUnitAnimation(ut);
		}
	}

	/*	ユニット座標設定
	 */
	public void SetUnitPosition(Unit ut, float fx, float fy, int dir = 0)
	{
		// Absolute placement. Unlike MoveUnit it sets Dir without restarting the animation, so the
		// current sequence keeps its old facing until InitUnitAnimation runs; the default dir 0 is
		// U.
		ut.FieldPos.x = fx;
		ut.FieldPos.y = fy;
		ut.Dir = dir;
	}

	/*	ユニットアニメーション攻撃パターン設定
	 */
	public void SetUnitAttackAnimation(Unit ut)
	{
		// TOUGAI_F is the last character model. Ships and effects have no attack sequence.
		if(ut.ChrNo <= (int)UNIT_MDL.TOUGAI_F) {
			// This picks ATK_U to ATK_L from the facing. For example, Dir 5 (DR) gives ATK_U + 1,
			// which is ATK_R.
			ut.AnimNo = (int)UNIT_ANIM_TYPE.ATK_U + ut.Dir % 4;
			ut.AnimSeqNo = 0;
		}
	}

	/*	ユニットアニメーション攻撃パターンチェック
	 */
	public bool CheckUnitAttackAnimation(Unit ut)
	{
		// True while one of the four attack sequences is running. Once IDLE switches the unit
		// back to idle, this returns false.
		if(ut.ChrNo <= (int)UNIT_MDL.TOUGAI_F && ut.AnimNo >= (int)UNIT_ANIM_TYPE.ATK_U && ut.AnimNo <= (int)UNIT_ANIM_TYPE.ATK_L) {
			return true;
		}
		return false;
	}

	/*	ユニットアニメーション初期化
	 */
	public void InitUnitAnimation(Unit ut)
	{
		// Models 0 to 92 get IDLE_U to IDLE_L, and ships 93 to 95 get FUNE_U to FUNE_L, in each
		// case chosen by Dir % 4.
		if(ut.ChrNo <= (int)UNIT_MDL.TOUGAI_F) {
			ut.AnimNo = (int)UNIT_ANIM_TYPE.IDLE_U + ut.Dir % 4;
		} else if(ut.ChrNo <= (int)UNIT_MDL.HUNE_M) {
			ut.AnimNo = (int)UNIT_ANIM_TYPE.FUNE_U + ut.Dir % 4;
		} else {
			switch(ut.ChrNo) {
			case (int)UNIT_MDL.MAP_FIRE:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.MAP_FIRE;
				break;
			case (int)UNIT_MDL.ATK_HIT1:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.SWORD;
				break;
			case (int)UNIT_MDL.ATK_HIT2:
				// ATK_HIT2 with Dir L (3) gives LANCE_L, while ATK_HIT1 ignores Dir.
				ut.AnimNo = (int)UNIT_ANIM_TYPE.LANCE_U + ut.Dir % 4;
				break;
			case (int)UNIT_MDL.ARROW:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.ARROW_U + ut.Dir % 4;
				break;
			case (int)UNIT_MDL.SPELL:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.SPELL;
				break;
			case (int)UNIT_MDL.FIRE:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.FIRE;
				break;
			case (int)UNIT_MDL.POISON:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.POISON;
				break;
			case (int)UNIT_MDL.DAMAGE:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.DAMAGE;
				break;
			case (int)UNIT_MDL.RECOVER:
				ut.AnimNo = (int)UNIT_ANIM_TYPE.RECOVER;
				break;
			// Models with no case keep their current AnimNo, but the step and timer below are
			// still reset.
			default:
				break;
			}
		}
		ut.AnimSeqNo = 0;
		ut.AnimWait = 0;
	}

	/*	ユニットアニメーション制御
	 */
	public bool ControlUnitAnimation(Unit ut)
	{
		// AnimNo -1, set by END, means no animation. Otherwise AnimNo and AnimSeqNo must index an
		// existing step.
		if(ut.AnimNo >= 0) {
			// One step per call: a control code is handled in a call of its own that shows nothing
			// new, so a looping sequence spends one extra call on LOOP.
			switch(UnitAnim[ut.AnimNo][ut.AnimSeqNo].Anim) {
			case (int)UNIT_ANIM_PTN.LOOP:
				ut.AnimSeqNo = 0;
				ut.AnimWait = 0;
				break;
			case (int)UNIT_ANIM_PTN.IDLE:
				InitUnitAnimation(ut);
				break;
			// HIDE and DEL leave AnimSeqNo where it is, so the same code is handled again on each
			// later call.
			case (int)UNIT_ANIM_PTN.HIDE:
				ut.Hide = true;
				break;
			case (int)UNIT_ANIM_PTN.END:
				ut.AnimNo = -1;
				break;
			case (int)UNIT_ANIM_PTN.DEL:
				ut.Kill = true;
				break;
			default:
				// Display steps copy the texture and flip on every call, then add scaled frame
				// time; with Time 2, AnimFrame 60 and AnimRate 1 the step advances after 2/60 s.
				ut.TextureNo = UnitAnim[ut.AnimNo][ut.AnimSeqNo].Anim;
				ut.Flip = UnitAnim[ut.AnimNo][ut.AnimSeqNo].Flip;
				ut.AnimWait += Time.deltaTime * AnimRate;
				if(ut.AnimWait >= UnitAnim[ut.AnimNo][ut.AnimSeqNo].Time / AnimFrame) {
					ut.AnimSeqNo ++;
					// AnimWait restarts at 0 rather than keeping the surplus, so time beyond the
					// threshold is dropped.
					ut.AnimWait = 0;
				}
				break;
			}
		}
		// Returns false on every path; callers read the Unit fields for the outcome.
		return false;
	}

	/*	ユニット削除
	 */
	public void DeleteUnit(Unit ut)
	{
		// Only flags the unit: nothing is destroyed here, and its UnitUse slot stays taken until
		// ClearUnitUse.
		ut.Kill = true;	// 削除フラグON
	}

	/*	ユニットアニメーションレート設定
	 */
	public void SetUnitAnimationRate(float rt)
	{
		// Applies to every unit at once, since ControlUnitAnimation reads this one field.
		AnimRate = rt;
	}

	/*	ユニット表示/非表示設定
	 */
	public void SetUnitHide(Unit ut, bool sw)
	{
		ut.Hide = sw;
	}

	public bool GetUnitHide(Unit ut)
	{
		return ut.Hide;
	}

	/*	ユニットターン終了設定
	 */
	public void SetUnitFinish(Unit ut, bool sw)
	{
		ut.Finish = sw;
	}

	public bool GetUnitFinish(Unit ut)
	{
		return ut.Finish;
	}

	/*	ユニットHPバー表示/非表示設定
	 */
	public void SetUnitHPBarHide(Unit ut, bool sw)
	{
		ut.HideHP = sw;
	}

	public bool GetUnitHPBarHide(Unit ut)
	{
		return ut.HideHP;
	}

	/*	ユニットHPバー割合設定
	 */
	public void SetUnitHPRate(Unit ut, float rate)
	{
		// Stored as given, with no clamping.
		ut.HPRate = rate;
	}

	/*	ユニット混乱状態 表示/非表示設定
	 */
	public void SetUnitConfuse(Unit ut, bool sw)
	{
		ut.Confuse = sw;
	}

	public bool GetUnitConfuse(Unit ut)
	{
		return ut.Confuse;
	}

	/*	ユニットダメージ数字 設定
	 */
	public void SetUnitDamageParam(Unit ut, int param)
	{
		ut.Param = param;
	}

	/*	ユニット使用中フラグ取得
	 */
	public bool GetUnitUse(Unit ut) {
		// Reports the slot, not the unit: after ClearUnitUse the slot may be claimed by a new
		// unit, and this then returns true for the old unit as well.
		return UnitUse[ut.UnitIndex];
	}

	/*	未使用ユニットインデックスを取得
	 */
	public int GetEmptyUnitIndex() {
		// Linear scan from 0, so the lowest free slot is reused first.
		for (int i=0; i<512; i++) {
			if (UnitUse[i] == false) {
				return i;
			}
		}
		// 0 also means that no slot is free; the caller cannot tell this apart from a real free
		// slot 0.
		return 0;
	}

	/*	ユニットインデックスを初期化
	 */
	public void ClearUnitUse(int idx) {
		// idx must be from 0 to 511.
		UnitUse[idx] = false;
	}

	/*	ユニット座標整理
	 */
	public void AdjustUnitPosition(Unit ut)
	{
		// ユニット座標調整
		switch(ut.ChrNo) {
		// Only these six effect models are shifted; MAP_FIRE, FIRE, DAMAGE, characters and ships
		// keep WorldPos as it is.
		case (int)UNIT_MDL.ATK_HIT1:		// 剣中央エフェクト
		case (int)UNIT_MDL.ATK_HIT2:		// 槍・戟中央エフェクト
		case (int)UNIT_MDL.ARROW:			// 矢
		case (int)UNIT_MDL.SPELL:			// 錫杖
		case (int)UNIT_MDL.POISON:			// 毒
		case (int)UNIT_MDL.RECOVER:			// 回復数字
			// The offsets are added, so the method must run once per freshly computed WorldPos; a
			// second call moves the effect again by 0.12 and 0.26.
			ut.WorldPos.y += 0.12f;
			ut.WorldPos.z += 0.26f;
			break;
		}
	}
}
