/*
 * Places the units of a battle map and keeps the cursor, info panel, move and attack overlays and
 * terrain bonuses in step with them. SetUnit drains the unit records queued in SLGTurn into free
 * SLGUnit slots, searching outward in a spiral for a free tile, registering each unit on SLGMap
 * and in the 3D view and counting it by side. Castles take several linked slots. After placement,
 * SetUnitParamAttr rebuilds the bonus maps from unit specials. SetUnitInfo draws overlays for a
 * selected unit, CancelUnitMove restores the position saved before a move, and SetUnitAttack
 * resets the attack state between SelectUnitNo and a target.
 */
using UnityEngine;

public partial class gmBattle : MonoBehaviour {

	// マップカーソル位置
	private void SetMapCursor() {
		// Tiles are 16 units wide, so position 40 truncates to tile 2.
		MapCursorX = (int)(MapCursorPositionX / 16f);
		MapCursorY = (int)(MapCursorPositionY / 16f);

		// カーソル位置再設定
		B3D.SetCursorPosition(MapCursorPositionX, MapCursorPositionY, 1f);
		// The cursor square is hidden on tiles where CheckAttr returns false.
		B3D.SetSquareHide(!(SLGMap.CheckAttr(MapCursorX, MapCursorY)));
		
		// カメラ位置設定
		B3D.SetCameraPosition(MapCursorPositionX, MapCursorPositionY, 1f);
	}

	// 情報エリア再設定
	private void SetInfo() {
		 
		// 新ターン
		if (InfoTurn != SLGTurn.m_Turn) {
			// The turn is only recorded; nothing else is redrawn here.
			InfoTurn = SLGTurn.m_Turn;
		}
		 
		// マップ情報
		if (InfoMapX != MapCursorX || InfoMapY != MapCursorY) {
			// Rates are fetched only when the cursor tile changes and are read as the player side,
			// scaled to percent with truncation, so 1.25 becomes 125.
			InfoMapX = MapCursorX;
			InfoMapY = MapCursorY;
			InfoMapData[0] = (int)(SLGMap.GetUnitAttackUpRate(slgUnit.Type.PLAYER, InfoMapX, InfoMapY) * 100);
			InfoMapData[1] = (int)(SLGMap.GetUnitDefenseRate(slgUnit.Type.PLAYER, InfoMapX, InfoMapY) * 100);
			InfoMapData[2] = (int)(SLGMap.GetUnitCriticalUpRate(slgUnit.Type.PLAYER, InfoMapX, InfoMapY) * 100);
		}
	}

	// ユニット情報再設定
	private void SetUnit () {
		int sel, i, mapx, mapy, north, south, west, east, step, cnt;
		int[] CastleNo = new int[(int)Max.CASTLE_UNIT];
		bool attr = false;

		// ユニット情報が無くなるまで
		while (SLGTurn.SetUnit()) {
			switch (SLGTurn.m_Unit.Type) {
			case slgUnit.Type.PLAYER:
			case slgUnit.Type.NPC:
			case slgUnit.Type.ENEMY:
				
				// 空きユニット取得
				sel = 0;
				// Stops at the first slot whose m_Use is false; sel < Max.UNIT below is what marks
				// a free slot as found.
				for (; SLGUnit[sel].m_Use && sel < (int)Max.UNIT; sel++) ;

				// ユニット設定
				if (sel < (int)Max.UNIT) {

					// 座標の空き地検索
					mapx = SLGTurn.m_Unit.X;
					mapy = SLGTurn.m_Unit.Y;
					north = mapy - 1;
					south = mapy + 1;
					west = mapx - 1;
					east = mapx + 1;
					step = 0;
					// Walks a spiral: from blocked (5,5) it tries (5,4), (6,4), (6,5), (6,6),
					// (5,6), (4,6), then widens each bound as it is reached. Off-map tiles are
					// stepped over, and the loop ends on the first in-bounds tile where
					// CheckUnitSet is true.
					while (!(mapx >= 0 && mapx < SLGMap.m_SizeX && mapy >= 0 && mapy < SLGMap.m_SizeY && SLGMap.CheckUnitSet(mapx, mapy)))
					{
						switch (step)
						{
						case 0:			// 北へ
							if (--mapy == north)
							{
								north--;
								step = 1;
							}
							break;
						case 1:			// 東へ
							if (++mapx == east)
							{
								east++;
								step = 2;
							}
							break;
						case 2:			// 南へ
							if (++mapy == south)
							{
								south++;
								step = 3;
							}
							break;
						case 3:			// 西へ
							if (--mapx == west)
							{
								west--;
								step = 0;
							}
							break;
						}
						 
						// ４方向
						if (north < 0 && south >= SLGMap.m_SizeY && west < 0 && east >= SLGMap.m_SizeX) {
							mapx = SLGTurn.m_Unit.X;
							mapy = SLGTurn.m_Unit.Y;
							break;
						}
					}

					// 再設定
					SLGUnit[sel].Init(SLGTurn.m_Unit.Type, SLGTurn.m_Unit.No, mapx, mapy, SLGTurn.m_Unit.Soldier, ref SLGTurn.m_Unit.Ai, Level, Sys.Wk.Sw.BattleSpeed, UnitSet3DData[SLGTurn.m_UnitCsvNo].Id, SLGTurn.m_UnitCsvNo);
					B3D.SetUnitPosition(SLGUnit[sel].m_ModelId, SLGUnit[sel].m_Position.x, SLGUnit[sel].m_Position.y, (int)SLGUnit[sel].m_Dir);
					B3D.SetUnitHide(SLGUnit[sel].m_ModelId, false);
					SLGMap.SetUnit(SLGUnit[sel].m_MapX, SLGUnit[sel].m_MapY, SLGUnit[sel].m_Type);
					// NPC allies count toward UnitPlayer. Only enemies add to the soldier totals.
					switch (SLGUnit[sel].m_Type) {
					case slgUnit.Type.PLAYER:		// 味方
					case slgUnit.Type.NPC:			// 同盟軍
						UnitPlayer++;
						break;
					case slgUnit.Type.ENEMY:		// 敵兵士
						UnitEnemy++;
						UnitEnemySoldier += SLGUnit[sel].m_Soldier;
						UnitEnemySoldierMax += SLGUnit[sel].m_SoldierMax;
						break;
					}
					// Marks that bonus maps must be rebuilt once the queue is empty.
					attr = true;
				}
				break;
			case slgUnit.Type.CASTLE_P:		// 味方
			case slgUnit.Type.CASTLE_E:		// 敵
				
				// 城情報取得
				for (i = 0; i < (int)Max.CASTLE_UNIT; i++) {
					sel = 0;
					for (; SLGUnit[sel].m_Use && sel < (int)Max.UNIT; sel++) ;
					if (sel < (int)Max.UNIT) {
						CastleNo[i] = sel;
						SLGUnit[sel].Init(SLGTurn.m_Unit.Type, 99, SLGTurn.m_Unit.X + CastlePositionData[i, 0], SLGTurn.m_Unit.Y + CastlePositionData[i, 1], SLGTurn.m_Unit.Soldier, ref SLGTurn.m_Unit.Ai, Level, Sys.Wk.Sw.BattleSpeed, null, 0);
						SLGMap.SetUnit(SLGUnit[sel].m_MapX, SLGUnit[sel].m_MapY, SLGUnit[sel].m_Type);
					}
				}

				// 各城情報に他の城情報を設定
				for (i = 0; i < (int)Max.CASTLE_UNIT; i++) {
					sel = 0;
					cnt = 0;
					for (; sel < (int)Max.CASTLE_UNIT; sel++) {
						if (i != sel) {
							SLGUnit[CastleNo[i]].m_CastleNo[cnt] = CastleNo[sel];
							cnt++;
						}
					}
				}
				
				// 城情報
				if (SLGTurn.m_Unit.Type == slgUnit.Type.CASTLE_P) {
					// Counts whole castles, not pieces.
					UnitCastleP++;
				} else {
					UnitCastleE++;
				}
				break;
			}

			// 空きエフェクト取得
			if (SLGTurn.m_Effect == slgEffect.Type.FIRE) {
				sel = 0;
				for (; SLGEffect[sel].m_Use && sel < (int)Max.EFFECT; sel++) ;
				if (sel < (int)Max.EFFECT) {
					SLGEffect[sel].Init(SLGTurn.m_Effect, SLGTurn.m_Unit.X, SLGTurn.m_Unit.Y, slgEffect.TypeDir.D, Sys.Wk.Sw.BattleSpeed, Sys.Wk.Sw.BattleEffect, -1, -1);
					SLGMap.SetFire(SLGEffect[sel].m_MapX, SLGEffect[sel].m_MapY);
					B3D.CreateUnit((int)Battle3D.UNIT_MDL.FIRE, SLGEffect[sel].m_Position.x, SLGEffect[sel].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECT);
				}
			}
		}
		
		// 武将補正値
		if (attr) {
			// Player bonuses are built first without copying. The enemy call copies rates into
			// every used unit, so both sides read finished maps.
			SetUnitParamAttr(slgUnit.Type.PLAYER, false);
			SetUnitParamAttr(slgUnit.Type.ENEMY, true);
		}
	}

	// ユニット情報エリア表示
	private void SetUnitInfo(int no) {
		int i, cnt;
		bool init;
		AreaInfo move = new AreaInfo();
		AreaInfo attack = new AreaInfo();

		if (no != -1)
		{	// 味方ユニット
			
			// Returns early when this unit is already shown.
			if (UnitInfoNo == no || UnitInfoEnemyNo == no) {
				return;
			} else {
				UnitInfoNo = no;
				UnitInfoEnemyNo = -1;

				if (SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT) {
				// 移動エリア
					switch (SLGUnit[UnitInfoNo].m_Type) {
					case slgUnit.Type.PLAYER:
					case slgUnit.Type.NPC:
					case slgUnit.Type.ENEMY:
						// Fills the reachable-tile map that the attack pass below reads through
						// CheckUnitMove.
						SLGMap.SetUnitMove(SLGUnit[UnitInfoNo].m_MapX, SLGUnit[UnitInfoNo].m_MapY, SLGUnit[UnitInfoNo].m_Move, SLGUnit[UnitInfoNo].m_Type, true, false);

				// 攻撃エリア
						i = 0;
						init = true;
						// Attack range is taken from every reachable tile; only the first call
						// passes init true, presumably to clear the previous attack area.
						for (; i < SLGMap.m_SizeY; i++) {
							cnt = 0;
							for (; cnt < SLGMap.m_SizeX; cnt++) {
								if (SLGMap.CheckUnitMove(cnt, i)) {
									SLGMap.SetUnitAttack(cnt, i, SLGUnit[UnitInfoNo].m_Type, ref SLGUnit[UnitInfoNo].m_AttackRange, init, false);
									init = false;
								}
							}
						}
				
						// ３Ｄ管理
						i = 0;
						cnt = 0;
						// Flattens row-major to index i × SizeX + j; row 2, column 3 with width 20
						// gives 43.
						for (; i < (int)slgMap.Size.Y; i++) {
							for (int j = 0; j < (int)slgMap.Size.X; j++) {
								move.area[cnt] = slgMap.UnitMove[i, j];
								cnt++;
							}
						}
						B3D.SetMoveArea(move);
						B3D.SetMoveAreaDisp(true);
				
						i = 0;
						cnt = 0;
						for (; i < (int)slgMap.Size.Y; i++) {
							for (int j = 0; j < (int)slgMap.Size.X; j++) {
								// Attack cells are shown only where UnitMove is negative.
								// Reachable cells get -1, so the two overlays don't overlap.
								if (slgMap.UnitMove[i, j] < 0) {
									attack.area[cnt] = slgMap.UnitAttackArea[i, j];
								} else {
									attack.area[cnt] = -1;
								}
								cnt++;
							}
						}
						B3D.SetAttackArea(attack);
						B3D.SetAttackAreaDisp(true);
						break;
					// Castle pieces show no overlays.
					default:
						B3D.SetMoveAreaDisp(false);
						B3D.SetAttackAreaDisp(false);
						break;
					}
				}
			}
		} else {	// 敵ユニット

			UnitInfoNo = -1;
			// Overlays are hidden only while no enemy info is shown.
			if (SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT && UnitInfoEnemyNo == -1) {
				B3D.SetMoveAreaDisp(false);
				B3D.SetAttackAreaDisp(false);
			}
		}
	}
	
	// ユニット補正値
	private void SetUnitParamAttr(slgUnit.Type type, bool drate) {
		int i, cnt;
		// PLAYER, NPC and castle types all take ENEMY as the opposing side; only ENEMY maps to
		// PLAYER.
		slgUnit.Type other = (type != slgUnit.Type.ENEMY ? slgUnit.Type.ENEMY : slgUnit.Type.PLAYER);

		// Cleared before accumulating so units that moved leave no stale bonus.
		SLGMap.InitUnitCriticalUp(type);
		SLGMap.InitUnitAttackUp(type);
		SLGMap.InitUnitDefenseUp(type);
		SLGMap.InitUnitDefenseDown(other);
		i = 0;
		for (; i < (int)Max.UNIT; i++) {
			if (SLGUnit[i].m_Use == false || SLGUnit[i].m_Type != type) {
				continue;
			}
			for (cnt = 0; cnt < (int)slgUnit.Max.SPECIAL; cnt++) {
				switch (SLGUnit[i].m_Special[cnt]) {
				case slgUnit.Special.CRITICAL1:
					// Numbering is reversed: CRITICAL1 passes 3 and CRITICAL3 passes 1. ATTACK
					// specials follow the same pattern.
					SLGMap.SetUnitCriticalUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, 3);
					break;
				case slgUnit.Special.CRITICAL2:
					SLGMap.SetUnitCriticalUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, 2);
					break;
				case slgUnit.Special.CRITICAL3:
					SLGMap.SetUnitCriticalUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, 1);
					break;
				case slgUnit.Special.ATTACK1:
					SLGMap.SetUnitAttackUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, 3);
					break;
				case slgUnit.Special.ATTACK2:
					SLGMap.SetUnitAttackUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, 2);
					break;
				case slgUnit.Special.ATTACK3:
					SLGMap.SetUnitAttackUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, 1);
					break;
				case slgUnit.Special.DEFENSE_UP:
					SLGMap.SetUnitDefenseUp(type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY);
					break;
				case slgUnit.Special.DEFENSE_DOWN:
					// This special lowers the opposing side's defense map, not its own side's.
					SLGMap.SetUnitDefenseDown(other, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY);
					break;
				}
			}
		}
		// Copies the map rates into every used unit of any type, not only the given type.
		if (drate) {
			i = 0;
			for (; i < (int)Max.UNIT; i++) {
				if (SLGUnit[i].m_Use == true) {
					SLGUnit[i].m_CriticalUpRate = SLGMap.GetUnitCriticalUpRate(SLGUnit[i].m_Type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY);
					SLGUnit[i].m_AttackUpRate = SLGMap.GetUnitAttackUpRate(SLGUnit[i].m_Type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY);
					SLGUnit[i].m_DefenseRate = SLGMap.GetUnitDefenseRate(SLGUnit[i].m_Type, SLGUnit[i].m_MapX, SLGUnit[i].m_MapY);
				}
			}
		}
	}

	// コマンドメニュー設定
	private void SetCommandMenu(CommandType type)
	{
		SelectUnitCommandType = type;
		switch (type)
		{
		case CommandType.NORMAL:
		case CommandType.NO_ATTACK:
			SelectUnitCommandCursor = 0;
			break;
		case CommandType.MOVE_NORMAL:
		case CommandType.MOVE_END:
			// After a move the cursor starts at 2 when m_AttackUnit is false and at 1 otherwise.
			// Other command types leave it unchanged.
			SelectUnitCommandCursor = (!SLGUnit[SelectUnitNo].m_AttackUnit ? 2 : 1);
			break;
		}
	}
	
	// ユニット-移動破棄
	private void CancelUnitMove() {
		// The moved tile must be freed before the coordinates are restored, because afterwards the
		// moved tile is no longer known.
		SLGMap.DelUnit(SLGUnit[SelectUnitNo].m_MapX, SLGUnit[SelectUnitNo].m_MapY);
		SLGUnit[SelectUnitNo].m_MapX = SelectUnitMapX;
		SLGUnit[SelectUnitNo].m_MapY = SelectUnitMapY;
		// A tile's centre is 8 + 16 × tile, so tile 3 gives 56, which SetMapCursor truncates back
		// to tile 3.
		SLGUnit[SelectUnitNo].m_Position.x = 8 + 16 * SelectUnitMapX;
		SLGUnit[SelectUnitNo].m_Position.y = 8 + 16 * SelectUnitMapY;
		SLGUnit[SelectUnitNo].m_Dir = SelectUnitDir;
		SLGUnit[SelectUnitNo].m_MoveEnd = false;
		B3D.SetUnitPosition(SLGUnit[SelectUnitNo].m_ModelId, SLGUnit[SelectUnitNo].m_Position.x, SLGUnit[SelectUnitNo].m_Position.y, (int)SLGUnit[SelectUnitNo].m_Dir);
		SLGMap.SetUnit(SLGUnit[SelectUnitNo].m_MapX, SLGUnit[SelectUnitNo].m_MapY, SLGUnit[SelectUnitNo].m_Type);
		// The unit's specials return with it, so its side's bonus maps and all units' rates are
		// rebuilt.
		SetUnitParamAttr(SLGUnit[SelectUnitNo].m_Type, true);

		// カーソル位置設定
		MapCursorPositionX = SLGUnit[SelectUnitNo].m_Position.x;
		MapCursorPositionY = SLGUnit[SelectUnitNo].m_Position.y;
		SetMapCursor();
	}

	// 戦闘初期設定
	private void SetUnitAttack(int no) {
		SelectAttackUnitNo = no;
		SelectUnitAttackCount = 0;
		// Computes the fight values between SelectUnitNo and the target, so SelectUnitNo must
		// already be set.
		SLGUnit[SelectUnitNo].InitAttack(ref SLGUnit[SelectAttackUnitNo]);		// パラメータ計算
		SelectUnitAttackInit = false;		// ターン開始
		SelectUnitAttackCutIn = false;		// カットイン無し
		SelectUnitAttackAnim = false;		// アニメ停止中
		EffectNumberModelId = null;
	}
}
