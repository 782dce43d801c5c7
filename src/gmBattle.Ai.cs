/*
 * Decides what a computer-controlled unit does on its turn, and runs the frame-by-frame steps for
 * special abilities, fire damage, script triggers, the end-of-battle message and attack cut-ins.
 * CheckUnitAi uses the map's move and attack areas as scratch state and leaves its decision in
 * AiMoveX, AiMoveY and AiAttackUnitNo. CheckUnitSpecialExec/CheckUnitSpecial and
 * CheckFireExec/CheckFire are pairs: the first call picks the next step and aims the camera, then
 * the second is called each frame. That second call returns 0 while running, 1 when finished and 2
 * when SubUnitSoldier reports a nonzero result. These steps share SelectAttackUnitNo, which passes
 * the damaged unit to SubUnitSoldier, and EffectNumberModelId/EffectDarkModelId, which hold effect
 * models they wait on. ExecMessage and ExecCutIn are small state machines advanced once per frame
 * after SetMessage or after CutInExec is set to INIT.
 */
using UnityEngine;


//-----------------------------------------------------------------------------
public partial class gmBattle : MonoBehaviour {

	//-----------------------------------------------------------------------------
	// AI行動決定
	//-----------------------------------------------------------------------------
	void CheckUnitAi( int no )
	{
		// Index 0 of each pair tracks the best target the unit can hit this turn (inside the
		// attack area); index 1 tracks the best target anywhere on the map, used only as a goal to
		// walk towards.
		int[]	target = new int[2] ;
		int[]	best = new int[2] ;
		int[]	score = new int[2] ;
		int		x, y, count, dist ;
		int		sx, sy, ax, ay ;
		bool	castle ;
		slgUnit.Type	mapType ;

		// The defaults mean "stay on the current tile and attack nobody"; every early return below
		// leaves them in place.
		SelectUnitNo = no ;
		SelectUnitSpecialCount = -1 ;
		AiMoveX = SLGUnit[SelectUnitNo].m_MapX ;
		AiMoveY = SLGUnit[SelectUnitNo].m_MapY ;
		AiAttackUnitNo = -1 ;

		slgUnit.Type	selfType = SLGUnit[SelectUnitNo].m_Type ;
		int				selfX = SLGUnit[SelectUnitNo].m_MapX ;
		int				selfY = SLGUnit[SelectUnitNo].m_MapY ;

		bool canMove = true ;
		bool canAttack = true ;
		// m_Ai[0] governs movement and m_Ai[1] governs how a target is picked. A4 in slot 0 never
		// moves; A3 stays put while m_AiTurnStop is nonzero.
		switch( SLGUnit[SelectUnitNo].m_Ai[0] ){
		case slgUnit.Ai.A4:
			canMove = false ;
			break ;
		case slgUnit.Ai.A3:
			if( SLGUnit[SelectUnitNo].m_AiTurnStop != 0 ){
				canMove = false ;
			}
			break ;
		}
		if( SLGUnit[SelectUnitNo].m_Ai[1] == slgUnit.Ai.A4 ){
			canAttack = false ;
		}
		// A panicked unit, or any unit once the player's selection turn has ended, neither moves
		// nor attacks; MoveEnd only blocks the move, so an attack from the current tile is still
		// considered.
		if( SLGUnit[SelectUnitNo].m_Panic || ( SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT && TurnEnd ) ){
			canMove = false ;
			canAttack = false ;
		}
		if( SLGUnit[SelectUnitNo].m_MoveEnd ){
			canMove = false ;
		}

		//---		攻撃可能範囲
		if( canMove ){
			// The attack area is built from every tile the unit can reach, with first true only
			// for the first reachable tile in the row-major scan, so CheckUnitAttack below means
			// "hittable after moving".
			SLGMap.SetUnitMove( selfX, selfY, SLGUnit[SelectUnitNo].m_Move, selfType, true, false ) ;
			bool first = true ;
			for( y = 0 ; y < SLGMap.m_SizeY ; y++ ){
				for( x = 0 ; x < SLGMap.m_SizeX ; x++ ){
					if( SLGMap.CheckUnitMove( x, y ) ){
						SLGMap.SetUnitAttack( x, y, selfType, ref SLGUnit[SelectUnitNo].m_AttackRange, first, false ) ;
						first = false ;
					}
				}
			}
		} else {
			// Without movement the move area is built with range 0 and the attack area is taken
			// only from the unit's own tile.
			SLGMap.SetUnitMove( selfX, selfY, 0, selfType, false, false ) ;
			SLGMap.SetUnitAttack( selfX, selfY, selfType, ref SLGUnit[SelectUnitNo].m_AttackRange, true, true ) ;
		}

		//---		攻撃対象
		target[0] = -1 ;
		target[1] = -1 ;
		// A3 maximises a hit count, so its bests start at 0 and any score of 1 or more wins; A4
		// minimises distance, so 100 is a ceiling and units 100 or more tiles away are never
		// chosen.
		best[0] = ( SLGUnit[SelectUnitNo].m_Ai[1] != slgUnit.Ai.A3 ) ? 100 : 0 ;
		best[1] = ( SLGUnit[SelectUnitNo].m_Ai[1] != slgUnit.Ai.A3 ) ? 100 : 0 ;
		// The LINE ability's reach: an attack range of 3 gives lineRange 5 tiles along a
		// direction.
		int lineRange = SLGUnit[SelectUnitNo].m_AttackRange[0] + 2 ;

		for( int i = 0 ; i < (int)Max.UNIT ; i++ ){
			if( !SLGUnit[i].m_Use ) continue ;

			slgUnit.Type unitType = SLGUnit[i].m_Type ;
			switch( selfType ){
			case slgUnit.Type.PLAYER:
			case slgUnit.Type.NPC:
				// Player and NPC units skip their own side and the player castle; enemy units skip
				// enemies and the enemy castle. Other self types apply no filter.
				if( unitType == slgUnit.Type.PLAYER || unitType == slgUnit.Type.NPC || unitType == slgUnit.Type.CASTLE_P ) continue ;
				break ;
			case slgUnit.Type.ENEMY:
				if( unitType == slgUnit.Type.ENEMY || unitType == slgUnit.Type.CASTLE_E ) continue ;
				break ;
			}

			int tx = SLGUnit[i].m_MapX ;
			int ty = SLGUnit[i].m_MapY ;
			bool targetCastle = ( unitType == slgUnit.Type.CASTLE_P || unitType == slgUnit.Type.CASTLE_E ) ;

			switch( SLGUnit[SelectUnitNo].m_Ai[1] ){
			case slgUnit.Ai.A1:
				// A1 picks the hostile with the fewest soldiers, both among hittable units and
				// overall.
				if( SLGMap.CheckUnitAttack( tx, ty ) ){
					if( target[0] == -1 || SLGUnit[i].m_Soldier < SLGUnit[target[0]].m_Soldier ){
						target[0] = i ;
					}
				}
				if( target[1] == -1 || SLGUnit[i].m_Soldier < SLGUnit[target[1]].m_Soldier ){
					target[1] = i ;
				}
				break ;

			case slgUnit.Ai.A2:
				// A2 first has SetDamage fill m_Damage for this unit against the acting unit, then
				// takes the hittable unit with the highest m_Damage for target[0] and the unit
				// with the lowest m_Damage overall for target[1].
				SLGUnit[i].SetDamage( slgUnit.DamageType.NORMAL, ref SLGUnit[SelectUnitNo], false ) ;
				if( SLGMap.CheckUnitAttack( tx, ty ) ){
					if( target[0] == -1 || SLGUnit[i].m_Damage > SLGUnit[target[0]].m_Damage ){
						target[0] = i ;
					}
				}
				if( target[1] == -1 || SLGUnit[i].m_Damage < SLGUnit[target[1]].m_Damage ){
					target[1] = i ;
				}
				break ;

			case slgUnit.Ai.A3:
				switch( SLGUnit[SelectUnitNo].m_Ability ){
				// RANGE3 scores each of the 8 standing tiles around the target by how many
				// hostiles the splash pattern for that direction (Range3AttackData, chosen through
				// AiB3DirData) would hit.
				case slgUnit.Ability.RANGE3:
					score[0] = 0 ;
					score[1] = 0 ;
					for( int dir = 0 ; dir < 8 ; dir++ ){
						sx = tx + AiB3Data[dir, 0, 0] ;
						sy = ty + AiB3Data[dir, 0, 1] ;
						if( sx < 0 || sx >= SLGMap.m_SizeX || sy < 0 || sy >= SLGMap.m_SizeY ) continue ;
						// A standing tile counts only if CheckUnitSet accepts it or it is the
						// unit's own tile.
						if( !( SLGMap.CheckUnitSet( sx, sy ) || ( sx == selfX && sy == selfY ) ) ) continue ;

						// count starts at 1 for the target itself.
						count = 1 ;
						castle = targetCastle ;
						for( int p = 0 ; p < (int)Max.ATTACK_SUB ; p++ ){
							ax = tx + Range3AttackData[(int)AiB3DirData[dir], p, 0] ;
							ay = ty + Range3AttackData[(int)AiB3DirData[dir], p, 1] ;
							if( ax < 0 || ax >= SLGMap.m_SizeX || ay < 0 || ay >= SLGMap.m_SizeY ) continue ;

							mapType = SLGMap.GetUnit( ax, ay ) ;
							switch( selfType ){
							case slgUnit.Type.PLAYER:
							case slgUnit.Type.NPC:
								if( mapType == slgUnit.Type.ENEMY ){
									count++ ;
								} else if( mapType == slgUnit.Type.CASTLE_E ){
									// When the target is a castle, the first hostile-castle cell
									// in the pattern clears the flag instead of adding, so the
									// target castle is not counted twice; later castle cells do
									// count.
									if( !castle ) count++ ;
									else castle = false ;
								}
								break ;
							case slgUnit.Type.ENEMY:
								if( mapType == slgUnit.Type.PLAYER || mapType == slgUnit.Type.NPC ){
									count++ ;
								} else if( mapType == slgUnit.Type.CASTLE_P ){
									if( !castle ) count++ ;
									else castle = false ;
								}
								break ;
							}
						}
						// Only a reachable standing tile may set score[0]; its position is stored
						// as y * width + x in UnitAttackArea at the target's tile, which is later
						// read back for target[0]. score[1] ignores reachability. Strict > keeps
						// the first direction on ties.
						if( SLGMap.CheckUnitMove( sx, sy ) && count > score[0] ){
							score[0] = count ;
							slgMap.UnitAttackArea[ty, tx] = sy * (int)slgMap.Size.X + sx ;
						}
						if( count > score[1] ){
							score[1] = count ;
						}
					}
					// Strict > means that on equal scores the unit with the lower index stays the
					// target.
					if( score[0] > best[0] ){
						target[0] = i ;
						best[0] = score[0] ;
					}
					if( score[1] > best[1] ){
						target[1] = i ;
						best[1] = score[1] ;
					}
					break ;

				// PASS scores a pierce: it stands next to the target and counts the unbroken chain
				// of hostiles behind it in the same direction.
				case slgUnit.Ability.PASS:
					score[0] = 0 ;
					score[1] = 0 ;
					for( int dir = 0 ; dir < 8 ; dir++ ){
						sx = tx + AiB3Data[dir, 0, 0] ;
						sy = ty + AiB3Data[dir, 0, 1] ;
						if( sx < 0 || sx >= SLGMap.m_SizeX || sy < 0 || sy >= SLGMap.m_SizeY ) continue ;
						if( !( SLGMap.CheckUnitSet( sx, sy ) || ( sx == selfX && sy == selfY ) ) ) continue ;

						ax = tx + AiB3Data[dir, 1, 0] ;
						ay = ty + AiB3Data[dir, 1, 1] ;
						count = 1 ;
						// A castle target scores just 1; the chain is not walked.
						if( !targetCastle ){
							while( true ){
								// Running off the map drops the chain back to 1.
								if( ax < 0 || ax >= SLGMap.m_SizeX || ay < 0 || ay >= SLGMap.m_SizeY ){
									count = 1 ;
									break ;
								}
								mapType = SLGMap.GetUnit( ax, ay ) ;
								bool hostile = false ;
								switch( selfType ){
								case slgUnit.Type.PLAYER:
								case slgUnit.Type.NPC:
									hostile = ( mapType == slgUnit.Type.ENEMY ) ;
									break ;
								case slgUnit.Type.ENEMY:
									hostile = ( mapType == slgUnit.Type.PLAYER || mapType == slgUnit.Type.NPC ) ;
									break ;
								}
								// The chain ends at the first non-hostile tile, and counts only if
								// CheckUnitSet accepts that tile or it is the unit's own tile;
								// otherwise it drops back to 1.
								if( !hostile ){
									if( !( SLGMap.CheckUnitSet( ax, ay ) || ( ax == selfX && ay == selfY ) ) ){
										count = 1 ;
									}
									break ;
								}
								count++ ;
								ax += AiB3Data[dir, 1, 0] ;
								ay += AiB3Data[dir, 1, 1] ;
							}
						}
						if( SLGMap.CheckUnitMove( sx, sy ) && count > score[0] ){
							score[0] = count ;
							slgMap.UnitAttackArea[ty, tx] = sy * (int)slgMap.Size.X + sx ;
						}
						if( count > score[1] ){
							score[1] = count ;
						}
					}
					if( score[0] > best[0] ){
						target[0] = i ;
						best[0] = score[0] ;
					}
					if( score[1] > best[1] ){
						target[1] = i ;
						best[1] = score[1] ;
					}
					break ;

				// LINE walks out from the target up to lineRange tiles to find a tile to stand on,
				// then counts hostiles on the opposite side within the rest of the range.
				case slgUnit.Ability.LINE:
					score[0] = 0 ;
					score[1] = 0 ;
					for( int dir = 0 ; dir < 8 ; dir++ ){
						sx = tx + AiB3Data[dir, 0, 0] ;
						sy = ty + AiB3Data[dir, 0, 1] ;
						bool found = false ;
						int step ;
						// On break, step holds the distance to the standing tile and sx/sy hold
						// that tile.
						for( step = 1 ; step <= lineRange ; step++ ){
							if( sx < 0 || sx >= SLGMap.m_SizeX || sy < 0 || sy >= SLGMap.m_SizeY ) break ;
							if( SLGMap.CheckUnitSet( sx, sy ) || ( sx == selfX && sy == selfY ) ){
								found = true ;
								break ;
							}
							sx += AiB3Data[dir, 0, 0] ;
							sy += AiB3Data[dir, 0, 1] ;
						}
						if( !found ) continue ;

						ax = tx + AiB3Data[dir, 1, 0] ;
						ay = ty + AiB3Data[dir, 1, 1] ;
						count = 1 ;
						castle = targetCastle ;
						// The far side covers lineRange - step tiles: with lineRange 5 and a stand
						// found at step 2, p runs 2, 3, 4, so three tiles are checked.
						for( int p = step ; p < lineRange ; p++, ax += AiB3Data[dir, 1, 0], ay += AiB3Data[dir, 1, 1] ){
							if( ax < 0 || ax >= SLGMap.m_SizeX || ay < 0 || ay >= SLGMap.m_SizeY ) break ;

							mapType = SLGMap.GetUnit( ax, ay ) ;
							switch( selfType ){
							case slgUnit.Type.PLAYER:
							case slgUnit.Type.NPC:
								if( mapType == slgUnit.Type.ENEMY ){
									count++ ;
								} else if( mapType == slgUnit.Type.CASTLE_E ){
									// Hostile-castle cells alternate between counted and skipped;
									// the first one is skipped when the target itself is a castle.
									if( !castle ){
										castle = true ;
										count++ ;
									} else {
										castle = false ;
									}
								}
								break ;
							case slgUnit.Type.ENEMY:
								if( mapType == slgUnit.Type.PLAYER || mapType == slgUnit.Type.NPC ){
									count++ ;
								} else if( mapType == slgUnit.Type.CASTLE_P ){
									if( !castle ){
										castle = true ;
										count++ ;
									} else {
										castle = false ;
									}
								}
								break ;
							}
						}
						if( SLGMap.CheckUnitMove( sx, sy ) && count > score[0] ){
							score[0] = count ;
							slgMap.UnitAttackArea[ty, tx] = sy * (int)slgMap.Size.X + sx ;
						}
						if( count > score[1] ){
							score[1] = count ;
						}
					}
					if( score[0] > best[0] ){
						target[0] = i ;
						best[0] = score[0] ;
					}
					if( score[1] > best[1] ){
						target[1] = i ;
						best[1] = score[1] ;
					}
					break ;

				// Other abilities fall back to the same damage-based choice as A2.
				default:
					SLGUnit[i].SetDamage( slgUnit.DamageType.NORMAL, ref SLGUnit[SelectUnitNo], false ) ;
					if( SLGMap.CheckUnitAttack( tx, ty ) ){
						if( target[0] == -1 || SLGUnit[i].m_Damage > SLGUnit[target[0]].m_Damage ){
							target[0] = i ;
						}
					}
					if( target[1] == -1 || SLGUnit[i].m_Damage < SLGUnit[target[1]].m_Damage ){
						target[1] = i ;
					}
					break ;
				}
				break ;

			// A4 picks the nearest hostile by Manhattan distance, e.g. self (2,3) and target (5,1)
			// give 3 + 2 = 5.
			case slgUnit.Ai.A4:
				dist = Mathf.Abs( selfX - tx ) + Mathf.Abs( selfY - ty ) ;
				if( SLGMap.CheckUnitAttack( tx, ty ) && dist < best[0] ){
					target[0] = i ;
					best[0] = dist ;
				}
				if( dist < best[1] ){
					target[1] = i ;
					best[1] = dist ;
				}
				break ;
			}
		}

		// No hostile at all: the unit stays put and does not attack.
		if( target[0] == -1 && target[1] == -1 ) return ;

		if( target[0] != -1 ){
			if( canAttack ){
				// UnitAttackArea holds y * width + x, so with a width of 20 the value 103 decodes
				// to x 3, y 5.
				int area = slgMap.UnitAttackArea[SLGUnit[target[0]].m_MapY, SLGUnit[target[0]].m_MapX] ;
				AiMoveX = area % (int)slgMap.Size.X ;
				AiMoveY = area / (int)slgMap.Size.X ;
				AiAttackUnitNo = target[0] ;
				return ;
			}
		} else {
			// With no hittable target, A2 in the movement slot holds position; otherwise the
			// overall best becomes the goal to walk towards. If target[0] exists but attacking is
			// blocked, the unit still walks towards it.
			if( SLGUnit[SelectUnitNo].m_Ai[0] == slgUnit.Ai.A2 ){
				canMove = false ;
			}
			target[0] = target[1] ;
		}

		//---		移動先
		if( canMove ){
			// The stage's AiMove, when not -1, widens the search so a route can be planned past
			// the unit's own reach.
			int move = ( StageData[Sys.Wk.BattleStage].AiMove != -1 ) ? StageData[Sys.Wk.BattleStage].AiMove : SLGUnit[SelectUnitNo].m_Move ;
			SLGMap.SetUnitMove( selfX, selfY, move, selfType, false, false ) ;

			int goalX, goalY ;
			// A5 walks to its fixed point m_AiX/m_AiY instead of towards a target.
			if( SLGUnit[SelectUnitNo].m_Ai[0] != slgUnit.Ai.A5 ){
				goalX = SLGUnit[target[0]].m_MapX ;
				goalY = SLGUnit[target[0]].m_MapY ;
			} else {
				goalX = SLGUnit[SelectUnitNo].m_AiX ;
				goalY = SLGUnit[SelectUnitNo].m_AiY ;
			}

			// The reachable tile closest to the goal by Manhattan distance wins, ties going to the
			// first in y-then-x order; tiles 100 or more away are ignored, leaving the unit in
			// place.
			int nearest = 100 ;
			for( y = 0 ; y < SLGMap.m_SizeY ; y++ ){
				for( x = 0 ; x < SLGMap.m_SizeX ; x++ ){
					if( SLGMap.CheckUnitMove( x, y ) ){
						dist = Mathf.Abs( goalX - x ) + Mathf.Abs( goalY - y ) ;
						if( dist < nearest ){
							AiMoveX = x ;
							AiMoveY = y ;
							nearest = dist ;
						}
					}
				}
			}

			// The route is taken from the wide move area, so it is read before SetUnitMove
			// rebuilds the area with the unit's own m_Move.
			string route = SLGMap.GetUnitMoveDir( AiMoveX, AiMoveY ) ;
			SLGMap.SetUnitMove( selfX, selfY, SLGUnit[SelectUnitNo].m_Move, selfType, true, false ) ;

			x = selfX ;
			y = selfY ;
			AiMoveX = x ;
			AiMoveY = y ;
			// Each route digit is one step: 0 up, 1 right, 2 down, 3 left. The last tile on the
			// route that lies inside the unit's real move area becomes the destination.
			for( int i = 0 ; i < route.Length ; i++ ){
				switch( route[i] ){
				case '0':	y-- ;	break ;
				case '1':	x++ ;	break ;
				case '2':	y++ ;	break ;
				case '3':	x-- ;	break ;
				}
				if( SLGMap.CheckUnitMove( x, y ) ){
					AiMoveX = x ;
					AiMoveY = y ;
				}
			}
		}
	}


	//-----------------------------------------------------------------------------
	// 特殊能力 次の実行
	//-----------------------------------------------------------------------------
	bool CheckUnitSpecialExec()
	{
		// SelectUnitSpecialCount starts at -1 and is incremented first, so the first call checks
		// slot 0. A value of 3 means all slots are used up.
		// A false return leaves the special step finished.
		SelectUnitSpecialEnd = true ;
		// A unit removed from play, or one whose slots are already exhausted, has nothing left to
		// run.
		if( !SLGUnit[SelectUnitNo].m_Use ) return false ;
		if( SelectUnitSpecialCount == (int)slgUnit.Max.SPECIAL ) return false ;

		EffectNumberModelId = null ;
		EffectDarkModelId = null ;

		// Slots whose value is not DAMAGE, STOP, SOLDIER_UP or HEAL are skipped; the loop stops at
		// the first one that is.
		SelectUnitSpecialCount++ ;
		while( SelectUnitSpecialCount < (int)slgUnit.Max.SPECIAL ){
			switch( SLGUnit[SelectUnitNo].m_Special[SelectUnitSpecialCount] ){
			case slgUnit.Special.DAMAGE:
			case slgUnit.Special.STOP:
			case slgUnit.Special.SOLDIER_UP:
			case slgUnit.Special.HEAL:
				// The camera is centred on the acting unit before its ability plays.
				B3D.SetCameraPosition( SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, 1f ) ;
				SelectUnitSpecialEnd = false ;
				return true ;
			}
			SelectUnitSpecialCount++ ;
		}
		return false ;
	}


	//-----------------------------------------------------------------------------
	// 特殊能力
	//-----------------------------------------------------------------------------
	int CheckUnitSpecial()
	{
		// After an ability, the step waits until the number and dark effect models finish before
		// moving to the next slot; 1 means no slot is left.
		if( SelectUnitSpecialEnd ){
			if( EffectNumberModelId != null && B3D.GetUnitUse( EffectNumberModelId ) ) return 0 ;
			if( EffectDarkModelId != null && B3D.GetUnitUse( EffectDarkModelId ) ) return 0 ;
			// Returning 0 here gives the next slot its own frame; its effect is applied on the
			// following call.
			if( !CheckUnitSpecialExec() ) return 1 ;
			SelectUnitSpecialEnd = false ;
			return 0 ;
		}

		int soldier ;
		switch( SLGUnit[SelectUnitNo].m_Special[SelectUnitSpecialCount] ){
		case slgUnit.Special.DAMAGE:
		case slgUnit.Special.STOP:
		case slgUnit.Special.SOLDIER_UP:
			bool hit = false ;
			for( int i = 0 ; i < (int)Max.UNIT ; i++ ){
				if( !SLGUnit[i].m_Use ) continue ;

				slgUnit.Type unitType = SLGUnit[i].m_Type ;
				// DAMAGE and STOP hit every opposing non-castle unit on the map; SOLDIER_UP
				// affects same-side non-castle units, including the acting unit itself.
				if( SLGUnit[SelectUnitNo].m_Special[SelectUnitSpecialCount] != slgUnit.Special.SOLDIER_UP ){
					switch( SLGUnit[SelectUnitNo].m_Type ){
					case slgUnit.Type.PLAYER:
					case slgUnit.Type.NPC:
						if( unitType == slgUnit.Type.PLAYER || unitType == slgUnit.Type.NPC
						 || unitType == slgUnit.Type.CASTLE_P || unitType == slgUnit.Type.CASTLE_E ) continue ;
						break ;
					case slgUnit.Type.ENEMY:
						if( unitType == slgUnit.Type.ENEMY
						 || unitType == slgUnit.Type.CASTLE_P || unitType == slgUnit.Type.CASTLE_E ) continue ;
						break ;
					}
				} else {
					switch( SLGUnit[SelectUnitNo].m_Type ){
					case slgUnit.Type.PLAYER:
					case slgUnit.Type.NPC:
						if( unitType == slgUnit.Type.ENEMY
						 || unitType == slgUnit.Type.CASTLE_P || unitType == slgUnit.Type.CASTLE_E ) continue ;
						break ;
					case slgUnit.Type.ENEMY:
						if( unitType == slgUnit.Type.PLAYER || unitType == slgUnit.Type.NPC
						 || unitType == slgUnit.Type.CASTLE_P || unitType == slgUnit.Type.CASTLE_E ) continue ;
						break ;
					}
				}

				switch( SLGUnit[SelectUnitNo].m_Special[SelectUnitSpecialCount] ){
				case slgUnit.Special.DAMAGE:
					SelectAttackUnitNo = i ;
					// SelectAttackUnitNo tells SubUnitSoldier which unit takes the hit; a nonzero
					// result is passed up at once as 2, leaving SelectUnitSpecialEnd false.
					if( SubUnitSoldier( slgUnit.DamageType.S2000, 0f ) != 0 ){
						return 2 ;
					}
					hit = true ;
					break ;

				case slgUnit.Special.STOP:
					// STOP acts only on turns divisible by 5 (5, 10, ...). EffectDarkModelId keeps
					// only the last poison model created, and that is the one the wait checks.
					if( SLGTurn.m_Turn % 5 == 0 ){
						SLGUnit[i].m_Panic = true ;
						B3D.SetUnitConfuse( SLGUnit[i].m_ModelId, SLGUnit[i].m_Panic ) ;
						if( Sys.Wk.Sw.BattleEffect != 0 ){
							EffectDarkModelId = B3D.CreateUnit( (int)Battle3D.UNIT_MDL.POISON, SLGUnit[i].m_Position.x, SLGUnit[i].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECT ) ;
						}
					}
					break ;

				case slgUnit.Special.SOLDIER_UP:
					// SOLDIER_UP reaches allies within 2 tiles on both axes, a 5 by 5 square
					// around the acting unit.
					if( Mathf.Abs( SLGUnit[SelectUnitNo].m_MapX - SLGUnit[i].m_MapX ) <= 2
					 && Mathf.Abs( SLGUnit[SelectUnitNo].m_MapY - SLGUnit[i].m_MapY ) <= 2 ){
						soldier = SLGUnit[i].m_Soldier ;
						SLGUnit[i].HealSoldier( slgUnit.HealType.S20 ) ;
						if( SLGUnit[i].m_Type == slgUnit.Type.ENEMY ){
							// UnitEnemySoldier gains only the soldiers actually restored, measured
							// as after minus before.
							UnitEnemySoldier += SLGUnit[i].m_Soldier - soldier ;
						}
						B3D.SetUnitHPRate( SLGUnit[i].m_ModelId, (float)SLGUnit[i].m_Soldier / (float)SLGUnit[i].m_SoldierMax ) ;
						if( Sys.Wk.Sw.BattleEffect != 0 ){
							B3D.CreateUnit( (int)Battle3D.UNIT_MDL.RECOVER, SLGUnit[i].m_Position.x, SLGUnit[i].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECT ) ;
							EffectNumberModelId = B3D.CreateUnit( (int)Battle3D.UNIT_MDL.DAMAGE, SLGUnit[i].m_Position.x, SLGUnit[i].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECTP ) ;
							B3D.SetUnitDamageParam( EffectNumberModelId, SLGUnit[i].m_Damage ) ;
						}
					}
					break ;
				}
			}
			if( hit ){
				Sys.Snd.PlaySe( SoundMan.WSD_SE69_PANCH, false ) ;
			}
			break ;

		case slgUnit.Special.HEAL:
			soldier = SLGUnit[SelectUnitNo].m_Soldier ;
			// HEAL restores the acting unit itself; the enemy total and the HP bar are updated the
			// same way as for SOLDIER_UP.
			SLGUnit[SelectUnitNo].HealSoldier( slgUnit.HealType.S30000 ) ;
			if( SLGUnit[SelectUnitNo].m_Type == slgUnit.Type.ENEMY ){
				UnitEnemySoldier += SLGUnit[SelectUnitNo].m_Soldier - soldier ;
			}
			B3D.SetUnitHPRate( SLGUnit[SelectUnitNo].m_ModelId, (float)SLGUnit[SelectUnitNo].m_Soldier / (float)SLGUnit[SelectUnitNo].m_SoldierMax ) ;
			if( Sys.Wk.Sw.BattleEffect != 0 ){
				B3D.CreateUnit( (int)Battle3D.UNIT_MDL.RECOVER, SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECT ) ;
				EffectNumberModelId = B3D.CreateUnit( (int)Battle3D.UNIT_MDL.DAMAGE, SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECTP ) ;
				B3D.SetUnitDamageParam( EffectNumberModelId, SLGUnit[SelectUnitNo].m_Damage ) ;
			}
			break ;
		}

		// Marks the ability done, so the next call waits for its effects and then moves to the
		// next slot.
		SelectUnitSpecialEnd = true ;
		return 0 ;
	}


	//-----------------------------------------------------------------------------
	// 火災 開始判定
	//-----------------------------------------------------------------------------
	bool CheckFireExec()
	{
		// Resets the fire step; the camera goes to the first unit in index order standing on a
		// burning tile.
		FireEnd = false ;
		EffectNumberModelId = null ;

		for( int i = 0 ; i < (int)Max.UNIT ; i++ ){
			if( SLGUnit[i].m_Use && SLGMap.CheckFire( SLGUnit[i].m_MapX, SLGUnit[i].m_MapY ) ){
				B3D.SetCameraPosition( SLGUnit[i].m_Position.x, SLGUnit[i].m_Position.y, 1f ) ;
				return true ;
			}
		}
		return false ;
	}


	//-----------------------------------------------------------------------------
	// 火災ダメージ
	//-----------------------------------------------------------------------------
	int CheckFire()
	{
		// Once damage is applied, later calls wait for the number effect model before reporting 1.
		if( FireEnd ){
			if( EffectNumberModelId != null && B3D.GetUnitUse( EffectNumberModelId ) ) return 0 ;
			return 1 ;
		}

		// Every unit on a fire tile takes FIRE damage in one pass; a nonzero result from
		// SubUnitSoldier stops the pass and returns 2.
		for( int i = 0 ; i < (int)Max.UNIT ; i++ ){
			if( SLGUnit[i].m_Use && SLGMap.CheckFire( SLGUnit[i].m_MapX, SLGUnit[i].m_MapY ) ){
				SelectAttackUnitNo = i ;
				if( SubUnitSoldier( slgUnit.DamageType.FIRE, 0f ) != 0 ){
					return 2 ;
				}
			}
		}
		// The sound plays once for the whole pass, not once per unit.
		FireEnd = true ;
		Sys.Snd.PlaySe( SoundMan.WSD_SE69_PANCH, false ) ;
		return 0 ;
	}


	//-----------------------------------------------------------------------------
	// スクリプト判定
	//-----------------------------------------------------------------------------
	void CheckScript( ScriptType type, int data )
	{
		// Stages without a script base have no battle events.
		if( Script[Sys.Wk.BattleStage] == gmAdv.Script.NONE ) return ;

		int i ;
		bool found = false ;
		// Only the first entry matching the turn number or unit number is used; found stops the
		// loop with i pointing at it.
		for( i = 0 ; i < SLGTurn.m_ScriptCount ; i++ ){
			switch( type ){
			case ScriptType.TURN:
				if( SLGTurn.m_Script[i].Turn == data ) found = true ;
				break ;
			case ScriptType.UNIT:
				if( SLGTurn.m_Script[i].UnitNo == data ) found = true ;
				break ;
			}
			if( found ) break ;
		}

		if( found ){
			// The queued id is the stage's base script plus the entry's No, so No 2 picks the
			// second script after the base. Calling again with the same data queues it again.
			RestartScriptNo[RestartScriptCount] = (gmAdv.Script)( (int)Script[Sys.Wk.BattleStage] + SLGTurn.m_Script[i].No ) ;
			RestartScriptCount++ ;
		}
	}


	//-----------------------------------------------------------------------------
	// メッセージ
	//-----------------------------------------------------------------------------
	void SetMessage( MessageTypeNo type )
	{
		// Starts the message from INIT; ExecMessage then runs it one frame per call.
		MessageType = type ;
		MessageExec = MessageExecNo.INIT ;
	}

	bool ExecMessage()
	{
		// Returns true while the message is still running and false only on the frame it finishes;
		// after that, END also returns true.
		switch( MessageExec ){
		case MessageExecNo.INIT:
			MessageWait = 0 ;
			Sys.Snd.PlayBgm( MessageType == MessageTypeNo.LOSE ? SoundMan.STRM_BGM18_GAMEOVER0 : SoundMan.STRM_BGM17_CLEAR0, false ) ;
			MessageExec = MessageExecNo.ANIM ;
			break ;

		case MessageExecNo.ANIM:
			MessageWait++ ;
			// The message stays for at least 60 calls before it can end.
			if( MessageWait < 60 ) break ;

			// After that, pressing A ends it at once with a confirm sound; otherwise it waits
			// until the music stops playing.
			if( Sys.Pad.IsTrigger( (uint)PadInfo.BUTTON.A ) ){
				Sys.Snd.PlaySe( SoundMan.WSD_SE02_KETTEI, false ) ;
			} else if( Sys.Snd.CheckPlayBgm() ){
				break ;
			}

			// In battle flow, a win moves to the next script file in ADV flow with the stage
			// cleared to -1; a loss goes to SAVE_M. Both set BattleLevelUp.
			if( Sys.Wk.GetGameFlow() == Work.GAME_FLOW.BATTLE ){
				Sys.Wk.BattleLevelUp = true ;
				if( MessageType != MessageTypeNo.LOSE ){
					Sys.Wk.ScriptFileNo = Sys.Wk.ScriptFileNoAfter ;
					Sys.Wk.BattleStage = -1 ;
					Sys.Wk.Unlock = true ;
					Sys.Wk.SetGameFlow( Work.GAME_FLOW.ADV ) ;
				} else {
					Sys.Wk.SetGameFlow( Work.GAME_FLOW.SAVE_M ) ;
				}
			}
			// END is not handled by the switch, so later calls do nothing and return true.
			MessageExec = MessageExecNo.END ;
			return false ;
		}
		return true ;
	}


	//-----------------------------------------------------------------------------
	// カットイン
	//-----------------------------------------------------------------------------
	void ExecCutIn()
	{
		switch( CutInExec ){
		case CutInExecNo.INIT:
			// m_CutIn is 1-based: value 1 loads cut01 into slot 0. Textures are loaded on first
			// use and cached in CutIn and CutInBg.
			int index = SLGUnit[SelectUnitNo].m_CutIn - 1 ;
			if( CutIn[index] == null ){
				CutIn[index] = Resources.Load( string.Format( "Texture/cutin/cut{0:D2}", SLGUnit[SelectUnitNo].m_CutIn ) ) as Texture ;
			}
			// CutInData column 1 is a 0-based background index whose file name is 1-based, so 0
			// loads bg1; column 0 is the voice played.
			int bg = CutInData[index, 1] ;
			if( CutInBg[bg] == null ){
				CutInBg[bg] = Resources.Load( string.Format( "Texture/cutin/bg{0}", bg + 1 ) ) as Texture ;
			}
			// Slot 4 of CutInBg holds the BK texture shared by all cut-ins.
			if( CutInBg[4] == null ){
				CutInBg[4] = Resources.Load( "Texture/cutin/BK" ) as Texture ;
			}
			Sys.Snd.PlaySe( SoundMan.WSD_SE58_MIKATA, false ) ;
			Sys.Snd.StopVoice() ;
			// The voice plays only when SelectAttackUnitNo's m_Critical is SUPER; any voice
			// already playing is stopped first either way.
			if( SLGUnit[SelectAttackUnitNo].m_Critical == slgUnit.Critical.SUPER ){
				Sys.Snd.PlayVoice( CutInData[index, 0] ) ;
			}
			CutInWait = 0 ;
			CutInExec = CutInExecNo.ANIM ;
			break ;

		case CutInExecNo.ANIM:
			CutInWait++ ;
			// The cut-in lasts 60 calls, then returns to NONE.
			if( CutInWait >= 60 ){
				CutInExec = CutInExecNo.NONE ;
			}
			break ;
		}
	}
}
