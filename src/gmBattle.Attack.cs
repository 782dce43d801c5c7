/*
 * Runs a unit's attack one frame at a time and applies each strike's damage, unit removal and any
 * stage win or lose that follows. CheckUnitAttack keeps its progress in shared fields
 * (SelectUnitAttackInit, SelectUnitAttackAnim, SelectUnitAttackCutIn, SelectUnitAttackCount) and
 * returns 0 while the attack continues, so each call resumes where the last one stopped. The
 * attack first builds the ability's targets or effect, then drives the hit phase and finally waits
 * for the animation before counting the strike. Every hit goes through SubUnitSoldier, which works
 * on SelectAttackUnitNo, so callers swap that index to the struck unit and restore it afterwards.
 */
using UnityEngine;

public partial class gmBattle : MonoBehaviour {
	/// <summary>
	/// Return codes: 0 means still running, 1 means every strike is done, 2 means SubUnitSoldier
	/// set a win or lose message, and 3 means a cut-in was started. After a 3, the next call
	/// re-enters the same step, and the pending hit is then applied without new damage.
	/// </summary>
	private int CheckUnitAttack() {
		int mapX;
		int mapY;
		// This is the last phase of a strike. It waits until the attack animation and the damage
		// number model are gone, then counts the strike.
		if (SelectUnitAttackAnim) {
			if (Sys.Wk.Sw.BattleAnime != 0 && B3D.CheckUnitAttackAnimation(SLGUnit[SelectUnitNo].m_ModelId)) {
				return 0;
			}
			if (EffectNumberModelId != null && B3D.GetUnitUse(EffectNumberModelId)) {
				return 0;
			}
			SelectUnitAttackAnim = false;
			SelectUnitAttackCount++;
			// The target is still alive and strikes remain, so the attack repeats. RANGE3, FAR and
			// LINE clear the init flag so that their targets or effect are built again. The other
			// abilities keep the flag and go straight back to the hit phase.
			if (SLGUnit[SelectAttackUnitNo].m_Use && SLGUnit[SelectUnitNo].m_AttackCount != SelectUnitAttackCount) {
				switch (SLGUnit[SelectUnitNo].m_Ability) {
				case slgUnit.Ability.RANGE3:
				case slgUnit.Ability.FAR:
				case slgUnit.Ability.LINE:
					SelectUnitAttackInit = false;
					break;
				}
				return 0;
			}
			// BACK pushes a surviving non-castle target one tile further along the attacker's
			// direction. This happens only if the tile is on the map and CheckUnitSet accepts it.
			// The old map cell is cleared before the coordinates change, and the new cell is set
			// after they change.
			if (SLGUnit[SelectAttackUnitNo].m_Use && SLGUnit[SelectAttackUnitNo].m_Type != slgUnit.Type.CASTLE_P && SLGUnit[SelectAttackUnitNo].m_Type != slgUnit.Type.CASTLE_E && SLGUnit[SelectUnitNo].m_Ability == slgUnit.Ability.BACK) {
				mapX = SLGUnit[SelectAttackUnitNo].m_MapX + BackData[(int)SLGUnit[SelectUnitNo].m_Dir,0];
				mapY = SLGUnit[SelectAttackUnitNo].m_MapY + BackData[(int)SLGUnit[SelectUnitNo].m_Dir,1];
				if (mapX >= 0 && mapX < SLGMap.m_SizeX && mapY >= 0 && mapY < SLGMap.m_SizeY && SLGMap.CheckUnitSet(mapX, mapY)) {
					SLGMap.DelUnit(SLGUnit[SelectAttackUnitNo].m_MapX, SLGUnit[SelectAttackUnitNo].m_MapY);
					SLGUnit[SelectAttackUnitNo].m_MapX = mapX;
					SLGUnit[SelectAttackUnitNo].m_MapY = mapY;
					// The pixel position is the centre of a 16-unit tile. For example, tile 3
					// gives 8 + 48 = 56.
					SLGUnit[SelectAttackUnitNo].m_Position.x = 8f + 16 * mapX;
					SLGUnit[SelectAttackUnitNo].m_Position.y = 8f + 16 * mapY;
					B3D.SetUnitPosition(SLGUnit[SelectAttackUnitNo].m_ModelId, SLGUnit[SelectAttackUnitNo].m_Position.x, SLGUnit[SelectAttackUnitNo].m_Position.y, (int)SLGUnit[SelectAttackUnitNo].m_Dir);
					SLGMap.SetUnit(SLGUnit[SelectAttackUnitNo].m_MapX, SLGUnit[SelectAttackUnitNo].m_MapY, SLGUnit[SelectAttackUnitNo].m_Type);
					SetUnitParamAttr(SLGUnit[SelectAttackUnitNo].m_Type, true);
				}
			}
			return 1;
		}
		int subUnitNo;
		if (!SelectUnitAttackInit) {
			switch (SLGTurn.m_Type) {
			case slgTurn.Type.ENEMY_COUNTER_PLAYER:
			case slgTurn.Type.ENEMY_COUNTER_NPC:
			case slgTurn.Type.PLAYER_COUNTER:
				SelectUnitAttackCount = SLGUnit[SelectUnitNo].m_AttackCount - 1;
				break;
			}
			// This stays -1 unless FAR or LINE takes an effect slot. The finish step checks it
			// before ending the slot.
			SelectEffectNo = -1;
			switch (SLGUnit[SelectUnitNo].m_Ability) {
			case slgUnit.Ability.RANGE3: {
					// When the main target is a castle, the first castle-type unit matched by any
					// offset is passed over once. Only one such match is dropped across all the
					// offsets.
					bool skipCastle = SLGUnit[SelectAttackUnitNo].m_Type == slgUnit.Type.CASTLE_P || SLGUnit[SelectAttackUnitNo].m_Type == slgUnit.Type.CASTLE_E;
					// Each Range3AttackData offset is taken from the target's tile for the
					// attacker's direction. The first opposing unit found on that tile is stored
					// as a sub-target, and -1 means no unit was found.
					for (int i = 0; i < (int)Max.ATTACK_SUB; i++) {
						mapX = SLGUnit[SelectAttackUnitNo].m_MapX + Range3AttackData[(int)SLGUnit[SelectUnitNo].m_Dir,i,0];
						mapY = SLGUnit[SelectAttackUnitNo].m_MapY + Range3AttackData[(int)SLGUnit[SelectUnitNo].m_Dir,i,1];
						SelectAttackSubUnitNo[i] = -1;
						for (subUnitNo = 0; subUnitNo < (int)Max.UNIT; subUnitNo++) {
							if (SLGUnit[subUnitNo].m_Use) {
								// Player and NPC attackers skip PLAYER, NPC and CASTLE_P units.
								// Enemy attackers skip ENEMY and CASTLE_E units. The later
								// opposing-unit scans use the same rule.
								switch (SLGUnit[SelectUnitNo].m_Type) {
								case slgUnit.Type.PLAYER:
								case slgUnit.Type.NPC:
									switch (SLGUnit[subUnitNo].m_Type) {
									case slgUnit.Type.PLAYER:
									case slgUnit.Type.NPC:
									case slgUnit.Type.CASTLE_P:
										continue;
									}
									break;
								case slgUnit.Type.ENEMY:
									switch (SLGUnit[subUnitNo].m_Type) {
									case slgUnit.Type.ENEMY:
									case slgUnit.Type.CASTLE_E:
										continue;
									}
									break;
								}
								if (SLGUnit[subUnitNo].m_MapX == mapX && SLGUnit[subUnitNo].m_MapY == mapY) {
									switch (SLGUnit[subUnitNo].m_Type) {
									case slgUnit.Type.CASTLE_P:
									case slgUnit.Type.CASTLE_E:
										if (skipCastle) {
											skipCastle = false;
											continue;
										}
										break;
									}
									SelectAttackSubUnitNo[i] = subUnitNo;
									break;
								}
							}
						}
					}
					break;
				}
			case slgUnit.Ability.FAR:
				// With battle effects off, no arrow is drawn. The sound plays only on the last
				// strike, when the count equals m_AttackCount - 1.
				if (Sys.Wk.Sw.BattleEffect == 0) {
					if (SelectUnitAttackCount == SLGUnit[SelectUnitNo].m_AttackCount - 1) {
						Sys.Snd.PlaySe(AttackSe[(int)SLGUnit[SelectUnitNo].m_Kind], false);
					}
				} else {
					// This scans for the first free effect slot. The arrow then flies from the
					// attacker's tile to the target's tile, and its model follows that effect.
					subUnitNo = 0;
					while (SLGEffect[subUnitNo].m_Use && subUnitNo < (int)Max.EFFECT) {
						subUnitNo++;
					}
					if (subUnitNo < (int)Max.EFFECT) {
						SLGEffect[subUnitNo].Init(slgEffect.Type.ARROW, SLGUnit[SelectUnitNo].m_MapX, SLGUnit[SelectUnitNo].m_MapY, (slgEffect.TypeDir)SLGUnit[SelectUnitNo].m_Dir, Sys.Wk.Sw.BattleSpeed, Sys.Wk.Sw.BattleEffect, SLGUnit[SelectAttackUnitNo].m_MapX, SLGUnit[SelectAttackUnitNo].m_MapY);
						SelectEffectNo = subUnitNo;
						EffectWeaponModelId = B3D.CreateUnit((int)Battle3D.UNIT_MDL.ARROW, SLGEffect[subUnitNo].m_Position.x, SLGEffect[subUnitNo].m_Position.y, (int)SLGUnit[SelectUnitNo].m_Dir, false, (int)Battle3D.UNIT_TYPE.EFFECT);
						Sys.Snd.PlaySe(AttackSe[(int)SLGUnit[SelectUnitNo].m_Kind], false);
					}
				}
				break;
			case slgUnit.Ability.LINE:
				subUnitNo = 0;
				while (SLGEffect[subUnitNo].m_Use && subUnitNo < (int)Max.EFFECT) {
					subUnitNo++;
				}
				if (subUnitNo < (int)Max.EFFECT) {
					// The magic effect starts on the attacker's tile, with m_AttackRange[0] + 2
					// passed as its extent.
					SLGEffect[subUnitNo].Init(slgEffect.Type.MAGIC, SLGUnit[SelectUnitNo].m_MapX, SLGUnit[SelectUnitNo].m_MapY, (slgEffect.TypeDir)SLGUnit[SelectUnitNo].m_Dir, Sys.Wk.Sw.BattleSpeed, Sys.Wk.Sw.BattleEffect, SLGUnit[SelectUnitNo].m_AttackRange[0] + 2, -1);
					SelectEffectNo = subUnitNo;
					EffectWeaponModelId = B3D.CreateUnit((int)Battle3D.UNIT_MDL.SPELL, SLGEffect[subUnitNo].m_Position.x, SLGEffect[subUnitNo].m_Position.y, 0, Sys.Wk.Sw.BattleEffect == 0, (int)Battle3D.UNIT_TYPE.EFFECT);
					// SelectUnitAttackCastle records which units this LINE pass has already hit.
					// It is cleared here so that each new cast can hit them again.
					subUnitNo = 0;
					while (subUnitNo < (int)Max.UNIT) {
						SelectUnitAttackCastle[subUnitNo] = false;
						subUnitNo++;
					}
					Sys.Snd.PlaySe(AttackSe[(int)SLGUnit[SelectUnitNo].m_Kind], false);
				}
				break;
			case slgUnit.Ability.PASS:
				// The move string holds one direction digit per step and starts with two. For
				// example, with direction 2, a target followed by one enemy and then a free tile
				// gives "22", then "222". InitMove then receives "222".
				SelectUnitMoveDir = string.Format("{0}{1}", (int)SLGUnit[SelectUnitNo].m_Dir, (int)SLGUnit[SelectUnitNo].m_Dir);
				mapX = SLGUnit[SelectAttackUnitNo].m_MapX;
				mapY = SLGUnit[SelectAttackUnitNo].m_MapY;
				for (;;) {
					mapX += BackData[(int)SLGUnit[SelectUnitNo].m_Dir,0];
					mapY += BackData[(int)SLGUnit[SelectUnitNo].m_Dir,1];
					// The flag is reset before the bounds check. Running off the map therefore
					// leaves it false, and the attack falls back to a plain hit on the target.
					SelectUnitAttackMove = false;
					if (mapX < 0 || mapX >= SLGMap.m_SizeX || mapY < 0 || mapY >= SLGMap.m_SizeY) {
						break;
					}
					slgUnit.Type mapUnit = SLGMap.GetUnit(mapX, mapY);
					switch (SLGUnit[SelectUnitNo].m_Type) {
					case slgUnit.Type.PLAYER:
					case slgUnit.Type.NPC:
						if (mapUnit == slgUnit.Type.ENEMY) {
							SelectUnitAttackMove = true;
						}
						break;
					case slgUnit.Type.ENEMY:
						if (mapUnit == slgUnit.Type.PLAYER || mapUnit == slgUnit.Type.NPC) {
							SelectUnitAttackMove = true;
						}
						break;
					}
					// The first non-opposing tile ends the walk. The attacker lifts off the map
					// and starts moving only if CheckUnitSet accepts that tile.
					if (!SelectUnitAttackMove) {
						if (SLGMap.CheckUnitSet(mapX, mapY)) {
							SLGMap.DelUnit(SLGUnit[SelectUnitNo].m_MapX, SLGUnit[SelectUnitNo].m_MapY);
							SLGUnit[SelectUnitNo].InitMove(SelectUnitMoveDir);
							SelectUnitAttackMove = true;
						}
						break;
					}
					SelectUnitMoveDir += string.Format("{0}", (int)SLGUnit[SelectUnitNo].m_Dir);
				}
				break;
			}
			// The camera and model are set to the attacker before the attack animation starts.
			SelectUnitAttackInit = true;
			B3D.SetCameraPosition(SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, 1f);
			B3D.SetUnitPosition(SLGUnit[SelectUnitNo].m_ModelId, SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, (int)SLGUnit[SelectUnitNo].m_Dir);
			if (Sys.Wk.Sw.BattleAnime != 0) {
				B3D.SetUnitAttackAnimation(SLGUnit[SelectUnitNo].m_ModelId);
			}
		}
		bool attackEnd = false;
		bool attackFinish = false;
		switch (SLGUnit[SelectUnitNo].m_Ability) {
		case slgUnit.Ability.RANGE3:
			subUnitNo = 0;
			// Sub-targets are struck in order by swapping SelectAttackUnitNo. An entry is set to
			// -1 after its hit, so resuming after a cut-in does not hit it twice.
			while (subUnitNo < (int)Max.ATTACK_SUB) {
				if (SelectAttackSubUnitNo[subUnitNo] != -1) {
					int saveNo = SelectAttackUnitNo;
					SelectAttackUnitNo = SelectAttackSubUnitNo[subUnitNo];
					switch (SubUnitSoldier(slgUnit.DamageType.NORMAL, 0f)) {
					case 1:
						return 2;
					// On a cut-in the entry is kept. The next call re-strikes it, and
					// SubUnitSoldier then applies the stored damage.
					case 2:
						SelectAttackUnitNo = saveNo;
						return 3;
					default:
						SelectAttackSubUnitNo[subUnitNo] = -1;
						SelectAttackUnitNo = saveNo;
						break;
					}
				}
				subUnitNo++;
			}
			attackEnd = true;
			break;
		case slgUnit.Ability.FAR:
			if (Sys.Wk.Sw.BattleEffect == 0) {
				attackEnd = true;
			} else {
				// The arrow moves one step each call while CheckMove reports motion. When it
				// stops, its model is removed and the main target is hit.
				if (SLGEffect[SelectEffectNo].CheckMove()) {
					B3D.SetCameraPosition(SLGEffect[SelectEffectNo].m_Position.x, SLGEffect[SelectEffectNo].m_Position.y, 1f);
					B3D.SetUnitPosition(EffectWeaponModelId, SLGEffect[SelectEffectNo].m_Position.x, SLGEffect[SelectEffectNo].m_Position.y, (int)SLGEffect[SelectEffectNo].m_Dir);
				} else {
					B3D.DeleteUnit(EffectWeaponModelId);
					attackEnd = true;
				}
			}
			break;
		case slgUnit.Ability.PASS:
			// PASS moves the attacker through the opposing line, one MoveUnit step per call. Units
			// are hit along the way, and the main target is not hit separately.
			if (SelectUnitAttackMove) {
				B3D.SetCameraPosition(SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, 1f);
				B3D.MoveUnit(SLGUnit[SelectUnitNo].m_ModelId, SLGUnit[SelectUnitNo].m_MoveAdd.x, SLGUnit[SelectUnitNo].m_MoveAdd.y);
				// When a tile step completes, any opposing unit on the attacker's current tile
				// takes the remaining strikes.
				if (SLGUnit[SelectUnitNo].m_MoveDirCount != 0 && SLGUnit[SelectUnitNo].m_MoveCount == 0) {
					for (subUnitNo = 0; subUnitNo < (int)Max.UNIT; subUnitNo++) {
						if (SLGUnit[subUnitNo].m_Use) {
							switch (SLGUnit[SelectUnitNo].m_Type) {
							case slgUnit.Type.PLAYER:
							case slgUnit.Type.NPC:
								switch (SLGUnit[subUnitNo].m_Type) {
								case slgUnit.Type.PLAYER:
								case slgUnit.Type.NPC:
									continue;
								}
								break;
							case slgUnit.Type.ENEMY:
								if (SLGUnit[subUnitNo].m_Type == slgUnit.Type.ENEMY) {
									continue;
								}
								break;
							}
							if (SLGUnit[subUnitNo].m_MapX == SLGUnit[SelectUnitNo].m_MapX && SLGUnit[subUnitNo].m_MapY == SLGUnit[SelectUnitNo].m_MapY) {
								int saveNo = SelectAttackUnitNo;
								SelectAttackUnitNo = subUnitNo;
								// subUnitNo is reused as the strike counter. After a cut-in it
								// resumes from SelectUnitAttackCutInCount, so strikes already
								// shown are not repeated.
								subUnitNo = (SelectUnitAttackCutIn ? SelectUnitAttackCutInCount : SelectUnitAttackCount);
								while (SLGUnit[SelectAttackUnitNo].m_Use && subUnitNo != SLGUnit[SelectUnitNo].m_AttackCount) {
									float npos;
									// On attack turns each damage number is shifted by 8 per
									// strike so the numbers do not overlap. For example, strikes
									// 0, 1 and 2 use offsets 0, 8 and 16. Counter turns use 0.
									switch (SLGTurn.m_Type) {
									case slgTurn.Type.PLAYER_ATTACK:
									case slgTurn.Type.NPC_ATTACK:
									case slgTurn.Type.ENEMY_ATTACK:
										npos = 8 * subUnitNo;
										break;
									default:
										npos = 0f;
										break;
									}
									switch (SubUnitSoldier(slgUnit.DamageType.NORMAL, npos)) {
									case 1:
										return 2;
									case 2:
										SelectUnitAttackCutInCount = subUnitNo;
										SelectAttackUnitNo = saveNo;
										// The move step is zeroed while the cut-in plays. The
										// strike index is saved in SelectUnitAttackCutInCount.
										SLGUnit[SelectUnitNo].m_MoveAdd.x = 0f;
										SLGUnit[SelectUnitNo].m_MoveAdd.y = 0f;
										return 3;
									default:
										subUnitNo++;
										break;
									}
								}
								SelectAttackUnitNo = saveNo;
								Sys.Snd.PlaySe(AttackSe[(int)SLGUnit[SelectUnitNo].m_Kind], false);
								// This break leaves the unit scan, so only one unit per tile is
								// struck.
								break;
							}
						}
					}
				}
				// Once the move ends, the attacker is put back on the map at its new tile and the
				// strike finishes.
				if (!SLGUnit[SelectUnitNo].CheckMove()) {
					SLGMap.SetUnit(SLGUnit[SelectUnitNo].m_MapX, SLGUnit[SelectUnitNo].m_MapY, SLGUnit[SelectUnitNo].m_Type);
					SetUnitParamAttr(SLGUnit[SelectUnitNo].m_Type, true);
					attackFinish = true;
				}
			} else {
				attackEnd = true;
			}
			break;
		case slgUnit.Ability.LINE:
			// While a cut-in is pending, the effect is not advanced. The same tile is processed
			// again and the stored hit is applied.
			if (SelectUnitAttackCutIn || SLGEffect[SelectEffectNo].CheckMove()) {
				// The lower bounds test pixel position and the upper bounds test tile index. Once
				// the effect leaves the map, the spell ends.
				if (SLGEffect[SelectEffectNo].m_Position.x < 0f || SLGEffect[SelectEffectNo].m_MapX >= SLGMap.m_SizeX || SLGEffect[SelectEffectNo].m_Position.y < 0f || SLGEffect[SelectEffectNo].m_MapY >= SLGMap.m_SizeY) {
					B3D.DeleteUnit(EffectWeaponModelId);
					attackFinish = true;
				} else {
					// Hits are checked only when the effect lands on a tile, that is, when
					// m_MoveCount is 0.
					if (SLGEffect[SelectEffectNo].m_MoveCount == 0) {
						for (subUnitNo = 0; subUnitNo < (int)Max.UNIT; subUnitNo++) {
							if (SLGUnit[subUnitNo].m_Use) {
								switch (SLGUnit[SelectUnitNo].m_Type) {
								case slgUnit.Type.PLAYER:
								case slgUnit.Type.NPC:
									switch (SLGUnit[subUnitNo].m_Type) {
									case slgUnit.Type.PLAYER:
									case slgUnit.Type.NPC:
									case slgUnit.Type.CASTLE_P:
										continue;
									}
									break;
								case slgUnit.Type.ENEMY:
									switch (SLGUnit[subUnitNo].m_Type) {
									case slgUnit.Type.ENEMY:
									case slgUnit.Type.CASTLE_E:
										continue;
									}
									break;
								}
								if (SLGUnit[subUnitNo].m_MapX == SLGEffect[SelectEffectNo].m_MapX && SLGUnit[subUnitNo].m_MapY == SLGEffect[SelectEffectNo].m_MapY) {
									int castleIdx = 0;
									while (castleIdx < (int)slgUnit.Max.CASTLE_NO) {
										if (SLGUnit[subUnitNo].m_CastleNo[castleIdx] != -1 && SelectUnitAttackCastle[SLGUnit[subUnitNo].m_CastleNo[castleIdx]]) {
											break;
										}
										castleIdx++;
									}
									if (castleIdx != (int)slgUnit.Max.CASTLE_NO) {
										break;
									}
									int saveNo = SelectAttackUnitNo;
									SelectAttackUnitNo = subUnitNo;
									int hitResult = SubUnitSoldier(slgUnit.DamageType.NORMAL, 0f);
									switch (hitResult) {
									case 1:
										B3D.DeleteUnit(EffectWeaponModelId);
										return 2;
									case 2:
										SelectAttackUnitNo = saveNo;
										return 3;
									default:
										SelectAttackUnitNo = saveNo;
										SelectUnitAttackCastle[subUnitNo] = true;
										Sys.Snd.PlaySe(SoundMan.WSD_SE69_PANCH, false);
										break;
									}
									break;
								}
							}
						}
					}
					B3D.SetCameraPosition(SLGEffect[SelectEffectNo].m_Position.x, SLGEffect[SelectEffectNo].m_Position.y, 1f);
					B3D.SetUnitPosition(EffectWeaponModelId, SLGEffect[SelectEffectNo].m_Position.x, SLGEffect[SelectEffectNo].m_Position.y, 0);
				}
			} else {
				B3D.DeleteUnit(EffectWeaponModelId);
				attackFinish = true;
			}
			break;
		default:
			attackEnd = true;
			break;
		}
		if (attackEnd) {
			int result = SubUnitSoldier(slgUnit.DamageType.NORMAL, 0f);
			switch (result) {
			case 1:
				return 2;
			case 2:
				return 3;
			default:
				// With effects on, every hit plays a sound, and arrows use the punch sound. With
				// effects off, only the last non-arrow strike plays one, because FAR already
				// played its sound at init.
				if (Sys.Wk.Sw.BattleEffect != 0 || (SelectUnitAttackCount == SLGUnit[SelectUnitNo].m_AttackCount - 1 && SLGUnit[SelectUnitNo].m_Kind != slgUnit.Kind.ARROW)) {
					Sys.Snd.PlaySe((SLGUnit[SelectUnitNo].m_Kind == slgUnit.Kind.ARROW) ? SoundMan.WSD_SE69_PANCH : AttackSe[(int)SLGUnit[SelectUnitNo].m_Kind], false);
				}
				attackFinish = true;
				break;
			}
		}
		if (attackFinish) {
			// The effect slot is released, and setting the anim flag hands the next call to the
			// wait-and-count phase at the top.
			if (SelectEffectNo != -1) {
				SLGEffect[SelectEffectNo].End();
			}
			SelectUnitAttackAnim = true;
		}
		return 0;
	}
	/// <summary>
	/// Applies one strike from SelectUnitNo to SelectAttackUnitNo. It returns 2 when a cut-in is
	/// requested, 1 after a win or lose message, and 0 otherwise.
	/// </summary>
	private int SubUnitSoldier(slgUnit.DamageType type, float npos) {
		// SetDamage runs only on a fresh hit. A resumed cut-in skips it and applies the damage
		// computed before.
		if (!SelectUnitAttackCutIn) {
			SLGUnit[SelectAttackUnitNo].SetDamage(type, ref SLGUnit[SelectUnitNo], true);
			// A cut-in starts only for NORMAL damage with battle animation on, a critical result,
			// and a valid CutInData row for the attacker. In that case soldiers are not reduced
			// until the next call.
			if (type == slgUnit.DamageType.NORMAL && Sys.Wk.Sw.BattleAnime != 0 && SLGUnit[SelectAttackUnitNo].m_Critical != 0 && SLGUnit[SelectUnitNo].m_CutIn != 0 && CutInData[SLGUnit[SelectUnitNo].m_CutIn - 1, 0] != -1) {
				SelectUnitAttackCutIn = true;
				CutInExec = CutInExecNo.INIT;
				return 2;
			}
		}
		SelectUnitAttackCutIn = false;
		int oldSoldier = SLGUnit[SelectAttackUnitNo].m_Soldier;
		SLGUnit[SelectAttackUnitNo].SubSoldier(ref SLGUnit[SelectUnitNo]);
		// The enemy soldier total drops by the loss of this hit. For example, a hit that takes a
		// unit from 120 to 90 soldiers subtracts 30.
		if (SLGUnit[SelectAttackUnitNo].m_Type == slgUnit.Type.ENEMY) {
			UnitEnemySoldier -= oldSoldier - SLGUnit[SelectAttackUnitNo].m_Soldier;
		}
		int i;
		// Linked castle units are given the same soldier count, so the linked group shares one
		// total.
		for (i = 0; i < (int)slgUnit.Max.CASTLE_NO; i++) {
			if (SLGUnit[SelectAttackUnitNo].m_CastleNo[i] != -1) {
				SLGUnit[SLGUnit[SelectAttackUnitNo].m_CastleNo[i]].m_Soldier = SLGUnit[SelectAttackUnitNo].m_Soldier;
			}
		}
		if (SLGUnit[SelectAttackUnitNo].m_ModelId != null) {
			B3D.SetUnitHPRate(SLGUnit[SelectAttackUnitNo].m_ModelId, (float)SLGUnit[SelectAttackUnitNo].m_Soldier / (float)SLGUnit[SelectAttackUnitNo].m_SoldierMax);
			B3D.SetUnitConfuse(SLGUnit[SelectAttackUnitNo].m_ModelId, SLGUnit[SelectAttackUnitNo].m_Panic);
		}
		// Hit models depend on the attacker's kind: SWORD gets one hit model, ARROW and MAGIC get
		// none, and other kinds get another. FIRE gets no hit model but still shows a damage
		// number.
		if (Sys.Wk.Sw.BattleEffect != 0) {
			switch (type) {
			case slgUnit.DamageType.NORMAL:
				switch (SLGUnit[SelectUnitNo].m_Kind) {
				case slgUnit.Kind.SWORD:
					B3D.CreateUnit((int)Battle3D.UNIT_MDL.ATK_HIT1, SLGUnit[SelectAttackUnitNo].m_Position.x, SLGUnit[SelectAttackUnitNo].m_Position.y, (int)SLGUnit[SelectUnitNo].m_Dir, false, (int)Battle3D.UNIT_TYPE.EFFECT);
					break;
				case slgUnit.Kind.ARROW:
				case slgUnit.Kind.MAGIC:
					break;
				default:
					B3D.CreateUnit((int)Battle3D.UNIT_MDL.ATK_HIT2, SLGUnit[SelectAttackUnitNo].m_Position.x, SLGUnit[SelectAttackUnitNo].m_Position.y, (int)SLGUnit[SelectUnitNo].m_Dir, false, (int)Battle3D.UNIT_TYPE.EFFECT);
					break;
				}
				break;
			case slgUnit.DamageType.S2000:
				B3D.CreateUnit((int)Battle3D.UNIT_MDL.POISON, SLGUnit[SelectAttackUnitNo].m_Position.x, SLGUnit[SelectAttackUnitNo].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECT);
				break;
			}
			switch (type) {
			case slgUnit.DamageType.NORMAL:
			case slgUnit.DamageType.FIRE:
				EffectNumberModelId = B3D.CreateUnit((int)Battle3D.UNIT_MDL.DAMAGE, SLGUnit[SelectAttackUnitNo].m_Position.x - npos, SLGUnit[SelectAttackUnitNo].m_Position.y - npos, 0, false, (int)Battle3D.UNIT_TYPE.EFFECTE);
				B3D.SetUnitDamageParam(EffectNumberModelId, SLGUnit[SelectAttackUnitNo].m_Damage);
				break;
			case slgUnit.DamageType.S2000:
				EffectNumberModelId = B3D.CreateUnit((int)Battle3D.UNIT_MDL.DAMAGE, SLGUnit[SelectAttackUnitNo].m_Position.x, SLGUnit[SelectAttackUnitNo].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECTN);
				B3D.SetUnitDamageParam(EffectNumberModelId, SLGUnit[SelectAttackUnitNo].m_Damage);
				break;
			}
		}
		// These are read before End() is called and are used for every check below.
		slgUnit.Type unitType = SLGUnit[SelectAttackUnitNo].m_Type;
		int unitNo = SLGUnit[SelectAttackUnitNo].m_No;
		// At zero soldiers, linked units and the unit itself are removed from the map and the 3D
		// view and then ended. After that the stage win and lose rules are checked.
		if (SLGUnit[SelectAttackUnitNo].m_Soldier == 0) {
			i = 0;
			while (i < (int)slgUnit.Max.CASTLE_NO) {
				if (SLGUnit[SelectAttackUnitNo].m_CastleNo[i] != -1) {
					SLGMap.DelUnit(SLGUnit[SLGUnit[SelectAttackUnitNo].m_CastleNo[i]].m_MapX, SLGUnit[SLGUnit[SelectAttackUnitNo].m_CastleNo[i]].m_MapY);
					SLGUnit[SLGUnit[SelectAttackUnitNo].m_CastleNo[i]].End();
				}
				i++;
			}
			SLGMap.DelUnit(SLGUnit[SelectAttackUnitNo].m_MapX, SLGUnit[SelectAttackUnitNo].m_MapY);
			if (SLGUnit[SelectAttackUnitNo].m_ModelId != null) {
				B3D.DeleteUnit(SLGUnit[SelectAttackUnitNo].m_ModelId);
			}
			SLGUnit[SelectAttackUnitNo].End();
			bool checkAll = false;
			switch (unitType) {
			case slgUnit.Type.PLAYER:
			case slgUnit.Type.NPC:
				UnitPlayer--;
				switch (StageData[Sys.Wk.BattleStage].LoseType) {
				case LoseTypeNo.PLAYER:
				case LoseTypeNo.CASTLE:
				case LoseTypeNo.TURN:
					checkAll = true;
					break;
				case LoseTypeNo.UNIT1:
					if (unitNo == StageData[Sys.Wk.BattleStage].LoseData[0]) {
						SetMessage(MessageTypeNo.LOSE);
						return 1;
					}
					break;
				case LoseTypeNo.UNIT2:
					for (i = 0; i < (int)Max.STAGE_LOSE_DATA; i++) {
						if (unitNo == StageData[Sys.Wk.BattleStage].LoseData[i]) {
							StageLoseDel[i] = true;
							break;
						}
					}
					// This loop stops at the first unmarked slot. The stage is lost only when
					// every one of the STAGE_LOSE_DATA slots is marked.
					for (i = 0; i < (int)Max.STAGE_LOSE_DATA && StageLoseDel[i]; i++) {
					}
					if (i == (int)Max.STAGE_LOSE_DATA) {
						SetMessage(MessageTypeNo.LOSE);
						return 1;
					}
					break;
				}
				break;
			case slgUnit.Type.ENEMY:
				UnitEnemy--;
				switch (StageData[Sys.Wk.BattleStage].WinType) {
				case WinTypeNo.ENEMY:
				case WinTypeNo.CASTLE1:
				case WinTypeNo.CASTLE2:
				case WinTypeNo.TURN:
					checkAll = true;
					break;
				case WinTypeNo.CASTLE3:
					if (unitNo == StageData[Sys.Wk.BattleStage].WinData[0]) {
						if (UnitCastleE == 0) {
							SetMessage(MessageTypeNo.WIN);
							return 1;
						}
						StageWinDel[0] = true;
					}
					checkAll = true;
					break;
				case WinTypeNo.UNIT1:
					if (unitNo == StageData[Sys.Wk.BattleStage].WinData[0]) {
						SetMessage(MessageTypeNo.WIN);
						return 1;
					}
					break;
				case WinTypeNo.UNIT2:
					// Only entries before the first -1 are searched. The matching slot is marked
					// as defeated.
					for (i = 0; i < (int)Max.STAGE_WIN_DATA && StageData[Sys.Wk.BattleStage].WinData[i] != -1; i++) {
						if (unitNo == StageData[Sys.Wk.BattleStage].WinData[i]) {
							StageWinDel[i] = true;
							break;
						}
					}
					i = 0;
					int delCount = 0;
					while (i < (int)Max.STAGE_WIN_DATA) {
						if (StageData[Sys.Wk.BattleStage].WinData[i] != -1 && StageWinDel[i]) {
							delCount++;
						}
						i++;
					}
					// Two defeated listed units are enough to win. For example, with WinData {5,
					// 9, -1, ...}, the win comes once units 5 and 9 have both fallen.
					if (delCount >= 2) {
						SetMessage(MessageTypeNo.WIN);
						return 1;
					}
					break;
				case WinTypeNo.UNIT3:
					for (i = 0; i < (int)Max.STAGE_WIN_DATA && StageData[Sys.Wk.BattleStage].WinData[i] != -1; i++) {
						if (unitNo == StageData[Sys.Wk.BattleStage].WinData[i]) {
							StageWinDel[i] = true;
							break;
						}
					}
					// Slots holding -1 count as done. The loop reaches the end only when every
					// listed unit is marked.
					for (i = 0; i < (int)Max.STAGE_WIN_DATA && (StageData[Sys.Wk.BattleStage].WinData[i] == -1 || StageWinDel[i]); i++) {
					}
					if (i == (int)Max.STAGE_WIN_DATA) {
						SetMessage(MessageTypeNo.WIN);
						return 1;
					}
					break;
				}
				break;
			case slgUnit.Type.CASTLE_P:
				UnitCastleP--;
				if (StageData[Sys.Wk.BattleStage].LoseType == LoseTypeNo.CASTLE) {
					SetMessage(MessageTypeNo.LOSE);
					return 1;
				}
				break;
			case slgUnit.Type.CASTLE_E:
				UnitCastleE--;
				switch (StageData[Sys.Wk.BattleStage].WinType) {
				case WinTypeNo.CASTLE1:
					SetMessage(MessageTypeNo.WIN);
					return 1;
				case WinTypeNo.CASTLE2:
					if (UnitCastleE == 0) {
						SetMessage(MessageTypeNo.WIN);
						return 1;
					}
					break;
				case WinTypeNo.CASTLE3:
					if (StageWinDel[0]) {
						SetMessage(MessageTypeNo.WIN);
						return 1;
					}
					break;
				}
				break;
			}
			// When the defeated unit was PLAYER, any remaining used PLAYER unit stops the scan.
			// When it was ENEMY, any remaining ENEMY does.
			if (checkAll) {
				for (i = 0; i < (int)Max.UNIT; i++) {
					if (SLGUnit[i].m_Use) {
						switch (unitType) {
						case slgUnit.Type.PLAYER:
							switch (SLGUnit[i].m_Type) {
							case slgUnit.Type.NPC:
							case slgUnit.Type.ENEMY:
							case slgUnit.Type.CASTLE_P:
							case slgUnit.Type.CASTLE_E:
								continue;
							}
							break;
						case slgUnit.Type.ENEMY:
							switch (SLGUnit[i].m_Type) {
							case slgUnit.Type.PLAYER:
							case slgUnit.Type.NPC:
							case slgUnit.Type.CASTLE_P:
							case slgUnit.Type.CASTLE_E:
								continue;
							}
							break;
						}
						break;
					}
				}
				// The scan reaching 70 without a break means no such unit was found. That side has
				// then lost, so the result is WIN for an enemy loss and LOSE otherwise.
				if (i == 70) {
					MessageTypeNo message;
					if (unitType == slgUnit.Type.ENEMY) {
						message = MessageTypeNo.WIN;
					} else {
						message = MessageTypeNo.LOSE;
					}
					SetMessage(message);
					return 1;
				}
			}
			// The side that lost a unit has its parameters refreshed, then unit scripts tied to
			// the defeated unit's number run.
			switch (unitType) {
			case slgUnit.Type.PLAYER:
			case slgUnit.Type.NPC:
				SetUnitParamAttr(slgUnit.Type.PLAYER, true);
				break;
			case slgUnit.Type.ENEMY:
				SetUnitParamAttr(slgUnit.Type.ENEMY, true);
				break;
			}
			CheckScript(ScriptType.UNIT, unitNo);
		}
		// This runs after every hit on an enemy, not only after a defeat. The win comes when the
		// lost percentage reaches WinData[0]. For example, 100 left of 400 gives 100 - 10000 / 400
		// = 75, which meets a WinData[0] of 75.
		if (unitType == slgUnit.Type.ENEMY && StageData[Sys.Wk.BattleStage].WinType == WinTypeNo.PERCENT && 100 - UnitEnemySoldier * 100 / UnitEnemySoldierMax >= StageData[Sys.Wk.BattleStage].WinData[0]) {
			SetMessage(MessageTypeNo.WIN);
			return 1;
		}
		return 0;
	}
}
