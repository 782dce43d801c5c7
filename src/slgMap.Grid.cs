/*
 * Holds the grid state of one stage of the tactical map and answers questions about it. Init loads
 * the stage's terrain attributes into m_Attr and derives each cell's move rate; unit occupancy and
 * fire flags are kept alongside. All per-cell arrays are indexed [y, x], although every public
 * method takes x before y. SetUnitAttack stamps a 15×15 pattern around a cell, marking
 * enemy-occupied targets and recording which centre covered each passable cell; CheckUnitAttack
 * and CheckUnitAttackArea read those marks back. The critical, attack and defense overlays each
 * keep one layer for ENEMY and one for every other type: a Set call adds counts under a 7×7
 * pattern, the matching Init clears them, and a Get call scales the count into a rate.
 * SearchUnitMove records the best remaining movement and a route string per cell, which
 * CheckUnitMove and GetUnitMoveDir read.
 */
using UnityEngine;

public partial class slgMap
{
    /// <summary>
    /// Cast to int wherever it is used: X and Y are the allocated grid dimensions, and the ATTR
    /// pairs are the side lengths of the square pattern tables applied around a centre cell.
    /// </summary>
    public enum Size
    {
        /// <summary>
        /// Full-clear loops run over all 30×30 cells, while the playable area is only m_SizeX ×
        /// m_SizeY, which is read from SizeData per stage.
        /// </summary>
        X = 30,
        Y = 30,
        /// <summary>
        /// A 15-wide attack pattern has its centre at index 7, which is why SetUnitAttack offsets
        /// the window by 7 on each side.
        /// </summary>
        ATTACK_ATTR_X = 15,
        ATTACK_ATTR_Y = 15,
        /// <summary>
        /// A 7-wide parameter pattern has its centre at index 3, matching the ±3 window used by the
        /// Set…Up and Set…Down methods.
        /// </summary>
        PARAM_ATTR_X = 7,
        PARAM_ATTR_Y = 7
    }


    // 初期化
    public void Init(int stage)
    {
        // Every later loop that is bounded by m_SizeX and m_SizeY depends on these two values, so
        // Init must run before any other method for a stage.
        m_Stage = stage;
        m_SizeX = SizeData[stage,0];
        m_SizeY = SizeData[stage,1];

        // Clears the whole allocated grid first. Cells outside the stage's size then hold
        // attribute 0, no unit and no fire, instead of values left over from a previous stage.
        for (int y=0;y<(int)slgMap.Size.Y;y++)
		{
			for (int x=0;x<(int)slgMap.Size.X;x++)
			{
                m_Attr[y,x] = 0;
                // Keeps UnitMoveRate consistent with the attribute just written, so the two arrays
                // never disagree, even outside the playable area.
                UnitMoveRate[y,x] = AttrMoveRate[m_Attr[y,x]];
				Unit[y,x] = slgUnit.Type.NONE;
                Fire[y, x] = false;
            }
        }

        // Only the playable area is loaded from a stage table; the rest of the grid keeps the
        // cleared values.
        for (int y = 0; y < m_SizeY; y++)
        {
            for (int x = 0; x < m_SizeX; x++)
            {
                // Stage n reads table Attr(n+1). A stage outside 0..70 matches no case, so every
                // playable cell keeps attribute 0 from the clear above.
                switch (stage)
                {
                    // The tables store attributes counted from 1, so subtracting 1 gives the index
                    // used by AttrMove, AttrMoveRate and AttrDefense; a table value of 1 becomes
                    // attribute 0.
                    case 0: m_Attr[y,x] = Attr1[y, x] - 1; break;
                    case 1: m_Attr[y,x] = Attr2[y, x] - 1; break;
                    case 2: m_Attr[y,x] = Attr3[y, x] - 1; break;
                    case 3: m_Attr[y,x] = Attr4[y, x] - 1; break;
                    case 4: m_Attr[y,x] = Attr5[y, x] - 1; break;
                    case 5: m_Attr[y,x] = Attr6[y, x] - 1; break;
                    case 6: m_Attr[y,x] = Attr7[y, x] - 1; break;
                    case 7: m_Attr[y,x] = Attr8[y, x] - 1; break;
                    case 8: m_Attr[y,x] = Attr9[y, x] - 1; break;
                    case 9: m_Attr[y,x] = Attr10[y, x] - 1; break;
                    case 10: m_Attr[y,x] = Attr11[y, x] - 1; break;
                    case 11: m_Attr[y,x] = Attr12[y, x] - 1; break;
                    case 12: m_Attr[y,x] = Attr13[y, x] - 1; break;
                    case 13: m_Attr[y,x] = Attr14[y, x] - 1; break;
                    case 14: m_Attr[y,x] = Attr15[y, x] - 1; break;
                    case 15: m_Attr[y,x] = Attr16[y, x] - 1; break;
                    case 16: m_Attr[y,x] = Attr17[y, x] - 1; break;
                    case 17: m_Attr[y,x] = Attr18[y, x] - 1; break;
                    case 18: m_Attr[y,x] = Attr19[y, x] - 1; break;
                    case 19: m_Attr[y,x] = Attr20[y, x] - 1; break;
                    case 20: m_Attr[y,x] = Attr21[y, x] - 1; break;
                    case 21: m_Attr[y,x] = Attr22[y, x] - 1; break;
                    case 22: m_Attr[y,x] = Attr23[y, x] - 1; break;
                    case 23: m_Attr[y,x] = Attr24[y, x] - 1; break;
                    case 24: m_Attr[y,x] = Attr25[y, x] - 1; break;
                    case 25: m_Attr[y,x] = Attr26[y, x] - 1; break;
                    case 26: m_Attr[y,x] = Attr27[y, x] - 1; break;
                    case 27: m_Attr[y,x] = Attr28[y, x] - 1; break;
                    case 28: m_Attr[y,x] = Attr29[y, x] - 1; break;
                    case 29: m_Attr[y,x] = Attr30[y, x] - 1; break;
                    case 30: m_Attr[y,x] = Attr31[y, x] - 1; break;
                    case 31: m_Attr[y,x] = Attr32[y, x] - 1; break;
                    case 32: m_Attr[y,x] = Attr33[y, x] - 1; break;
                    case 33: m_Attr[y,x] = Attr34[y, x] - 1; break;
                    case 34: m_Attr[y,x] = Attr35[y, x] - 1; break;
                    case 35: m_Attr[y,x] = Attr36[y, x] - 1; break;
                    case 36: m_Attr[y,x] = Attr37[y, x] - 1; break;
                    case 37: m_Attr[y,x] = Attr38[y, x] - 1; break;
                    case 38: m_Attr[y,x] = Attr39[y, x] - 1; break;
                    case 39: m_Attr[y,x] = Attr40[y, x] - 1; break;
                    case 40: m_Attr[y,x] = Attr41[y, x] - 1; break;
                    case 41: m_Attr[y,x] = Attr42[y, x] - 1; break;
                    case 42: m_Attr[y,x] = Attr43[y, x] - 1; break;
                    case 43: m_Attr[y,x] = Attr44[y, x] - 1; break;
                    case 44: m_Attr[y,x] = Attr45[y, x] - 1; break;
                    case 45: m_Attr[y,x] = Attr46[y, x] - 1; break;
                    case 46: m_Attr[y,x] = Attr47[y, x] - 1; break;
                    case 47: m_Attr[y,x] = Attr48[y, x] - 1; break;
                    case 48: m_Attr[y,x] = Attr49[y, x] - 1; break;
                    case 49: m_Attr[y,x] = Attr50[y, x] - 1; break;
                    case 50: m_Attr[y,x] = Attr51[y, x] - 1; break;
                    case 51: m_Attr[y,x] = Attr52[y, x] - 1; break;
                    case 52: m_Attr[y,x] = Attr53[y, x] - 1; break;
                    case 53: m_Attr[y,x] = Attr54[y, x] - 1; break;
                    case 54: m_Attr[y,x] = Attr55[y, x] - 1; break;
                    case 55: m_Attr[y,x] = Attr56[y, x] - 1; break;
                    case 56: m_Attr[y,x] = Attr57[y, x] - 1; break;
                    case 57: m_Attr[y,x] = Attr58[y, x] - 1; break;
                    case 58: m_Attr[y,x] = Attr59[y, x] - 1; break;
                    case 59: m_Attr[y,x] = Attr60[y, x] - 1; break;
                    case 60: m_Attr[y,x] = Attr61[y, x] - 1; break;
                    case 61: m_Attr[y,x] = Attr62[y, x] - 1; break;
                    case 62: m_Attr[y,x] = Attr63[y, x] - 1; break;
                    case 63: m_Attr[y,x] = Attr64[y, x] - 1; break;
                    case 64: m_Attr[y,x] = Attr65[y, x] - 1; break;
                    case 65: m_Attr[y,x] = Attr66[y, x] - 1; break;
                    case 66: m_Attr[y,x] = Attr67[y, x] - 1; break;
                    case 67: m_Attr[y,x] = Attr68[y, x] - 1; break;
                    case 68: m_Attr[y,x] = Attr69[y, x] - 1; break;
                    case 69: m_Attr[y,x] = Attr70[y, x] - 1; break;
                    case 70: m_Attr[y,x] = Attr71[y, x] - 1; break;
                }

                // The move rate must be refreshed here because the first pass set it from
                // attribute 0, before the stage's real attribute was known.
                UnitMoveRate[y,x] = AttrMoveRate[m_Attr[y,x]];
            }
        }
    }



    /// <summary>
    /// The argument order is (x, y) but the array is indexed [y, x]; the same swap appears in every
    /// accessor here.
    /// </summary>
    public int GetAttr(int x, int y)
    {
        return m_Attr[y, x] ;
    }

    /// <summary>
    /// Reports the AttrMove flag for the cell's terrain attribute. The flag ignores whether a unit
    /// is standing there.
    /// </summary>
    public bool CheckAttr(int x, int y)
    {
        return AttrMove[m_Attr[y, x]];
    }


    // ユニットを配置する
    public void SetUnit(int x, int y, slgUnit.Type type)
    {
        // Writes the type with no terrain or occupancy check. Callers that need those checks use
        // CheckUnitSet first.
        Unit[y, x] = type;
    }

    // ユニットを削除する
    public void DelUnit(int x, int y)
    {
        Unit[y, x] = slgUnit.Type.NONE;
    }


    // ユニットを取得
    public slgUnit.Type GetUnit(int x, int y)
    {
        return Unit[y, x];
    }



    // ユニットのセットが可能か
    public bool CheckUnitSet(int x, int y)
    {
        // Both conditions must hold: the cell must be empty and its terrain's AttrMove flag must
        // be set. An occupied passable cell or an empty impassable cell both return false.
        if (Unit[y,x] == slgUnit.Type.NONE && AttrMove[m_Attr[y,x]])
        {
            return true;
        }

        return false;
    }

    // ユニット移動可能箇所のチェック
    public bool CheckUnitMove(int x, int y)
    {
        // A value of -1 in UnitMove is treated as "not reached", so such cells are rejected before
        // any occupancy test.
        if (UnitMove[y, x] != -1)
        {
            // A reached cell passes when it is empty, or when its stored value is exactly 99, in
            // which case it passes whatever unit stands there.
            if (UnitMove[y, x] == 99 || Unit[y, x] == slgUnit.Type.NONE)
            {
                return true;
            }
        }

        return false;
    }

    // ユニット移動経路取得
    public string GetUnitMoveDir(int x, int y)
    {
        // Returns the route string that SearchUnitMove built for this cell, one direction value
        // appended per step.
        return UnitMoveDir[y, x];
    }


    // ユニット攻撃箇所セット
    public bool SetUnitAttack(int x, int y, slgUnit.Type type, ref int[] range, bool init, bool ret)
    {
        int mapx, mapy, mapminx, mapminy, mapmaxx, mapmaxy;
        int[] rangemin = new int[2];
        int[] rangemax = new int[2];

        // Only init clears the marks. With init false, marks from earlier calls stay, so several
        // attackers' patterns can be combined into one result.
        if (init)
        {
            for (mapy = 0; mapy < (int)slgMap.Size.Y; mapy++)
            {
                for (mapx = 0; mapx < (int)slgMap.Size.X; mapx++)
                {
                    UnitAttack[mapy, mapx] = false;
                    UnitAttackArea[mapy, mapx] = -1;
                }
            }
        }


        // The window is 15×15 cells centred on (x, y), matching the ATTACK_ATTR pattern size.
        mapminx = x - 7;
        mapminy = y - 7;
        mapmaxx = x + 7;
        mapmaxy = y + 7;

        // Clips the window to the left edge and skips the pattern columns that would fall off the
        // map. For example, x = 2 gives mapminx = -5, so the walk starts at pattern column 5 on
        // map column 0.
        if (mapminx < 0)
        {
            rangemin[0] = -mapminx;
            mapminx = 0;
        }
        else
        {
            rangemin[0] = 0;
        }

        if (mapminy < 0)
        {
            rangemin[1] = -mapminy;
            mapminy = 0;
        }
        else
        {
            rangemin[1] = 0;
        }

        // Clips at the right edge by shortening the pattern's end index. For example, with m_SizeX
        // = 20 and x = 18, mapmaxx = 25 and rangemax[0] = 15 - 6 = 9, so pattern columns 0..8
        // cover map columns 11..19.
        if (mapmaxx >= m_SizeX)
        {
            rangemax[0] = (int)slgMap.Size.ATTACK_ATTR_X - (mapmaxx - m_SizeX + 1);
        }
        else
        {
            rangemax[0] = (int)slgMap.Size.ATTACK_ATTR_X;
        }

        if (mapmaxy >= m_SizeY)
        {
            rangemax[1] = (int)slgMap.Size.ATTACK_ATTR_Y - (mapmaxy - m_SizeY + 1);
        }
        else
        {
            rangemax[1] = (int)slgMap.Size.ATTACK_ATTR_Y;
        }


        // The attacker's linear index (y × 30 + x) must be taken here, because the loops below
        // reuse x and y as map coordinates and overwrite the arguments.
        int xy = y * (int)slgMap.Size.X + x;


        // range[0] picks one of six pattern tables and range[1] picks a layer within it. A
        // range[0] outside 0..5, or a type other than PLAYER, NPC or ENEMY, marks nothing. Any
        // result then depends only on marks already present.
        switch (range[0])
        {
            case 0:
                switch (type)
                {
                    case slgUnit.Type.PLAYER:
                    case slgUnit.Type.NPC:
                        // The pattern index and the map coordinate advance together, so pattern
                        // cell (mapx, mapy) always lands on map cell (x, y) within the clipped
                        // window.
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                // A nonzero pattern entry means the map cell is inside the attack
                                // shape for the chosen layer.
                                if (UnitAttackAttr1[range[1], mapy, mapx] != 0)
                                {
                                    // Only passable terrain records the attacker's index. A later
                                    // call covering the same cell overwrites the earlier index.
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    // For the player side, a cell is marked as a target only when
                                    // it holds a unit type not listed here, so player, NPC and
                                    // player-castle cells, as well as empty cells, are never
                                    // marked.
                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.PLAYER: break;
                                        case slgUnit.Type.NPC: break;
                                        case slgUnit.Type.CASTLE_P: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                    // The enemy side mirrors the player side, but the units it skips are its own:
                    // ENEMY and CASTLE_E.
                    case slgUnit.Type.ENEMY:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr1[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    // Any unit type not listed here, including PLAYER, NPC and
                                    // CASTLE_P, becomes a target of the enemy attacker.
                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.ENEMY: break;
                                        case slgUnit.Type.CASTLE_E: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                }

                break;

            // Same procedure as case 0, but the shape comes from UnitAttackAttr2.
            case 1:
                switch (type)
                {
                    case slgUnit.Type.PLAYER:
                    case slgUnit.Type.NPC:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr2[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.PLAYER: break;
                                        case slgUnit.Type.NPC: break;
                                        case slgUnit.Type.CASTLE_P: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                    case slgUnit.Type.ENEMY:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr2[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.ENEMY: break;
                                        case slgUnit.Type.CASTLE_E: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                }

                break;

            // Same procedure as case 0, but the shape comes from UnitAttackAttr3.
            case 2:
                switch (type)
                {
                    case slgUnit.Type.PLAYER:
                    case slgUnit.Type.NPC:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr3[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.PLAYER: break;
                                        case slgUnit.Type.NPC: break;
                                        case slgUnit.Type.CASTLE_P: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                    case slgUnit.Type.ENEMY:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr3[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.ENEMY: break;
                                        case slgUnit.Type.CASTLE_E: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                }

                break;

            // Same procedure as case 0, but the shape comes from UnitAttackAttr4.
            case 3:
                switch (type)
                {
                    case slgUnit.Type.PLAYER:
                    case slgUnit.Type.NPC:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr4[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.PLAYER: break;
                                        case slgUnit.Type.NPC: break;
                                        case slgUnit.Type.CASTLE_P: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                    case slgUnit.Type.ENEMY:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr4[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.ENEMY: break;
                                        case slgUnit.Type.CASTLE_E: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                }

                break;

            // Same procedure as case 0, but the shape comes from UnitAttackAttr5.
            case 4:
                switch (type)
                {
                    case slgUnit.Type.PLAYER:
                    case slgUnit.Type.NPC:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr5[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.PLAYER: break;
                                        case slgUnit.Type.NPC: break;
                                        case slgUnit.Type.CASTLE_P: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                    case slgUnit.Type.ENEMY:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr5[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.ENEMY: break;
                                        case slgUnit.Type.CASTLE_E: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                }

                break;

            // Same procedure as case 0, but the shape comes from UnitAttackAttr6.
            case 5:
                switch (type)
                {
                    case slgUnit.Type.PLAYER:
                    case slgUnit.Type.NPC:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr6[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.PLAYER: break;
                                        case slgUnit.Type.NPC: break;
                                        case slgUnit.Type.CASTLE_P: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                    case slgUnit.Type.ENEMY:
                        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
                        {
                            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
                            {
                                if (UnitAttackAttr6[range[1], mapy, mapx] != 0)
                                {
                                    if (AttrMove[m_Attr[y, x]])
                                    {
                                        UnitAttackArea[y, x] = xy;
                                    }

                                    switch (Unit[y, x])
                                    {
                                        case slgUnit.Type.ENEMY: break;
                                        case slgUnit.Type.CASTLE_E: break;
                                        case slgUnit.Type.NONE: break;
                                        default: UnitAttack[y, x] = true; break;
                                    }
                                }
                            }
                        }

                        break;
                }

                break;
        }

        // The scan covers the whole playable area, not just this window. With init false, a target
        // marked by an earlier call also makes the result true.
        if (ret)
        {
            bool found = false;
            // !found ends the outer loop once the inner break has found a target.
            for (mapy = 0; !found && mapy < m_SizeY; mapy++)
            {
                for (mapx = 0; mapx < m_SizeX; mapx++)
                {
                    if (UnitAttack[mapy, mapx])
                    {
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }
        else
        {
            // When ret is false the method returns false even if targets were marked, so callers
            // that skip the scan read the marks through CheckUnitAttack instead.
            return false;
        }
    }

    // ユニット攻撃箇所チェック
    public bool CheckUnitAttack(int x, int y)
    {
        // Returns the target mark that SetUnitAttack left on the cell.
        if (UnitAttack[y, x])
        {
            return true;
        }

        return false;
    }

    // ユニット攻撃箇所中央チェック
    public bool CheckUnitAttackArea(int x, int y)
    {
        // True only when the stored linear index is 0, which is the value SetUnitAttack writes for
        // a centre at (0, 0). Cells not covered since the last init call hold -1 and return false.
        if (UnitAttackArea[y, x] == 0)
        {
            return true;
        }

        return false;
    }


    // ユニットパラメータ属性初期化
    public void InitUnitCriticalUp(slgUnit.Type type)
    {
        int mapx, mapy, id;

        // Layer 1 is used for ENEMY and layer 0 for every other type, including PLAYER and NPC.
        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        // Clears only the playable area of the chosen layer; the other side's layer is left
        // untouched.
        for (mapy = 0; mapy < m_SizeY; mapy++)
        {
            for (mapx = 0; mapx < m_SizeX; mapx++)
            {
                UnitCriticalUp[id, mapy, mapx] = 0;
            }
        }
    }

    // ユニットパラメータ属性設定
    public void SetUnitCriticalUp(slgUnit.Type type, int x, int y, int range)
    {
        int mapx, mapy, mapminx, mapminy, mapmaxx, mapmaxy;
        int[] rangemin = new int[2];
        int[] rangemax = new int[2];

        // The caller's range is counted from 1, while the UnitParamAttr1 layer index starts at 0,
        // so a range of 1 selects layer 0.
        range--;

        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }


        // The window is 7×7 cells centred on (x, y), matching the PARAM_ATTR pattern size.
        mapminx = x - 3;
        mapminy = y - 3;
        mapmaxx = x + 3;
        mapmaxy = y + 3;


        if (mapminx < 0)
        {
            rangemin[0] = -mapminx;
            mapminx = 0;
        }
        else
        {
            rangemin[0] = 0;
        }

        if (mapminy < 0)
        {
            rangemin[1] = -mapminy;
            mapminy = 0;
        }
        else
        {
            rangemin[1] = 0;
        }

        // Same clipping as in SetUnitAttack, using the 7-wide pattern. For example, with m_SizeX =
        // 20 and x = 18, mapmaxx = 21 and rangemax[0] = 7 - 2 = 5.
        if (mapmaxx >= m_SizeX)
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X - (mapmaxx - m_SizeX + 1);
        }
        else
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X;
        }

        if (mapmaxy >= m_SizeY)
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y - (mapmaxy - m_SizeY + 1);
        }
        else
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y;
        }


        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
        {
            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
            {
                // Counts are added rather than set, so overlapping sources stack; the count only
                // returns to 0 through InitUnitCriticalUp.
                if (UnitParamAttr1[range, mapy, mapx] != 0)
                {
                    UnitCriticalUp[id, y, x]++;
                }
            }
        }
    }

    // ユニットパラメータ属性クリティカル率取得
    public float GetUnitCriticalUpRate(slgUnit.Type type, int x, int y)
    {
        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        // Each stacked source adds 0.1, so a cell covered by three sources yields 0.3.
        return UnitCriticalUp[id, y, x] * 0.1f;
    }




    // ユニットパラメータ属性初期化
    public void InitUnitAttackUp(slgUnit.Type type)
    {
        int mapx, mapy, id;

        // Uses the same side mapping as the critical layer: 1 for ENEMY, 0 for all other types.
        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        for (mapy = 0; mapy < m_SizeY; mapy++)
        {
            for (mapx = 0; mapx < m_SizeX; mapx++)
            {
                UnitAttackUp[id, mapy, mapx] = 0;
            }
        }
    }

    // ユニットパラメータ属性設定
    public void SetUnitAttackUp(slgUnit.Type type, int x, int y, int range)
    {
        int mapx, mapy, mapminx, mapminy, mapmaxx, mapmaxy;
        int[] rangemin = new int[2];
        int[] rangemax = new int[2];

        // The range is counted from 1 here as well, so range 2 reads layer 1 of UnitParamAttr1,
        // the same table the critical overlay uses.
        range--;

        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }


        mapminx = x - 3;
        mapminy = y - 3;
        mapmaxx = x + 3;
        mapmaxy = y + 3;


        if (mapminx < 0)
        {
            rangemin[0] = -mapminx;
            mapminx = 0;
        }
        else
        {
            rangemin[0] = 0;
        }

        if (mapminy < 0)
        {
            rangemin[1] = -mapminy;
            mapminy = 0;
        }
        else
        {
            rangemin[1] = 0;
        }

        if (mapmaxx >= m_SizeX)
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X - (mapmaxx - m_SizeX + 1);
        }
        else
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X;
        }

        if (mapmaxy >= m_SizeY)
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y - (mapmaxy - m_SizeY + 1);
        }
        else
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y;
        }


        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
        {
            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
            {
                if (UnitParamAttr1[range, mapy, mapx] != 0)
                {
                    // Stacks like the critical overlay; only InitUnitAttackUp resets the count.
                    UnitAttackUp[id, y, x]++;
                }
            }
        }
    }

    // ユニットパラメータ属性攻撃力取得
    public float GetUnitAttackUpRate(slgUnit.Type type, int x, int y)
    {
        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        // Each stacked source is worth 0.2, so two sources give 0.4.
        return UnitAttackUp[id, y, x] * 0.2f;
    }





    // ユニットパラメータ属性初期化
    public void InitUnitDefenseUp(slgUnit.Type type)
    {
        int mapx, mapy, id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        // Clears only the playable area of the chosen side's layer.
        for (mapy = 0; mapy < m_SizeY; mapy++)
        {
            for (mapx = 0; mapx < m_SizeX; mapx++)
            {
                UnitDefenseUp[id, mapy, mapx] = 0;
            }
        }
    }

    // ユニットパラメータ属性設定
    public void SetUnitDefenseUp(slgUnit.Type type, int x, int y)
    {
        int mapx, mapy, mapminx, mapminy, mapmaxx, mapmaxy;
        int[] rangemin = new int[2];
        int[] rangemax = new int[2];

        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }


        mapminx = x - 3;
        mapminy = y - 3;
        mapmaxx = x + 3;
        mapmaxy = y + 3;


        if (mapminx < 0)
        {
            rangemin[0] = -mapminx;
            mapminx = 0;
        }
        else
        {
            rangemin[0] = 0;
        }

        if (mapminy < 0)
        {
            rangemin[1] = -mapminy;
            mapminy = 0;
        }
        else
        {
            rangemin[1] = 0;
        }

        if (mapmaxx >= m_SizeX)
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X - (mapmaxx - m_SizeX + 1);
        }
        else
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X;
        }

        if (mapmaxy >= m_SizeY)
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y - (mapmaxy - m_SizeY + 1);
        }
        else
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y;
        }


        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
        {
            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
            {
                // Always reads layer 2 of UnitParamAttr2; this method takes no range argument, so
                // every defense-up source has the same shape.
                if (UnitParamAttr2[2, mapy, mapx] != 0)
                {
                    UnitDefenseUp[id, y, x]++;
                }
            }
        }
    }

    // ユニットパラメータ属性初期化
    public void InitUnitDefenseDown(slgUnit.Type type)
    {
        int mapx, mapy, id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        for (mapy = 0; mapy < m_SizeY; mapy++)
        {
            for (mapx = 0; mapx < m_SizeX; mapx++)
            {
                UnitDefenseDown[id, mapy, mapx] = 0;
            }
        }
    }

    // ユニットパラメータ属性設定
    public void SetUnitDefenseDown(slgUnit.Type type, int x, int y)
    {
        int mapx, mapy, mapminx, mapminy, mapmaxx, mapmaxy;
        int[] rangemin = new int[2];
        int[] rangemax = new int[2];

        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }


        mapminx = x - 3;
        mapminy = y - 3;
        mapmaxx = x + 3;
        mapmaxy = y + 3;


        if (mapminx < 0)
        {
            rangemin[0] = -mapminx;
            mapminx = 0;
        }
        else
        {
            rangemin[0] = 0;
        }

        if (mapminy < 0)
        {
            rangemin[1] = -mapminy;
            mapminy = 0;
        }
        else
        {
            rangemin[1] = 0;
        }

        if (mapmaxx >= m_SizeX)
        {
            // PARAM_ATTR_X - (mapmaxx - (m_SizeX - 1)) is algebraically the same as the form used
            // in the other Set methods, so the clipped width comes out identical.
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X - (mapmaxx - (m_SizeX - 1));
        }
        else
        {
            rangemax[0] = (int)slgMap.Size.PARAM_ATTR_X;
        }

        if (mapmaxy >= m_SizeY)
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y - (mapmaxy - (m_SizeY - 1));
        }
        else
        {
            rangemax[1] = (int)slgMap.Size.PARAM_ATTR_Y;
        }


        for (mapy = rangemin[1], y = mapminy; mapy < rangemax[1]; mapy++, y++)
        {
            for (mapx = rangemin[0], x = mapminx; mapx < rangemax[0]; mapx++, x++)
            {
                // Uses the same fixed layer as SetUnitDefenseUp, so a down source and an up source
                // cover the same shape.
                if (UnitParamAttr2[2, mapy, mapx] != 0)
                {
                    UnitDefenseDown[id, y, x]++;
                }
            }
        }
    }

    // ユニットパラメータ属性防御力取得
    public float GetUnitDefenseRate(slgUnit.Type type, int x, int y)
    {
        int id;

        if (type == slgUnit.Type.ENEMY)
        {
            id = 1;
        }
        else
        {
            id = 0;
        }

        // Combines both defense overlays with the terrain bonus. For example, two up sources and
        // one down source give 0.2 - 0.1 = 0.1, plus AttrDefense for the cell's attribute.
        return UnitDefenseUp[id, y, x] * 0.1f - UnitDefenseDown[id, y, x] * 0.1f + AttrDefense[m_Attr[y, x]];
    }


    public void SetFire(int x, int y)
    {
        // Fire flags are only ever set here; Init is the only place they are cleared.
        Fire[y, x] = true;
    }

    public bool CheckFire(int x, int y)
    {
        return Fire[y, x];
    }


    // 再帰関数
    void SearchUnitMove(int x, int y, int move, ref string dstr, int dir)
    {
        // Out-of-range steps end the branch silently, so callers can recurse into any neighbour
        // without checking it first.
        if (x < 0 || x >= m_SizeX || y < 0 || y >= m_SizeY)
        {
            return;
        }

        // The cell's move rate is added to the value carried in. For example, arriving with 5 on a
        // cell whose rate is -2 leaves 3.
        move += UnitMoveRate[y, x];

        // A cell is rewritten only when the new value is strictly greater than the one stored. A
        // route that is equal or worse stops here, which is what ends the recursion. For example,
        // with 4 stored, an arrival of 3 returns.
        if (move <= UnitMove[y, x])
        {
            return;
        }

        // A cell reached with exactly 0 is still recorded, because 0 > -1, so CheckUnitMove can
        // accept it as a final destination.
        UnitMove[y, x] = move;
        // The route is the incoming string with this step's direction appended; for example, "12"
        // followed by direction 3 gives "123". The string is stored per cell, so a later, better
        // route replaces it.
        UnitMoveDir[y, x] = string.Format("{0}{1}", dstr, dir);

        // No movement is left, so the search does not continue beyond this cell.
        if (move <= 0)
        {
            return;
        }

        // Hands the cell, its remaining movement and the arrival direction to Search4UnitMove to
        // continue the search from here.
        Search4UnitMove(x, y, move, dir);
    }

}
