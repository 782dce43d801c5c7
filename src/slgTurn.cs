/*
 * Reads a stage's unit CSV from Resources in two passes. Init scans each row up to the terminator
 * row to fill slgUnit's per-unit model, type and cut-in tables and up to three script entries,
 * then rewinds. SetUnit then walks the same reader, returning in m_Unit and m_Effect each row
 * whose turn column equals m_Turn. Reaching the terminator again rewinds the reader and ends that
 * pass with false, so the next call starts from the first data row. m_UnitCsvNo counts player, NPC
 * and enemy rows in file order, the same order Init filled slgUnit's tables, so it indexes them
 * for the current unit.
 */
using System.IO;
using UnityEngine;

public class slgTurn
{
    /// <summary>
    /// Fields of one row as decoded by SetUnit; No, X, Y and most Ai slots are already shifted from
    /// the CSV's 1-based numbers to 0-based.
    /// </summary>
    public class TurnUnit
    {
        public int Turn;
        public slgUnit.Type Type;
        public int No;
        public int X;
        public int Y;
        public int Soldier;
        /// <summary>
        /// Six slots filled from columns 6 to 11; slot 1 defaults to 2 when blank and the others to
        /// 0, and slots 2 and 3 keep the raw number while the rest are reduced by one.
        /// </summary>
        public int[] Ai;
    }

    /// <summary>
    /// One 'v' row read by Init: No is the digit after 'v' minus one, UnitNo is -1 when blank, and
    /// Turn is 0 when blank.
    /// </summary>
    public class TurnScript
    {
        public int No;
        public int Turn;
        public int UnitNo;
    }

    /// <summary>
    /// The aliases at the end reuse existing values (FIRST equals PLAYER_SELECT, RESTART equals
    /// UNIT_SET, and so on), so a switch cannot list an alias and its target as separate cases.
    /// </summary>
    public enum Type
    {
        UNIT_SET,
        PLAYER_SELECT,
        PLAYER_COMMAND,
        PLAYER_MOVE_SELECT,
        PLAYER_MOVE,
        PLAYER_ATTACK_SELECT,
        PLAYER_ATTACK,
        ENEMY_COUNTER_PLAYER,
        PLAYER_SPECIAL,
        PLAYER_ACTION_END,
        NPC_ACTION_SELECT,
        NPC_MOVE,
        NPC_ATTACK,
        ENEMY_COUNTER_NPC,
        NPC_SPECIAL,
        NPC_ACTION_END,
        FIRE1,
        ENEMY_ACTION_SELECT,
        ENEMY_MOVE,
        ENEMY_ATTACK,
        PLAYER_COUNTER,
        ENEMY_SPECIAL,
        ENEMY_ACTION_END,
        FIRE2,
        END,
        FIRST = PLAYER_SELECT,
        RESTART = UNIT_SET,
        PLAYER_ATTACK_INIT = PLAYER_ATTACK,
        PLAYER_SPECIAL_COUNTER = PLAYER_SPECIAL,
        NPC_SPECIAL_COUNTER = NPC_SPECIAL,
        ENEMY_SPECIAL_COUNTER = ENEMY_SPECIAL,
        FIRE1_INIT = FIRE1,
        FIRE2_INIT = FIRE2
    }

    /// <summary>
    /// Indexed directly by the stage number in Init and SetUnit, so inserting or removing an entry
    /// shifts every later stage; there is no mi010 entry.
    /// </summary>
    private static string[] CsvFileName =new string[] {"m001", "m002", "m003", "m004", "m005", "m006",
        "m007", "m008", "m009", "m010", "m011", "m012", "m013", "m014", "m015", "m016",
        "m017", "m018", "m019", "m020", "m021", "m022", "m023", "m024", "m025", "m026",
        "m027", "m028", "m029", "m030", "m031", "m032",
        "mo001", "mo002", "mo003", "mo004", "mo005", "mo006",
        "mo007", "mo008", "mo009", "mo010", "mo011", "mo012",
        "mo013",
        "mi001", "mi002", "mi003", "mi004", "mi005", "mi006",
        "mi007", "mi008", "mi009",           "mi011", "mi012",
        "mi013",
        "mr001", "mr002", "mr003", "mr004", "mr005", "mr006",
        "mr007", "mr008", "mr009", "mr010", "mr011", "mr012",
        "mr013", "mr014"
    };
    public int m_Turn;           //処理中のターン数
    public Type m_Type;          //処理中のタイプ
    public TurnUnit m_Unit = new TurnUnit();   //占領後の拠点処理
    public slgEffect.Type m_Effect;    //エフェクトタイプ
    /// <summary>
    /// Starts at -1 and rises once per player, NPC or enemy row SetUnit passes, so it is 0 after
    /// the first such row; reset to -1 on each rewind.
    /// </summary>
    public int m_UnitCsvNo = -1;   //Unit.CsvDataの要素数
    /// <summary>
    /// Raised by SetUnit to the largest turn column seen; SetUnit stops for good once a pass ends
    /// with m_Turn equal to it.
    /// </summary>
    public int m_CsvTurnMax=1;   //CsvDataの最大ターン数
    public TurnScript[] m_Script = new TurnScript[(int)Max.SCRIPT] { new TurnScript(), new TurnScript(), new TurnScript() };       //スクリプト情報
    /// <summary>
    /// Init does not reset this; it adds one per 'v' row until Max.SCRIPT is reached, after which
    /// further 'v' rows are ignored.
    /// </summary>
    public int m_ScriptCount;    //スクリプト数
    public enum Max
    {
        SCRIPT = 3
    }

    private StringReader m_CsvReader;            //CSVの文章
    private string[] m_CsvData = new string[15]; //CS内の情報
    /// <summary>
    /// Index of the next column to read in m_CsvData; the parsers advance it one column at a time.
    /// </summary>
    private int m_CsvDataCount;                  //CS内の情報数
    public bool m_CsvEnd;                        //CS終了判
    private int m_Stage;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int turn,Type type,int stage)
    {
        m_Turn = turn;
        m_Type = type;
        m_Stage = stage;

        //CSVから情報取得
        string tFilePath = string.Format("CSV/unit/{0}", CsvFileName[stage]);
        // The Resources path is relative to a Resources folder and carries no extension.
        TextAsset tCsvText = Resources.Load(tFilePath) as TextAsset;
        m_CsvReader = new StringReader(tCsvText.text);
        // The first line is a header and is dropped.
        string tLineBuffer = m_CsvReader.ReadLine();
        m_CsvData = tLineBuffer.Split(',');
        slgUnit.CsvModelNoCount = 0;
        // Ends only at a row whose first column begins with 'e' and is longer than one character;
        // that row marks the end of the data.
        while (true)
        {
            tLineBuffer = m_CsvReader.ReadLine();
            m_CsvData = tLineBuffer.Split(',');
            m_CsvDataCount = 0;
            slgUnit.Type tType = (slgUnit.Type)(-1);
            bool tScript = false;

            // Only the first character of column 0 picks the row kind; rows starting with other
            // letters, such as 'k' or 'f', add nothing here.
            switch (m_CsvData[m_CsvDataCount][0])
            {
                case 'n':
                    tType = slgUnit.Type.NPC;
                    break;
                case 'p':
                    tType = slgUnit.Type.PLAYER;
                    break;
                case 'e':
                    if (m_CsvData[m_CsvDataCount].Length == 1)
                    {
                        tType = slgUnit.Type.ENEMY;
                    }
                    else
                    {
                        // Rewinds and skips the header again so SetUnit begins at the first data
                        // row.
                        m_CsvReader = new StringReader(tCsvText.text);
                        tLineBuffer = m_CsvReader.ReadLine();
                        m_CsvData = tLineBuffer.Split(',');
                        return;
                    }
                    break;
                case 'v':
                    //スクリプト
                    if (m_ScriptCount == (int)Max.SCRIPT)
                    {
                        break;
                    }
                    tScript = true;
                    // Only the single character after 'v' is read, so 'v2' gives No 1.
                    tFilePath = string.Format("{0}", m_CsvData[m_CsvDataCount][1]);
                    m_Script[m_ScriptCount].No = int.Parse(tFilePath) - 1;
                    break;
            }
            if (tType != (slgUnit.Type)(-1))
            {
                m_CsvDataCount++;

                //モデル名
                tFilePath = m_CsvData[m_CsvDataCount].Replace("s", string.Empty);
                // Column 1 is a 1-based unit data number with any 's' removed; for example 's12'
                // reads slgUnit.Data[11].
                slgUnit.CsvModelNo[slgUnit.CsvModelNoCount] = slgUnit.Data[int.Parse(tFilePath) - 1].ModelNo;
                // Only the first unit row sets the ship flag, from whether its column 1 held an
                // 's'.
                if (slgUnit.CsvModelNoCount == 0)
                {
                    //船
                    slgUnit.CsvModelNoShip = m_CsvData[m_CsvDataCount].IndexOf('s') != -1;
                    m_CsvDataCount++;
                }
                slgUnit.CsvType[slgUnit.CsvModelNoCount] = tType;//ユニットタイプ
                slgUnit.CsvCutIn[slgUnit.CsvModelNoCount] = slgUnit.Data[int.Parse(tFilePath) - 1].CutIn;//カットイン
                slgUnit.CsvModelNoCount++;
            }
            if (tScript)
            {
                //スクリプト
                m_CsvDataCount++;
                // For a 'v' row, column 1 is the unit number and column 2 the turn.
                m_Script[m_ScriptCount].UnitNo = m_CsvData[m_CsvDataCount].Length == 0 ? -1 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
                m_CsvDataCount++;
                m_Script[m_ScriptCount].Turn = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]);
                m_ScriptCount++;
            }
        }
    }

    /// <summary>
    /// ユニットのセットアップ
    /// </summary>
    public bool SetUnit()
    {
        // Returns false without reading once the last turn has been passed.
        if (m_CsvEnd)
        {
            return false;
        }
        // Rows for other turns are still decoded so the max-turn and unit-count bookkeeping
        // follows the file order.
        do
        {
            //CSVから情報取得
            string tLineBuffer = m_CsvReader.ReadLine();
            m_CsvData = tLineBuffer.Split(',');
            m_CsvDataCount = 0;
            // Cleared for every row, so a 'v' row, or a 'k' row with another second letter, leaves
            // Type NONE.
            m_Unit.Type = slgUnit.Type.NONE;
            m_Effect = slgEffect.Type.NONE;
            switch (m_CsvData[m_CsvDataCount][0])
            {
                case 'n':
                    m_Unit.Type = slgUnit.Type.NPC;
                    break;
                case 'p':
                    m_Unit.Type = slgUnit.Type.PLAYER;
                    break;
                case 'e':
                    if (m_CsvData[m_CsvDataCount].Length == 1)
                    {
                        m_Unit.Type = slgUnit.Type.ENEMY;
                    }
                    else
                    {
                        // End of data: the unit counter and reader start over for the next pass.
                        m_UnitCsvNo = -1;
                        string tFilePath = string.Format("CSV/unit/{0}", CsvFileName[m_Stage]);
                        TextAsset tCsvText = Resources.Load(tFilePath) as TextAsset;
                        m_CsvReader = new StringReader(tCsvText.text);
                        tLineBuffer = m_CsvReader.ReadLine();
                        m_CsvData = tLineBuffer.Split(',');
                        // m_CsvEnd is set only when this pass was for the highest turn seen, so
                        // lower turns keep cycling.
                        if (m_CsvTurnMax == m_Turn)
                        {
                            m_CsvEnd = true;
                        }
                        return false;
                    }
                    break;
                case 'k':
                    switch (m_CsvData[m_CsvDataCount][1])
                    {
                        case 'e':
                            m_Unit.Type = slgUnit.Type.CASTLE_E;
                            break;
                        case 'p':
                            m_Unit.Type = slgUnit.Type.CASTLE_P;
                            break;
                    }
                    break;
                case 'f':
                    m_Effect = slgEffect.Type.FIRE;
                    break;
                case 'v':
                    break;

            }
            m_CsvDataCount++;
            // A blank unit column gives No 0 rather than -1.
            if (m_CsvData[m_CsvDataCount].Length != 0)
            {
                string tFilePath = m_CsvData[m_CsvDataCount].Replace("s", string.Empty);
                m_Unit.No = int.Parse(tFilePath) - 1;
            }
            else
            {
                m_Unit.No = 0;
            }
            m_CsvDataCount++;
            m_Unit.Turn = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]);
            //CSVの最大ターン数設定
            if (m_Unit.Turn > m_CsvTurnMax)
            {
                m_CsvTurnMax = m_Unit.Turn;
            }
            // Castle, fire and script rows are not counted, matching Init, which added table
            // entries only for these three kinds.
            switch(m_Unit.Type)
            {
                case slgUnit.Type.PLAYER:
                case slgUnit.Type.NPC:
                case slgUnit.Type.ENEMY:
                    m_UnitCsvNo++;
                    break;
            }
        } while (m_Unit.Turn != m_Turn); //処理中のターンと同じか

        // Columns 3 and 4 are 1-based map coordinates; '5' and '7' give X 4 and Y 6, and blank
        // gives 0.
        m_CsvDataCount++;
        m_Unit.X = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
        m_CsvDataCount++;
        m_Unit.Y = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
        m_CsvDataCount++;
        // A soldier column starting with 'l' is read as 0, like a blank one.
        m_Unit.Soldier = m_CsvData[m_CsvDataCount].Length == 0 || m_CsvData[m_CsvDataCount][0] == 'l' ? 0 : int.Parse(m_CsvData[m_CsvDataCount]);
        m_CsvDataCount++;
        m_Unit.Ai = new int[6];
        m_Unit.Ai[0] = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
        m_CsvDataCount++;
        // A blank column 7 gives 2, the same as a written '3' after the shift.
        m_Unit.Ai[1] = m_CsvData[m_CsvDataCount].Length == 0 ? 2 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
        m_CsvDataCount++;
        m_Unit.Ai[2] = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]);
        m_CsvDataCount++;
        m_Unit.Ai[3] = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]);
        m_CsvDataCount++;
        m_Unit.Ai[4] = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
        m_CsvDataCount++;
        m_Unit.Ai[5] = m_CsvData[m_CsvDataCount].Length == 0 ? 0 : int.Parse(m_CsvData[m_CsvDataCount]) - 1;
        return true;
    }
}
