/*
 * Holds one board unit's stats and state for a tile-based battle. The values come from the static
 * Data and KindData tables, and the unit's own methods then drive it. Init copies a Data row
 * chosen by number, adds the kind's attack rate, move and range, applies move and range specials,
 * and places the unit at the centre of a 16-unit tile. Movement is InitMove with a direction
 * string, then repeated CheckMove calls, each moving the position by m_MoveRate until the string
 * is used up. Combat is InitAttack on the attacker, then SetDamage and SubSoldier on the defender
 * with the attacker passed by ref. HealSoldier restores soldiers up to the starting maximum.
 */
using UnityEngine;

/// <summary>
/// ゲームの単位あたり情報
/// </summary>
public class slgUnit
{
    /// <summary>
    /// Kind-given trait that Init copies into m_Ability from KindData. InitAttack gives ATTACK2 a
    /// base of two attacks instead of one; in this class the other values are only stored.
    /// </summary>
    public enum Ability
    {
        NONE,
        ATTACK2,        // 二回攻撃
        COUNTER,        // 常時反撃
        RANGE3,         // ３攻撃
        FAR,            // 遠距離スキル
        PASS,           // すり抜けスキル
        BACK,           // 背後攻撃
        LINE,           // 横陣攻撃
    }

    /// <summary>
    /// AI settings that Init reads from the first two entries of its ai array. A1 and B1 are both
    /// 0, so A2 and B2 are both 1 and so on. A cast from int cannot tell the two rows apart, and
    /// comparisons treat matching members as equal.
    /// </summary>
    public enum Ai
    {
        A1 = 0,
        A2,
        A3,
        A4,
        A5,
        B1 = 0,
        B2,
        B3,
        B4,
    }

    /// <summary>
    /// Result of the critical roll in SetDamage. NORMAL keeps the 2x multiplier (3x when the
    /// attacker has C_ATTACK) and SUPER forces 3x. SubSoldier treats both as a hit for its panic
    /// checks.
    /// </summary>
    public enum Critical
    {
        NONE,
        NORMAL,
        SUPER
    }

    /// <summary>
    /// Selects how SetDamage gets m_Damage. NORMAL runs the stat formula, S2000 and FIRE set 2000
    /// and 1000, and DEATH copies the current soldier count so that SubSoldier drops it to zero.
    /// Only NORMAL damage can cause panic.
    /// </summary>
    public enum DamageType
    {
        NORMAL,
        S2000,
        FIRE,
        DEATH
    }

    /// <summary>
    /// HealSoldier adds 20 percent of the current soldiers for S20 and a flat 30000 for S30000, and
    /// caps both at m_SoldierMax.
    /// </summary>
    public enum HealType
    {
        S20,
        S30000
    }

    /// <summary>
    /// Values double as indexes into KindData, so their order must match that table row for row.
    /// Data rows store a kind as its int value, for example 2 for LANCE.
    /// </summary>
    public enum Kind
    {
        NONE,
        SWORD,      // 剣
        LANCE,      // 槍
        GEKI,       // 戟
        ARROW,      // 弓
        HORSE1,     // 騎馬１
        HORSE2,     // 騎馬２
        HORSE3,     // 騎馬３
        MAGIC       // 術
    }

    /// <summary>
    /// SPECIAL and CASTLE_NO share the value 3 and size the per-unit m_Special and m_CastleNo
    /// arrays. CSV_MODEL_NO sizes the three static Csv arrays. The special loops use SPECIAL as
    /// their bound, which matches the three special columns of each Data row.
    /// </summary>
    public enum Max
    {
        SPECIAL = 3,
        CASTLE_NO = 3,
        CSV_MODEL_NO = 100
    }

    /// <summary>
    /// Data rows store specials as ints cast to this enum, so each name's position fixes its
    /// number: 10 is ATTACK2_1, 25 RANGE1, 28 MOVE1 and 37 MAGIC. Inserting a value in the middle
    /// would shift every special in the table.
    /// </summary>
    public enum Special
    {
        NONE,
        CRITICAL1,  // 大切断
        CRITICAL2,  // 切断
        CRITICAL3,  // 突撃
        ATTACK1,    // 雷撃
        ATTACK2,    // 剛撃
        ATTACK3,    // 魔聖
        A_ATTACK1,  // 攻撃土特
        A_ATTACK2,  // 攻撃陸特
        A_ATTACK3,  // 攻撃海特
        ATTACK2_1,  // 竜闘
        ATTACK2_2,  // 飛撃
        ATTACK2_3,  // 執念
        PANIC1,     // 怯懦
        PANIC2,     // 臆病
        PANIC3,     // 驚懼
        H_ATTACK1,  // 騎乗鬼神
        H_ATTACK2,  // 騎乗武神
        H_ATTACK3,  // 騎乗特防
        L_ATTACK1,  // 槍攻鬼神
        L_ATTACK2,  // 槍攻武神
        L_ATTACK3,  // 槍攻特防
        J_ATTACK1,  // 戦隊鬼神
        J_ATTACK2,  // 戦隊武神
        J_ATTACK3,  // 戦隊特防
        RANGE1,     // 観射
        RANGE2,     // 超射
        RANGE3,     // 一騎当千
        MOVE1,      // 戦玉
        MOVE2,      // 神行
        MOVE3,      // 急襲
        C_ATTACK,   // 勇功
        DAMAGE,     // 設置兵器
        STOP,       // 兵力再建１
        SOLDIER_UP, // 兵力再建２
        DEFENSE_UP, // 防守
        DEFENSE_DOWN,
        MAGIC,
        HEAL
    }

    /// <summary>
    /// Side of a unit. PLAYER, NPC and ENEMY units can be panicked by SubSoldier; the castle types
    /// take damage without that check.
    /// </summary>
    public enum Type
    {
        PLAYER,
        NPC,
        ENEMY,
        CASTLE_P,
        CASTLE_E,
        NONE
    }

    /// <summary>
    /// Facing. The move digits '0' to '7' in CheckMove map to these values in this same order, and
    /// InitAttack picks one from where the target's tile lies.
    /// </summary>
    public enum TypeDir
    {
        U,
        R,
        D,
        L,
        UR,
        DR,
        DL,
        UL,
    }

    //--------------------------------

    /// <summary>
    /// 静的データ
    /// </summary>
    public class Param
    {
        /// <summary>
        /// One row of Data, read by Init through the unit number. Both corrections must be 1 to 3
        /// because Init uses them minus one as an index into DefenseCorrection. In each Data row
        /// All equals Leadership plus Power plus Brain, for example 88 + 72 + 70 = 230.
        /// </summary>
        public string Name;
        public int Leadership;
        public int Power;
        public int PowerCorrection;
        public int Brain;
        public int BrainCorrection;
        public int All;
        public int Kind;
        public int ModelNo;
        public int Special1;
        public int Special2;
        public int Special3;
        public int CutIn;

        /// <summary>
        /// Arguments map one to one onto the fields in declaration order, which is also the column
        /// order of the Data rows.
        /// </summary>
        public Param(string name, int lea, int pow, int powc, int bra, int brac, int all, int kind, int mno,
            int s1, int s2, int s3, int cut)
        {
            Name = name;
            Leadership = lea;
            Power = pow;
            PowerCorrection = powc;
            Brain = bra;
            BrainCorrection = brac;
            All = all;
            Kind = kind;
            ModelNo = mno;
            Special1 = s1;
            Special2 = s2;
            Special3 = s3;
            CutIn = cut;
        }
    }

    /// <summary>
    /// Per-kind combat and movement values, indexed by the Kind value. Init copies them into
    /// m_AttackRate, m_Move, m_Ability and m_AttackRange[1].
    /// </summary>
    private class KindParam
    {
        public float Attack;
        public int Move;
        public Ability Ability;
        public int Range;

        public KindParam(float atk, int mov, Ability abi, int ran)
        {
            Attack = atk;
            Move = mov;
            Ability = abi;
            Range = ran;
        }
    }

    /// <summary>
    /// Unit table indexed by the no argument of Init, so reordering rows changes which unit each
    /// number selects. Several rows repeat the same stats with a different ModelNo. The last row
    /// has zero stats, kind 0 and corrections of 1, so Init maps it to the NONE kind with no
    /// correction.
    /// </summary>
    public static Param[] Data = new Param[] {
        new Param("劉備",       88,  72, 2,  70, 2, 230, 1, 213,  1, 29, 36,  1),    // 劉備
        new Param("関羽",       95,  98, 3,  74, 2, 267, 3, 214,  8, 10, 29,  2),    // 関羽
        new Param("張飛",       85, 100, 3,  28, 1, 213, 2, 215,  7, 10, 30,  3),    // 張飛
        new Param("趙雲",       97,  97, 3,  72, 2, 266, 6, 216, 35, 10,  2,  4),    // 趙雲
        new Param("黄忠",       80,  88, 2,  48, 1, 216, 4, 217, 10, 26, 29,  5),    // 黄忠
        new Param("馬超",       96,  98, 3,  55, 1, 249, 7, 218,  7, 28,  5,  6),    // 馬超
        new Param("諸葛亮",     85,  32, 1, 100, 3, 217, 8, 219, 13, 26, 29,  7),    // 諸葛亮
        new Param("ホウ統",     90,  48, 1,  99, 3, 237, 8, 220, 13, 25,  3,  8),    // ホウ統
        new Param("馬岱",       86,  84, 2,  69, 2, 239, 7, 221, 17, 28, 22,  9),    // 馬岱
        new Param("周倉",       82,  83, 2,  42, 1, 207, 3, 222,  9, 30,  6, 10),    // 周倉
        new Param("魏延",       76,  91, 2,  38, 1, 205, 3, 223, 31, 11, 36, 11),    // 魏延
        new Param("張任",       91,  83, 2,  76, 2, 250, 4, 224, 12, 27,  3, 12),    // 張任
        new Param("孟獲",       82,  93, 3,  20, 1, 195, 3, 225,  5,  2, 19, 13),    // 孟獲
        new Param("馬謖",       83,  63, 1,  93, 3, 239, 8, 226, 15, 27, 12, 14),    // 馬謖
        new Param("キョウ",     80,  85, 2,  85, 3, 250, 1, 227, 14, 35,  0, 15),    // キョウ
        new Param("姜尚",      100,  90, 2, 100, 3, 290, 1, 228, 37, 13,  1, 16),    // 姜尚
        new Param("曹操",      100,  84, 2,  97, 3, 281, 1, 229,  4, 13, 35, 17),    // 曹操
        new Param("夏候惇",     85,  94, 3,  80, 2, 259, 6, 230, 36,  3, 22, 18),    // 夏候惇
        new Param("夏侯淵",     95,  96, 2,  85, 2, 276, 4, 231, 10, 25, 35, 19),    // 夏侯淵
        new Param("曹仁",       82,  88, 3,  40, 1, 210, 3, 232, 31, 20,  2, 20),    // 曹仁
        new Param("賈ク",       90,  20, 2,  99, 3, 209, 8, 233, 13, 27, 29, 21),    // 賈ク
        new Param("張遼",       95,  97, 3,  64, 2, 256, 7, 234, 16, 28,  5, 22),    // 張遼
        new Param("許チョ",     86,  99, 3,  20, 1, 205, 2, 235,  7, 31, 19, 23),    // 許チョ
        new Param("張コウ",     86,  93, 2,  74, 2, 253, 6, 236, 20, 28, 16, 24),    // 張コウ
        new Param("徐晃",       91,  94, 2,  75, 2, 260, 3, 237, 11,  5, 36, 25),    // 徐晃
        new Param("楽進",       81,  89, 2,  40, 1, 210, 3, 238, 17, 20, 23, 26),    // 楽進
        new Param("李典",       90,  83, 2,  70, 2, 243, 2, 239, 15, 12,  3, 27),    // 李典
        new Param("満寵",       84,  78, 2,  80, 2, 242, 4, 240,  9, 30, 24, 28),    // 満寵
        new Param("于禁",       85,  79, 2,  82, 2, 246, 4, 241, 18,  3, 27, 29),    // 于禁
        new Param("司馬懿",     88,  30, 1,  98, 3, 216, 8, 242, 13, 11, 30, 30),    // 司馬懿
        new Param("トウ艾",     92,  91, 2,  94, 3, 277, 1, 243,  2, 10, 28, 31),    // トウ艾
        new Param("カク昭",     84,  64, 1,  90, 3, 238, 8, 244, 24, 30,  6, 32),    // カク昭
        new Param("鍾会",       81,  40, 1,  92, 3, 213, 8, 245,  3, 18, 26, 33),    // 鍾会
        new Param("華佗",       40,  20, 1,  90, 3, 150, 8, 246, 34,  0,  0, 34),    // 華佗
        new Param("ホウ徳",     85,  97, 2,  60, 1, 242, 7, 247, 17, 20, 28, 35),    // ホウ徳
        new Param("周瑜",       95,  65, 2,  99, 3, 259, 8, 248, 13, 25,  3, 36),    // 周瑜
        new Param("呂蒙",       90,  80, 2,  85, 2, 255, 2, 249,  2,  5, 14, 37),    // 呂蒙
        new Param("陸遜",       95,  40, 1,  98, 3, 233, 8, 250, 13, 25, 20, 38),    // 陸遜
        new Param("甘寧",       91,  97, 3,  38, 1, 226, 2, 251,  7, 10, 35, 39),    // 甘寧
        new Param("蒋欽",       87,  88, 2,  58, 1, 233, 4, 252, 25, 18, 21, 40),    // 蒋欽
        new Param("周泰",       75,  91, 3,  30, 1, 196, 3, 253,  5,  9, 36, 41),    // 周泰
        new Param("凌統",       89,  92, 2,  72, 2, 253, 6, 254,  3,  6, 29, 42),    // 凌統
        new Param("徐盛",       84,  86, 2,  68, 2, 238, 3, 255, 17,  3, 24, 43),    // 徐盛
        new Param("朱桓",       88,  82, 2,  71, 2, 241, 1, 256,  6, 28, 12, 44),    // 朱桓
        new Param("黄蓋",       80,  82, 2,  38, 1, 200, 2, 257, 31, 16, 35, 45),    // 黄蓋
        new Param("韓当",       80,  82, 2,  38, 1, 200, 6, 258, 31, 19, 35, 46),    // 韓当
        new Param("程普",       80,  82, 2,  38, 1, 200, 3, 259, 31, 22, 35, 47),    // 程普
        new Param("劉備軍槍",   40,  50, 1,  40, 1, 130, 2,  11,  0,  0,  0,  0),
        new Param("劉備軍戟",   40,  50, 1,  40, 1, 130, 3,  12,  0,  0,  0,  0),
        new Param("劉備軍弓",   40,  50, 1,  40, 1, 130, 4,  13,  0,  0,  0,  0),
        new Param("劉備軍騎",   40,  50, 1,  40, 1, 130, 5,  14,  0,  0,  0,  0),
        new Param("曹操軍槍",   50,  55, 1,  35, 1, 140, 2,  21,  0,  0,  0,  0),
        new Param("曹操軍戟",   50,  55, 1,  35, 1, 140, 3,  22,  0,  0,  0,  0),
        new Param("曹操軍弓",   50,  55, 1,  35, 1, 140, 4,  23,  0,  0,  0,  0),
        new Param("曹操軍騎",   50,  55, 1,  35, 1, 140, 5,  24,  0,  0,  0,  0),
        new Param("呉軍槍",     45,  50, 1,  30, 1, 125, 2,  31,  0,  0,  0,  0),
        new Param("呉軍戟",     45,  50, 1,  30, 1, 125, 3,  32,  0,  0,  0,  0),
        new Param("呉軍弓",     45,  50, 1,  30, 1, 125, 4,  33,  0,  0,  0,  0),
        new Param("呉軍騎",     45,  50, 1,  30, 1, 125, 5,  34,  0,  0,  0,  0),
        new Param("蜀軍槍",     40,  50, 1,  40, 1, 130, 2,  11,  0,  0,  0,  0),
        new Param("蜀軍戟",     40,  50, 1,  40, 1, 130, 3,  12,  0,  0,  0,  0),
        new Param("蜀軍弓",     40,  50, 1,  40, 1, 130, 4,  13,  0,  0,  0,  0),
        new Param("蜀軍騎",     40,  50, 1,  40, 1, 130, 5,  14,  0,  0,  0,  0),
        new Param("魏軍槍",     50,  55, 1,  35, 1, 140, 2,  21,  0,  0,  0,  0),
        new Param("魏軍戟",     50,  55, 1,  35, 1, 140, 3,  22,  0,  0,  0,  0),
        new Param("魏軍弓",     50,  55, 1,  35, 1, 140, 4,  23,  0,  0,  0,  0),
        new Param("魏軍騎",     50,  55, 1,  35, 1, 140, 5,  24,  0,  0,  0,  0),
        new Param("劉璋軍槍",   40,  40, 1,  30, 1, 110, 2,  41,  0,  0,  0,  0),
        new Param("劉璋軍戟",   40,  40, 1,  30, 1, 110, 3,  42,  0,  0,  0,  0),
        new Param("劉璋軍弓",   40,  40, 1,  30, 1, 110, 4,  43,  0,  0,  0,  0),
        new Param("劉璋軍騎",   40,  40, 1,  30, 1, 110, 5,  44,  0,  0,  0,  0),
        new Param("南蛮軍槍",   40,  60, 1,  20, 1, 120, 2,  41,  0,  0,  0,  0),
        new Param("南蛮軍戟",   40,  60, 1,  20, 1, 120, 3,  42,  0,  0,  0,  0),
        new Param("南蛮軍弓",   40,  60, 1,  20, 1, 120, 4,  43,  0,  0,  0,  0),
        new Param("張魯軍術",   30,  30, 1,  40, 1, 100, 8,  47,  0,  0,  0,  0),
        new Param("山越槍",     40,  40, 1,  40, 1, 120, 2,  41, 28,  0,  0,  0),
        new Param("山越戟",     40,  40, 1,  40, 1, 120, 3,  42, 28,  0,  0,  0),
        new Param("山越弓",     40,  40, 1,  40, 1, 120, 4,  43, 28,  0,  0,  0),
        new Param("山越術",     40,  40, 1,  60, 1, 140, 8,  47, 28,  0,  0,  0),
        new Param("山賊",       30,  40, 1,  20, 1,  90, 2,  41,  0,  0,  0,  0),
        new Param("呂雉",      150, 150, 1, 150, 1, 450, 8, 260, 32, 25, 38, 48),
        new Param("于吉",      120, 120, 1, 120, 1, 360, 8, 261, 33, 25, 28, 49),
        new Param("海賊",       30,  40, 1,  20, 1,  90, 2,  41,  0,  0,  0,  0),
        new Param("姜維",       80,  85, 2,  85, 3, 250, 1, 227, 14, 35,  0, 15),   // キョウ
        new Param("ホウ徳",     85,  97, 2,  60, 1, 242, 7, 247, 17, 20, 28, 35),   // ホウ徳
        new Param("涼州軍",     50,  70, 1,  25, 1, 145, 7,  46,  0,  0,  0,  0),   
        new Param("張遼",       95,  97, 3,  64, 2, 256, 7, 207, 16, 28,  5, 22),   // 張遼＊
        new Param("夏候惇",     85,  94, 3,  80, 2, 259, 6, 210, 36, 11, 22, 18),   // 夏候惇＊
        new Param("邪晶",      150, 150, 1, 150, 1, 450, 8, 212, 32, 25, 38, 48),   // 邪晶＊
        new Param("馬超",       96,  98, 3,  55, 1, 249, 7, 202,  7, 28,  5,  6),   // 馬超＊
        new Param("姜尚",      100,  90, 2, 100, 3, 290, 1, 201, 37, 13,  1, 16),   // 姜尚＊
        new Param("夏侯淵",     95,  96, 2,  85, 2, 276, 4, 209, 10, 25, 35, 19),   // 夏候淵＊
        new Param("馬超",       96,  98, 3,  55, 1, 249, 7, 202,  7, 28,  5,  6),   // 馬超＊
        new Param("趙雲",       97,  97, 3,  72, 2, 266, 6, 203, 35, 10,  2,  4),   // 趙雲＊
        new Param("孟獲",       82,  93, 3,  20, 1, 195, 3, 204,  5,  2, 19, 13),   // 孟獲＊
        new Param("甘寧",       91,  97, 3,  38, 1, 226, 2, 211,  7, 10, 35, 39),   // 甘寧＊
        new Param("賈ク",       90,  20, 2,  99, 3, 209, 8, 206, 13, 27, 29, 21),   // 賈ク＊
        new Param("トウ艾",     92,  91, 2,  94, 3, 277, 1, 208,  2, 10, 28, 31),   // トウ艾＊
        new Param("ホウ統",     90,  48, 1,  99, 3, 237, 8, 205, 13, 25,  3,  8),   // ホウ統＊
        new Param("拠点",        0,   0, 1,   0, 1,   0, 0,   0,  0,  0,  0,  0)};

    /// <summary>
    /// One row per Kind, in enum order. For a LANCE unit (kind 2) Init takes attack rate 0.3, move
    /// 5, the COUNTER ability and range 0. ARROW and MAGIC are the only kinds with a nonzero range,
    /// 1 and 2.
    /// </summary>
    private static KindParam[] KindData = new KindParam[] {
        new KindParam(0.1f, 1, Ability.NONE, 0),
        new KindParam(0.2f, 5, Ability.ATTACK2, 0),
        new KindParam(0.3f, 5, Ability.COUNTER, 0),
        new KindParam(0.2f, 5, Ability.RANGE3, 0),
        new KindParam(0.2f, 5, Ability.FAR, 1),
        new KindParam(0.2f, 7, Ability.NONE, 0),
        new KindParam(0.2f, 9, Ability.PASS, 0),
        new KindParam(0.4f, 6, Ability.BACK, 0),
        new KindParam(0.3f, 6, Ability.LINE, 2)
    };

    //--------------------------------
    public bool           m_Use;

    public Type           m_Type;
    public int            m_No;
    public int            m_Leadership;
    public int            m_Power;
    public int            m_PowerCorrection;
    public int            m_Brain;
    public int            m_BrainCorrection;
    public int            m_All;
    public Kind           m_Kind;
    /// <summary>
    /// Holds the three Data special columns in order. Every special check loops over all three
    /// slots, so a special counts once for each slot it fills.
    /// </summary>
    public Special[]      m_Special = new Special[(int)Max.SPECIAL];

    public Unit           m_ModelId;
    public int            m_ModelNo;
    public static int[]   CsvModelNo = new int[(int)Max.CSV_MODEL_NO];
    public static Type[]  CsvType = new Type[(int)Max.CSV_MODEL_NO];
    public static int[]   CsvCutIn = new int[(int)Max.CSV_MODEL_NO];
    public static int     CsvModelNoCount = 0;
    public static bool    CsvModelNoShip = false;
    public int            m_ModelCsvNo;

    public int            m_CutIn;

    /// <summary>
    /// Current soldiers. SubSoldier floors this at 0 and HealSoldier caps it at m_SoldierMax, which
    /// Init sets to the starting count.
    /// </summary>
    public int            m_Soldier;
    public int            m_SoldierMax;

    /// <summary>
    /// Init fills this and the four ints below from the first six entries of its ai array, in field
    /// order.
    /// </summary>
    public Ai[]           m_Ai = new Ai[2];
    public int            m_AiTurnDel;
    public int            m_AiTurnStop;
    public int            m_AiX;
    public int            m_AiY;

    public int            m_Level;
    /// <summary>
    /// Number of strikes for the current attack, set by InitAttack.
    /// </summary>
    public int            m_AttackCount;
    
    /// <summary>
    /// Results of the last SetDamage call, which SubSoldier reads. HealSoldier reuses m_Damage for
    /// the amount it heals.
    /// </summary>
    public DamageType     m_DamageType;
    public int            m_Damage;
    public Critical       m_Critical;

    public int            m_Move;
    public Ability        m_Ability;
    /// <summary>
    /// Init sets the two slots separately: [1] comes from the kind and [0] counts the RANGE1 to
    /// RANGE3 specials.
    /// </summary>
    public int[]          m_AttackRange = new int[2];

    /// <summary>
    /// Tile coordinates. CheckMove updates them only when a full 16-unit step ends, so during a
    /// step they still name the tile being left.
    /// </summary>
    public int            m_MapX;
    public int            m_MapY;
    /// <summary>
    /// m_MoveCount is the distance covered in the current step, from 0 up to 16; m_MoveDirCount is
    /// the index of the next digit in m_MoveDir.
    /// </summary>
    public int            m_MoveCount;
    public int            m_MoveDirCount;
    public TypeDir        m_Dir;
    public string         m_MoveDir;
    /// <summary>
    /// CheckMove sets m_MoveEnd to true when the final step of the path lands.
    /// </summary>
    public bool           m_MoveEnd;
    public bool           m_AttackEnd;
    public bool           m_ActionEnd;
    public bool           m_AttackUnit;
    /// <summary>
    /// Set only by SubSoldier, from the attacker's PANIC specials, and cleared by Init.
    /// </summary>
    public bool           m_Panic;

    public string         m_Name;
    /// <summary>
    /// Position in pixel units. Init puts it at the tile centre, 8 + 16 times the tile coordinate,
    /// and CheckMove moves it by m_MoveRate per call. m_MoveAdd holds only the offset applied by
    /// the latest CheckMove call.
    /// </summary>
    public Vector2        m_Position;
    public Vector2        m_MoveAdd;
    public Vector2        m_LayoutPosition;
    /// <summary>
    /// m_MoveRate is 2 * (speed + 1), set by Init. m_CriticalUpRate, m_AttackUpRate and
    /// m_DefenseRate are fractions that Init does not set. SetDamage adds the first two for the
    /// attacker and subtracts the third for the defender, so 0.2 in m_DefenseRate cuts damage by 20
    /// percent before specials.
    /// </summary>
    public float          m_MoveRate;
    public float          m_AttackRate;
    public float          m_CriticalUpRate;
    public float          m_AttackUpRate;
    public float          m_DefenseRate;

    /// <summary>
    /// Init fills every slot with -1.
    /// </summary>
    public int[]          m_CastleNo = new int[(int)Max.CASTLE_NO];

    /// <summary>
    /// Percent damage reduction chosen by a correction value of 1, 2 or 3 from Data: 1 gives 0, 2
    /// gives 10 and 3 gives 20.
    /// </summary>
    private static int[] DefenseCorrection = new int[] { 0, 10, 20 };

    /// <summary>
    /// Fills every stat the other methods read, so it must run first. no indexes Data and ai needs
    /// at least six entries. A soldier argument of 0 asks for a count derived from level and
    /// leadership.
    /// </summary>
    public void Init(Type type, int no, int x, int y, int soldier, ref int[] ai, int level, int speed, Unit mid, int mcno)
    {
        m_Use                   = true;
        m_Type                  = type;
        m_No                    = no;
        m_Name                  = Data[no].Name;
        m_Leadership            = Data[no].Leadership;
        m_Power                 = Data[no].Power;
        // The index is the correction minus one, so a Data value outside 1 to 3 throws.
        m_PowerCorrection       = DefenseCorrection[Data[no].PowerCorrection - 1];
        m_Brain                 = Data[no].Brain;
        m_BrainCorrection       = DefenseCorrection[Data[no].BrainCorrection - 1];
        m_All                   = Data[no].All;
        m_Kind                  = (Kind)Data[no].Kind;
        m_ModelNo               = Data[no].ModelNo;
        m_Special[0]            = (Special)Data[no].Special1;
        m_Special[1]            = (Special)Data[no].Special2;
        m_Special[2]            = (Special)Data[no].Special3;
        m_CutIn                  = Data[no].CutIn;

        // Kind values double as KindData indexes.
        m_AttackRate            = KindData[(int)m_Kind].Attack;
        m_Move                  = KindData[(int)m_Kind].Move;
        m_Ability               = KindData[(int)m_Kind].Ability;
        m_AttackRange[1]        = KindData[(int)m_Kind].Range;
        m_AttackRange[0]        = 0;
        // Each range special adds one to m_AttackRange[0], and move specials add 3, 2 or 1 to
        // m_Move. Example: a Data row with kind 2 and Special1 28 starts at move 5 from KindData
        // and gets MOVE1, ending at 8.
        for (int i = 0; i < (int)Max.SPECIAL; i++)
        {
            switch (m_Special[i])
            {
                case Special.RANGE1:
                    m_AttackRange[0] += 1;
                    break;
                case Special.RANGE2:
                    m_AttackRange[0] += 1;
                    break;
                case Special.RANGE3:
                    m_AttackRange[0] += 1;
                    break;
                case Special.MOVE1:
                    m_Move += 3;
                    break;
                case Special.MOVE2:
                    m_Move += 2;
                    break;
                case Special.MOVE3:
                    m_Move += 1;
                    break;
            }
        }

        m_MapX                  = x;
        m_MapY                  = y;
        // Tile centre in pixel units: tile 3 gives 8 + 16 * 3 = 56.
        m_Position.x            = 8.0f + 16.0f * m_MapX;
        m_Position.y            = 8.0f + 16.0f * m_MapY;
        // Integer math, left to right: level 5 and leadership 88 give 300 * 4 * 88 = 105600, then
        // / 100 = 1056, so the count is 3500 + 1056 = 4556. At level 1 the bonus is 0 and the
        // count is 3500.
        m_Soldier               = (soldier == 0) ? 3500 + 300 * (level - 1) * m_Leadership / 100 : soldier;
        m_SoldierMax            = m_Soldier;
        // Only ai[0] and ai[1] become Ai values; the rest stay plain integers.
        m_Ai[0]                 = (Ai)ai[0];
        m_Ai[1]                 = (Ai)ai[1];
        m_AiTurnDel             = ai[2];
        m_AiTurnStop            = ai[3];
        m_AiX                   = ai[4];
        m_AiY                   = ai[5];
        m_Level                 = level;
        m_ModelId               = mid;
        m_ModelCsvNo            = mcno;
        // Every unit starts facing down.
        m_Dir                   = TypeDir.D;
        for (int i = 0; i < (int)Max.CASTLE_NO; i++)
        {
            m_CastleNo[i] = -1;
        }
        // Speed 0 gives 2 units per call, speed 1 gives 4 and speed 3 gives 8, which take 8, 4 and
        // 2 calls per tile step.
        m_MoveRate              = 2.0f * (speed + 1);
        m_Panic                 = false;
    }

    /// <summary>
    /// Marks the slot as unused. All other fields keep their values until the next Init.
    /// </summary>
    public void End()
    {
        m_Use = false;
    }

    /// <summary>
    /// Starts a path. CheckMove reads dir one character per tile step, each '0' to '7' naming a
    /// direction in TypeDir order; for example "112" moves right, right, then down.
    /// </summary>
    public void InitMove(string dir)
    {
        m_MoveDir       = dir;
        m_MoveCount     = 0;
        m_MoveDirCount  = 0;
        m_MoveAdd.x      = 0.0f;
        m_MoveAdd.y      = 0.0f;
    }

    /// <summary>
    /// Advances the unit by one call's worth of movement along m_MoveDir and returns true, or
    /// returns false once every digit has been used. Call it repeatedly after InitMove. The call
    /// that finishes the last step still returns true and sets m_MoveEnd, and the next call returns
    /// false.
    /// </summary>
    public bool CheckMove()
    {
        // Cleared first so that m_MoveAdd is zero on the call that returns false.
        m_MoveAdd.x       = 0.0f;
        m_MoveAdd.y       = 0.0f;

        if (m_MoveDir.Length == m_MoveDirCount)
        {
            return false;
        }

        // Diagonal digits move both axes by the full rate. A diagonal step therefore covers one
        // tile on each axis in the same number of calls as a straight step.
        switch (m_MoveDir[m_MoveDirCount])
        {
            case '0':
                m_Dir = TypeDir.U;
                m_Position.y -= m_MoveRate;
                m_MoveAdd.y = -m_MoveRate;
                break;

            case '1':
                m_Dir = TypeDir.R;
                m_Position.x += m_MoveRate;
                m_MoveAdd.x = m_MoveRate;
                break;

            case '2':
                m_Dir = TypeDir.D;
                m_Position.y += m_MoveRate;
                m_MoveAdd.y = m_MoveRate;
                break;

            case '3':
                m_Dir = TypeDir.L;
                m_Position.x -= m_MoveRate;
                m_MoveAdd.x = -m_MoveRate;
                break;

            case '4':
                m_Dir = TypeDir.UR;
                m_Position.x += m_MoveRate;
                m_Position.y -= m_MoveRate;
                m_MoveAdd.x = m_MoveRate;
                m_MoveAdd.y = -m_MoveRate;
                break;

            case '5':
                m_Dir = TypeDir.DR;
                m_Position.x += m_MoveRate;
                m_Position.y += m_MoveRate;
                m_MoveAdd.x = m_MoveRate;
                m_MoveAdd.y = m_MoveRate;
                break;

            case '6':
                m_Dir = TypeDir.DL;
                m_Position.x -= m_MoveRate;
                m_Position.y += m_MoveRate;
                m_MoveAdd.x = -m_MoveRate;
                m_MoveAdd.y = m_MoveRate;
                break;

            case '7':
                m_Dir = TypeDir.UL;
                m_Position.x -= m_MoveRate;
                m_Position.y -= m_MoveRate;
                m_MoveAdd.x = -m_MoveRate;
                m_MoveAdd.y = -m_MoveRate;
                break;

        }

        // The step ends when the running count hits 16 exactly. Example: rate 4 reaches 4, 8, 12,
        // 16, so the fourth call snaps the tile coordinates and moves on to the next digit.
        m_MoveCount += (int)m_MoveRate;
        if (m_MoveCount == 16)
        {
            // The position now sits on a tile centre, 8 + 16 * n, and dividing by 16 truncates
            // back to n.
            m_MapX          = (int)(m_Position.x / 16.0f);
            m_MapY          = (int)(m_Position.y / 16.0f);
            m_MoveCount     = 0;
            m_MoveDirCount++;
            if (m_MoveDir.Length == m_MoveDirCount)
            {
                m_MoveEnd = true;
            }
        }

        return true;
    }

    /// <summary>
    /// Turns the attacker toward the target unit and sets how many strikes it makes. Facing comes
    /// from comparing tile coordinates, x first and then y. When both units share a column the
    /// result is U or D, and a target on the same tile gives D.
    /// </summary>
    public void InitAttack(ref slgUnit unit)
    {
        if (m_MapX < unit.m_MapX)
        {
            if (m_MapY < unit.m_MapY)
            {
                m_Dir = TypeDir.DR;
            }
            else if (m_MapY > unit.m_MapY)
            {
                m_Dir = TypeDir.UR;
            }
            else
            {
                m_Dir = TypeDir.R;
            }
        }
        else if (m_MapX > unit.m_MapX)
        {
            if (m_MapY < unit.m_MapY)
            {
                m_Dir = TypeDir.DL;
            }
            else if (m_MapY > unit.m_MapY)
            {
                m_Dir = TypeDir.UL;
            }
            else
            {
                m_Dir = TypeDir.L;
            }
        }
        else
        {
            if (m_MapY > unit.m_MapY)
            {
                m_Dir = TypeDir.U;
            }
            else
            {
                m_Dir = TypeDir.D;
            }
        }

        // The base is 2 for the ATTACK2 ability and 1 otherwise. Each special slot then doubles
        // it: ATTACK2_1 and MAGIC every time, ATTACK2_2 with a 40 percent chance and ATTACK2_3
        // with 20 percent. Example: an ATTACK2 unit with ATTACK2_1 makes 4 strikes.
        m_AttackCount = (m_Ability == Ability.ATTACK2) ? 2 : 1;
        for (int s = 0; s < (int)Max.SPECIAL; s++)
        {
            switch (m_Special[s])
            {
                case Special.ATTACK2_1:
                    m_AttackCount *= 2;
                    break;
                case Special.ATTACK2_2:
                    // Random.Range with int arguments excludes the upper bound, so the roll is 0
                    // to 99 and < 40 is a 40 in 100 chance.
                    if (UnityEngine.Random.Range(0, 100) < 40)
                    {
                        m_AttackCount *= 2;
                    }
                    break;
                case Special.ATTACK2_3:
                    if (UnityEngine.Random.Range(0, 100) < 20)
                    {
                        m_AttackCount *= 2;
                    }
                    break;
                case Special.MAGIC:
                    m_AttackCount *= 2;
                    break;
            }
        }
    }

    /// <summary>
    /// Called on the defender with the attacker as unit. It stores the damage type, the amount in
    /// m_Damage and the critical result, but leaves m_Soldier for SubSoldier to change afterwards.
    /// critical matters only for NORMAL damage, and when it is false no critical is rolled.
    /// </summary>
    public void SetDamage(DamageType type, ref slgUnit unit, bool critical)
    {
        m_DamageType = type;

        switch (type)
        {
            case DamageType.NORMAL:
                float crit_mul;
                if (critical == true)
                {
                    crit_mul = 2.0f;
                    int r, crit_pct;
                    // Critical chance in percent: a base of 5 plus the attacker's
                    // m_CriticalUpRate, then +10 for RANGE1 and +5 for RANGE2. Example:
                    // m_CriticalUpRate 0 with RANGE1 gives 15, so rolls of 0 to 14 hit.
                    crit_pct = 5 + (int)(unit.m_CriticalUpRate * 100.0f);
                    for (int s = 0; s < (int)Max.SPECIAL; s++)
                    {
                        switch (unit.m_Special[s])
                        {
                            case Special.RANGE1:
                                crit_pct += 10;
                                break;
                            case Special.RANGE2:
                                crit_pct += 5;
                                break;
                            // C_ATTACK raises the multiplier for a NORMAL critical to 3. The
                            // switch after the roll still resets it to 1 on a miss and to 3 on
                            // SUPER.
                            case Special.C_ATTACK:               
                                crit_mul = 3.0f;
                                break;
                        }
                    }
                    r = UnityEngine.Random.Range(0, 100);
                    m_Critical = ((r < crit_pct) ? Critical.NORMAL : Critical.NONE);
                    // A hit becomes SUPER when a second roll of 0 to 2 lands on 1, which is one
                    // hit in three.
                    if (m_Critical != Critical.NONE && UnityEngine.Random.Range(0, 3) == 1)
                    {
                        m_Critical = Critical.SUPER;
                    }
                    switch (m_Critical)
                    {
                        case Critical.NONE:
                            crit_mul = 1.0f;
                            break;
                        case Critical.SUPER:
                            crit_mul = 3.0f;
                            break;
                    }
                }
                else
                {
                    crit_mul = 1.0f;
                    m_Critical = Critical.NONE;
                }

                float atk_mul;
                // Attack multiplier: 1 plus the attacker's m_AttackUpRate, plus 0.3, 0.2 or 0.1
                // for A_ATTACK1 to A_ATTACK3. Each H, L or J special whose check passes on the
                // defender's kind adds 0.2. Example: an attacker holding A_ATTACK1 and L_ATTACK1
                // against a LANCE defender gets 1 + 0.3 + 0.2 = 1.5.
                atk_mul = 1.0f + unit.m_AttackUpRate;
                for (int s = 0; s < (int)Max.SPECIAL; s++)
                {
                    switch (unit.m_Special[s])
                    {
                        case Special.A_ATTACK1:
                            atk_mul += 0.3f;
                            break;
                        case Special.A_ATTACK2:
                            atk_mul += 0.2f;
                            break;
                        case Special.A_ATTACK3:
                            atk_mul += 0.1f;
                            break;
                        case Special.H_ATTACK1:
                            if (m_Kind == Kind.HORSE1) atk_mul += 0.2f;
                            break;
                        case Special.H_ATTACK2:
                            if (m_Kind == Kind.HORSE1) atk_mul += 0.2f;
                            break;
                        case Special.L_ATTACK1:
                            if (m_Kind == Kind.LANCE) atk_mul += 0.2f;
                            break;
                        case Special.L_ATTACK2:
                            if (m_Kind == Kind.LANCE) atk_mul += 0.2f;
                            break;
                        case Special.J_ATTACK1:
                            if (m_Kind == Kind.GEKI) atk_mul += 0.2f;
                            break;
                        case Special.J_ATTACK2:
                            if (m_Kind == Kind.GEKI) atk_mul += 0.2f;
                            break;
                    }
                }

                // MAGIC attackers scale on Brain and the defender's BrainCorrection; every other
                // kind uses Power and PowerCorrection. The float product is truncated to int
                // before the correction, which is also integer math.
                if (unit.m_Kind != Kind.MAGIC)
                {
                    // Example: rate 0.2, crit_mul 1, power 72, soldiers 4000 and atk_mul 1 give
                    // 0.2 * 72 * 4000 / 100 = 576. A 10 percent power correction then removes 57,
                    // leaving 519.
                    m_Damage = (int)(unit.m_AttackRate * crit_mul * unit.m_Power * unit.m_Soldier / 100.0f * atk_mul);
                    m_Damage -= m_Damage * m_PowerCorrection / 100;
                }
                else
                {
                    m_Damage = (int)(unit.m_AttackRate * crit_mul * unit.m_Brain * unit.m_Soldier / 100.0f * atk_mul);
                    m_Damage -= m_Damage * m_BrainCorrection / 100;
                }

                // Defense multiplier: 1 minus the defender's m_DefenseRate. Each H, L or J special
                // of the defender that matches the attacker's kind takes off 0.1, and MAGIC takes
                // off 0.4 against a MAGIC attacker. Example: rate 0 with L_ATTACK1 against a LANCE
                // attacker gives 0.9, turning 519 into 467.
                float def_mul = 1.0f - m_DefenseRate;
                for (int s = 0; s < (int)Max.SPECIAL; s++)
                {
                    switch (m_Special[s])
                    {
                        case Special.H_ATTACK1:
                            if (unit.m_Kind == Kind.HORSE1) def_mul -= 0.1f;
                            break;
                        case Special.H_ATTACK3:
                            if (unit.m_Kind == Kind.HORSE1) def_mul -= 0.1f;
                            break;
                        case Special.L_ATTACK1:
                            if (unit.m_Kind == Kind.LANCE) def_mul -= 0.1f;
                            break;
                        case Special.L_ATTACK3:
                            if (unit.m_Kind == Kind.LANCE) def_mul -= 0.1f;
                            break;
                        case Special.J_ATTACK1:
                            if (unit.m_Kind == Kind.GEKI) def_mul -= 0.1f;
                            break;
                        case Special.J_ATTACK3:
                            if (unit.m_Kind == Kind.GEKI) def_mul -= 0.1f;
                            break;
                        case Special.MAGIC:
                            if (unit.m_Kind == Kind.MAGIC) def_mul -= 0.4f;
                            break;
                    }
                }
                // Clamped at 0 so that stacked reductions cannot make the damage negative; the
                // final value is then capped at 99999.
                if (def_mul < 0.0f) def_mul = 0.0f;
                m_Damage = (int)(m_Damage * def_mul);
                if (m_Damage > 99999) m_Damage = 99999;
                break;

            case DamageType.S2000:
                m_Damage = 2000;
                break;

            case DamageType.FIRE:
                m_Damage = 1000;
                break;

            // SubSoldier then removes every remaining soldier.
            case DamageType.DEATH:
                m_Damage = m_Soldier;
                break;
        }
    }

    /// <summary>
    /// Applies m_Damage from the preceding SetDamage to this unit, with unit being the same
    /// attacker. Panic is checked only for PLAYER, NPC and ENEMY units hit by NORMAL damage that
    /// rolled a critical.
    /// </summary>
    public void SubSoldier(ref slgUnit unit)
    {
        switch (m_Type)
        {
            case Type.PLAYER :
            case Type.NPC :
            case Type.ENEMY :
                if (m_DamageType == DamageType.NORMAL)
                {
                    for (int s = 0; s < (int)Max.SPECIAL; s++)
                    {
                        // The attacker's PANIC1 always causes panic, PANIC2 does so 40 percent of
                        // the time and PANIC3 20 percent. m_Panic is not cleared here, so a
                        // panicked unit stays that way until the next Init.
                        switch (unit.m_Special[s])
                        {
                            case Special.PANIC1:
                                if (m_Critical != Critical.NONE)
                                {
                                    m_Panic = true;
                                }
                                break;
                            case Special.PANIC2:
                                if (m_Critical != Critical.NONE)
                                {
                                    if (UnityEngine.Random.Range(0, 100) < 40)
                                    {
                                        m_Panic = true;
                                    }
                                }
                                break;
                            case Special.PANIC3:
                                if (m_Critical != Critical.NONE)
                                {
                                    if (UnityEngine.Random.Range(0, 100) < 20)
                                    {
                                        m_Panic = true;
                                    }
                                }
                                break;
                        }
                    }
                }
                break;
        }
        // Floors at 0: 1200 soldiers taking 1500 damage end at 0.
        m_Soldier = (m_Soldier < m_Damage) ? 0 : m_Soldier - m_Damage;
    }

    /// <summary>
    /// Restores soldiers and leaves in m_Damage the amount computed before the clamp to the
    /// maximum.
    /// </summary>
    public void HealSoldier(HealType type)
    {
        switch (type)
        {
            case HealType.S20:
                // Integer percent of the current count: 4000 soldiers heal 800. A unit at 0 heals
                // nothing this way.
                m_Damage = m_Soldier * 20 / 100;
                if (m_Damage > 99999) m_Damage = 99999;
                break;

            case HealType.S30000:
                m_Damage = 30000;
                break;
        }
        // Clamps to the starting maximum: 4000 + 800 with m_SoldierMax 4500 ends at 4500, while
        // m_Damage still reads 800.
        m_Soldier += m_Damage;
        if (m_Soldier > m_SoldierMax)
        {
            m_Soldier = m_SoldierMax;
        }
    }
}
