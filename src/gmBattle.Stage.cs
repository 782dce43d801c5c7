/*
 * Declares the battle's stage identifiers and win-rule kinds as enums nested in the partial battle
 * class.
 */
using UnityEngine;

public partial class gmBattle : MonoBehaviour {

    public enum Stage {
        /// <summary>
        /// NONE sits at -1 so the first real stage, M001, is 0 and stage values work as zero-based
        /// indices; inserting an entry shifts every later value.
        /// </summary>
        NONE = -1,
        M001,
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

        MI001,
        MI002,
        MI003,
        MI004,
        MI005,
        MI006,
        MI007,
        MI008,
        MI009,
        MI011,
        MI012,
        MI013,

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

        /// <summary>
        /// MAX equals the count of entries from M001 to MR014, 71 here, so it can bound a loop over
        /// all stages.
        /// </summary>
        MAX
    }

    private enum WinTypeNo {        //  battle win rule.
        /// <summary>
        /// ENEMY is pinned to 0 and the rest follow in order, so reordering changes their numbers.
        /// </summary>
        ENEMY =  0,
        CASTLE1,
        CASTLE2,
        CASTLE3,
        PERCENT,
        UNIT1,
        UNIT2,
        UNIT3,
        TURN
    };
}
