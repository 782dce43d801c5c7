using UnityEngine;

public partial class gmBattle : MonoBehaviour
{

    private Flow m_Flow;

    private Texture2D m_MapTexture;


    private Main Sys;

    // メニュー系--------------------------------------------------------
    private static int MapCursorX;
    /// <summary>
    /// Together with MapCursorX, these cursor values are static, so they belong to the gmBattle
    /// type rather than to one component. Every gmBattle instance reads and writes the same values,
    /// and they keep their last values after the component is destroyed unless something resets
    /// them.
    /// </summary>
    private static int MapCursorY;
    private static float MapCursorPositionX;
    private static float MapCursorPositionY;
    private static float MapCursorPositionMinX;
    private static float MapCursorPositionMinY;
    private static float MapCursorPositionMaxX;
    private static float MapCursorPositionMaxY;
    // メニュー系--------------------------------------------------------
    // バトル系----------------------------------------------------------
    private static int Level;
    /// <summary>
    /// The battle counters below are also static and shared, so a gmBattle partial-class file that
    /// changes one changes it for every instance at once.
    /// </summary>
    private static int UnitPlayer;
    private static int UnitEnemy;
    private static int UnitEnemySoldier;
    private static int UnitEnemySoldierMax;
    private static int UnitCastleP;
    private static int UnitCastleE;
    private static int InfoTurn;
    private static int InfoMapX;
    private static int InfoMapY;
    private static int InfoStage;
    // バトル系----------------------------------------------------------
    // コマンド系----------------------------------------------------------
    private static int SelectUnitNo;
    /// <summary>
    /// The command-selection state lives in static fields instead of being passed between methods,
    /// so the order in which the partial-class methods set and read them matters. A value left from
    /// an earlier selection stays until it is overwritten.
    /// </summary>
    private static int SelectAttackUnitNo;
    private static int SelectUnitMapX;
    private static int SelectUnitMapY;
    private static slgUnit.TypeDir SelectUnitDir;
    private static CommandType SelectUnitCommandType;
    private static int SelectUnitCommandCursor;
    private static int SelectEffectNo;
    private static int SelectUnitAttackCount;
    private static int SelectUnitAttackCutInCount;
    private static int SelectUnitSpecialCount;
    private static bool SelectUnitAttackInit;
    private static bool SelectUnitAttackMove;
    private static bool SelectUnitAttackCutIn;
    private static bool SelectUnitAttackAnim;
    private static bool SelectUnitSpecialEnd;
    private static string SelectUnitMoveDir;
    // コマンド系----------------------------------------------------------
    // ユニット情報系------------------------------------------------------
    private static int UnitInfoNo;
    private static int UnitInfoEnemyNo;
    // ユニット情報系------------------------------------------------------
    // 敵系---------------------------------------------------------------
    private static int AiMoveX;
    private static int AiMoveY;
    private static int AiAttackUnitNo;
    private static int ActionUnitNo;
    // 敵系---------------------------------------------------------------
    // フラグ系------------------------------------------------------------
    private static bool Auto;
    private static bool TurnEnd;
    private static bool FireEnd;
    // フラグ系------------------------------------------------------------
    // メッセージ系----------------------------------------------------------
    private static MessageTypeNo MessageType;
    private static MessageExecNo MessageExec;
    private static int MessageWait;
    // メッセージ系----------------------------------------------------------
    // カットイン系---------------------------------------------------------
    private static CutInExecNo CutInExec;
    private static int CutInWait;
    // カットイン系---------------------------------------------------------
    // ポーズ系------------------------------------------------------------
    private static PauseExecNo PauseExec;
    private static int PauseCursor;
    private static int PauseCursorMax;
    private static int PauseYesNoCursor;
    // ポーズ系------------------------------------------------------------
    // マップ系------------------------------------------------------------
    private static MapExecNo MapExec;
    // マップ系------------------------------------------------------------
    // ボタンガイド系--------------------------------------------------------
    private static ButtonGuideExecNo ButtonGuideExec;
    // ボタンガイド系--------------------------------------------------------
    // リスタート用---------------------------------------------------------
    private static int RestartTurn;
    /// <summary>
    /// These restart values are static, so they outlive the gmBattle instance that set them.
    /// </summary>
    private static int RestartScriptCount;
    private static slgTurn.Type LayoutSetTurnType;
    // リスタート用---------------------------------------------------------

    private gmFade m_Fade = new gmFade();
    /// <summary>
    /// Field initializers create these helper objects when the component is constructed, before any
    /// of its methods such as Awake run, so each gmBattle instance gets its own set.
    /// </summary>
    private slgTurn SLGTurn = new slgTurn();
    private slgMap SLGMap = new slgMap();
    private Battle3D B3D;
    /// <summary>
    /// Both arrays take their lengths from the Max enumeration cast to int. Any index used with
    /// them must stay below that length, or an IndexOutOfRangeException is thrown.
    /// </summary>
    private slgUnit[] SLGUnit = new slgUnit[(int)Max.UNIT];
    private slgEffect[] SLGEffect = new slgEffect[(int)Max.EFFECT];
    /// <summary>
    /// Unlike the unit and effect arrays, which belong to each instance, these model ids are static
    /// and shared by all instances.
    /// </summary>
    private static Unit EffectNumberModelId;
    private static Unit EffectWeaponModelId;
    private static Unit EffectDarkModelId;

    // 表示系
    public GUIStyle Style;
    public Texture  Turn;
    public Texture  Help;
    public Texture  MapInfo;
    public Texture  WinLose;
    public Texture[] UnitInfo;
    public Texture[] UnitInfoFace;
    public Texture[] Command;
    public Texture[] Message;
    public Texture[] CutIn;
    public Texture[] CutInBg;
    public Texture[] PauseMenu;
    public Texture MapTitle;
    public Texture BGuide;

    /// <summary>
    /// These private, non-static fields start at 960 and 544, and each component keeps its own
    /// pair.
    /// </summary>
    private float baseWidth  = 960;
    private float baseHeight = 544;
}
