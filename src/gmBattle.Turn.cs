/*
 * Runs one frame of the battle screen and returns true to keep it running. Open overlays (button
 * guide, map view, message, pause, cut-in) take the frame first and stop the rest. Otherwise
 * cursor input is handled, then a state machine on SLGTurn.m_Type advances the turn. The turn goes
 * from unit reset, to player choices, NPC actions, the first fire phase, enemy actions, the second
 * fire phase and the turn end. The AI and player paths run through shared move, attack, counter,
 * special and action-end states, keyed by SelectUnitNo and SelectAttackUnitNo. Display layout is
 * rebuilt only on frames where the state differs from LayoutSetTurnType.
 */
using UnityEngine;

public partial class gmBattle : MonoBehaviour {
	/// <summary>
	/// Returns false directly only after a restart script hands control to the ADV game flow;
	/// ExecMessage and ExecPause results are passed through, and every other exit returns true.
	/// </summary>
	private bool ExecBattle() {
		//画面ガイド表示
		if (ButtonGuideExec != ButtonGuideExecNo.NONE) {
			ExecButtonGuide();

			return true;
		}
		//マップ情報
		if (MapExec != MapExecNo.NONE) {
			ExecMap();

			return true;
		}
		//メッセージ
		if (MessageExec != MessageExecNo.NONE) {
			return ExecMessage();
		}
		//ポーズメニュー
		if (PauseExec == PauseExecNo.NONE) {
			if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.START)) {
				Sys.Snd.PlaySe(SoundMan.WSD_SE01_START,false);
				PauseExec = PauseExecNo.INIT;
				return ExecPause();
			}
		} else {
			return ExecPause();
		}
		//必殺技カットイン
		if (CutInExec != CutInExecNo.NONE) {
			ExecCutIn();

			return true;
		}
		//戦闘フィールドのデバック表示(PANEL)
		if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.SELECT)) {
			// SELECT flips the grid visibility as a debug aid, in any state that reaches this
			// point.
			B3D.SetMapGridHide(!B3D.GetMapGridHide());
		}
		// Shared loop index; several loops below leave it equal to SLGUnit.Length to mean no unit
		// matched, and later code tests that value.
		int i;
		//カーソル移動
		switch (SLGTurn.m_Type) {
		case slgTurn.Type.PLAYER_SELECT :
		case slgTurn.Type.PLAYER_MOVE_SELECT :
		case slgTurn.Type.PLAYER_ATTACK_SELECT :
			float move_x = 0.0f;
			float move_y = 0.0f;
			bool grid = false;
			// Each d-pad repeat moves one 16-unit cell: left/right change the Y coordinate and
			// up/down the X coordinate, matching how the map axes are laid out here.
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.LEFT)) {
				move_y -= 16.0f;
			}
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.RIGHT)) {
				move_y += 16.0f;
			}
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.DOWN)) {
				move_x -= 16.0f;
			}
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.UP)) {
				move_x += 16.0f;
			}
			//スティック
			if(move_x == 0.0f && move_y == 0.0f) {
				if(Sys.Pad.GetStickX() < -0.1f || Sys.Pad.GetStickX() > 0.1f) {
					move_x += 2.0f * Sys.Pad.GetStickX();
				}
				if(Sys.Pad.GetStickX() < -0.1f || Sys.Pad.GetStickX() > 0.1f) {
					move_y -= 2.0f * Sys.Pad.GetStickX();
				}
				if(Sys.Pad.GetStickY() < -0.1f || Sys.Pad.GetStickY() > 0.1f) {
					move_x -= 2.0f * Sys.Pad.GetStickY();
				}
				if(Sys.Pad.GetStickY() < -0.1f || Sys.Pad.GetStickY() > 0.1f) {
					move_y -= 2.0f * Sys.Pad.GetStickY();
				}
			} else {
				grid = true;
			}
			// The cursor is clamped to the min/max bounds before snapping, so a snapped value
			// never leaves the allowed range by more than the snap itself.
			if(move_x != 0.0f || move_y != 0.0f) {
				MapCursorPositionX += move_x;
				MapCursorPositionY += move_y;
				if(MapCursorPositionX < MapCursorPositionMinX) {
					MapCursorPositionX = MapCursorPositionMinX;
				}
				if(MapCursorPositionY < MapCursorPositionMinY) {
					MapCursorPositionY = MapCursorPositionMinY;
				}
				if(MapCursorPositionX > MapCursorPositionMaxX) {
					MapCursorPositionX = MapCursorPositionMaxX;
				}
				if(MapCursorPositionY > MapCursorPositionMaxY) {
					MapCursorPositionY = MapCursorPositionMaxY;
				}
				//マス目の中央に合わせる
				if(grid) {
					// Snaps to the centre of a 16-unit cell, e.g. 37 + 16 = 53, then (int)53 / 16
					// = 3, 3 * 16 + 8 = 56.
					MapCursorPositionX = (int)MapCursorPositionX / 16 * 16.0f + 8.0f;
					MapCursorPositionY = (int)MapCursorPositionY / 16 * 16.0f + 8.0f;
				}
				SetMapCursor();
				// Shows info for the first in-use unit on the cursor cell; in attack selection it
				// first calls SetDamage on that unit with the acting unit, before SetUnitInfo.
				for(i = 0;i < SLGUnit.Length;i++) {
					if(SLGUnit[i].m_Use && SLGUnit[i].m_MapX == MapCursorX && SLGUnit[i].m_MapY == MapCursorY) {
						if(SLGTurn.m_Type == slgTurn.Type.PLAYER_ATTACK_SELECT) {
							SLGUnit[i].SetDamage(slgUnit.DamageType.NORMAL,ref SLGUnit[SelectUnitNo],false);
						}
						SetUnitInfo(i);
						break;
					}
				}
				// The loop ran to the end without a match, so the info panel is cleared.
				if(i == SLGUnit.Length) {
					SetUnitInfo(-1);
				}
			}
			break;
		}
		//処理ステータス
		switch (SLGTurn.m_Type) {
		//ユニット表示設定
		case slgTurn.Type.UNIT_SET :
			// Start of a turn: resets per-turn action flags, counts down stop timers, and picks
			// the first player unit with m_Panic to act on its own.
			SetUnit();
			bool player_found = false;
			//未行動判定
			int panic_unit_no = -1;
			for(i = 0;i < SLGUnit.Length;i++) {
				if(SLGUnit[i].m_Use) {
					//AI解除ターン
					if(SLGUnit[i].m_AiTurnDel != SLGTurn.m_Turn) {
						//行動しているかどうか
						SLGUnit[i].m_MoveEnd = false;
						SLGUnit[i].m_AttackEnd = false;
						SLGUnit[i].m_ActionEnd = false;
						//ターン停止
						if(SLGUnit[i].m_AiTurnStop != 0) {
							SLGUnit[i].m_AiTurnStop--;
						}
						//味方
						if(SLGUnit[i].m_Type == slgUnit.Type.PLAYER) {
							player_found = true;
							if(SLGUnit[i].m_Panic && panic_unit_no == -1) {
								panic_unit_no = i;
							}
						}
					} else {
						//AI解除処理
						SelectAttackUnitNo = i;
						// A nonzero result returns at once without changing the state, so
						// UNIT_SET, including SetUnit, runs again on a later frame.
						if(SubUnitSoldier(slgUnit.DamageType.DEATH,0) != 0) {
							return true;
						}
					}
				}
			}
			//AI解除・ターン終了・コマンド選択に戻る
			Auto = false;
			TurnEnd = false;
			// With no player units in use the player phase is skipped; a panicking player unit
			// goes straight to a special state and is never offered to the player.
			if(player_found) {
				if(panic_unit_no == -1) {
					SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
				} else {
					SelectUnitNo = panic_unit_no;
					SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
					
				}
			} else {
				SLGTurn.m_Type = slgTurn.Type.NPC_ACTION_SELECT;
			}
			break;
		//行動選択
		case slgTurn.Type.PLAYER_SELECT :
		case slgTurn.Type.NPC_ACTION_SELECT :
		case slgTurn.Type.ENEMY_ACTION_SELECT :
			//味方行動選択
			if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT && !Auto && !TurnEnd) {
				if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.X)) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE08_PAGE02,false);
					ButtonGuideExec = ButtonGuideExecNo.INIT;
				} else if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y)) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE08_PAGE01,false);
					MapExec = MapExecNo.INIT;
				} else {
					//カーソル変更
					int add = 0;
					// R overrides L when both repeat, because it is checked second.
					if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.L)) {
						add = -1;
					}
					if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.R)) {
						add = 1;
					}
					if(add != 0) {
						Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE,false);
						// Steps through at most SLGUnit.Length slots with wraparound, e.g. with 5
						// slots and ActionUnitNo 0, L gives 4. It stops at the first in-use player
						// unit that has not acted and is not already shown.
						for(i = 0;i < SLGUnit.Length;i++) {
							ActionUnitNo += add;
							if(ActionUnitNo < 0) {
								ActionUnitNo = SLGUnit.Length-1;
							} else if(ActionUnitNo >= SLGUnit.Length) {
								ActionUnitNo = 0;
							}
							//表示位置変更
							if(SLGUnit[ActionUnitNo].m_Use && SLGUnit[ActionUnitNo].m_Type == slgUnit.Type.PLAYER && !SLGUnit[ActionUnitNo].m_ActionEnd && ActionUnitNo != UnitInfoNo) {
								MapCursorPositionX = SLGUnit[ActionUnitNo].m_Position.x;
								MapCursorPositionY = SLGUnit[ActionUnitNo].m_Position.y;
								SetMapCursor();
								SetUnitInfo(ActionUnitNo);
								break;
							}
						}
					}
					//行動決定
					if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) {
						// Player units that have acted are excluded, but NPC and enemy units on
						// the cursor cell still match, for the info toggle below.
						for(i = 0;i < SLGUnit.Length;i++) {
							if(SLGUnit[i].m_Use && (SLGUnit[i].m_Type == slgUnit.Type.PLAYER && !SLGUnit[i].m_ActionEnd || SLGUnit[i].m_Type == slgUnit.Type.NPC || SLGUnit[i].m_Type == slgUnit.Type.ENEMY)) {
								if(SLGUnit[i].m_MapX == MapCursorX && SLGUnit[i].m_MapY == MapCursorY) {
									if(SLGUnit[i].m_Type == slgUnit.Type.PLAYER) {
										Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI,false);
										//行動ユニット番号
										SelectUnitNo = i;
										//マップ情報
										SelectUnitMapX = SLGUnit[SelectUnitNo].m_MapX;
										SelectUnitMapY = SLGUnit[SelectUnitNo].m_MapY;
										SelectUnitDir = SLGUnit[SelectUnitNo].m_Dir;
										SelectUnitSpecialCount = -1;	//解除(攻撃系の固有武器の再判定のため)
										//攻撃判定
										SLGUnit[SelectUnitNo].m_AttackUnit = SLGMap.SetUnitAttack(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY,SLGUnit[SelectUnitNo].m_Type,ref SLGUnit[SelectUnitNo].m_AttackRange,true,true);
										SetCommandMenu(SLGUnit[SelectUnitNo].m_AttackUnit ? CommandType.NORMAL : CommandType.NO_ATTACK);
										SLGTurn.m_Type = slgTurn.Type.PLAYER_COMMAND;
										break;
									} else {
										//敵情報表示
										if(UnitInfoEnemyNo == -1) {
											Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI,false);
											UnitInfoEnemyNo = UnitInfoNo;
											SetUnitInfo(-1);
										} else {
											Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL,false);
											UnitInfoEnemyNo = -1;
											SetUnitInfo(i);
										}
									}
								}
							}
						}
					}
				}
			//他陣営行動選択
			} else {
				// Maps the phase to the side whose units are processed, so one loop serves player
				// auto play, NPCs and enemies.
				slgUnit.Type utype;
				if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT) {
					utype = slgUnit.Type.PLAYER;
				} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ACTION_SELECT) {
					utype = slgUnit.Type.NPC;
				} else {
					utype = slgUnit.Type.ENEMY;
				}
				// Only one unit is started per frame: the first in-use unit of that side that has
				// not acted, after which the loop breaks.
				for(i = 0;i < SLGUnit.Length;i++) {
					//処理対象設定
					if(SLGUnit[i].m_Use && SLGUnit[i].m_Type == utype && !SLGUnit[i].m_ActionEnd) {
						CheckUnitAi(i);
						//移動
						if(SLGUnit[SelectUnitNo].m_MapX != AiMoveX || SLGUnit[SelectUnitNo].m_MapY != AiMoveY) {
							// The unit is taken off the map grid while it moves, and put back by
							// SLGMap.SetUnit when the move finishes.
							SLGMap.DelUnit(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY);
							SLGUnit[SelectUnitNo].InitMove(SLGMap.GetUnitMoveDir(AiMoveX,AiMoveY));
							//処理ステータス変更
							if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT) {
								SLGTurn.m_Type = slgTurn.Type.PLAYER_MOVE;
							} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ACTION_SELECT) {
								SLGTurn.m_Type = slgTurn.Type.NPC_MOVE;
							} else {
								SLGTurn.m_Type = slgTurn.Type.ENEMY_MOVE;
							}

							//攻撃
						} else if(AiAttackUnitNo != -1) {
							SetUnitAttack(AiAttackUnitNo);
							//処理ステータス変更
							if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT) {
								SLGTurn.m_Type = slgTurn.Type.PLAYER_ATTACK;
							} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ACTION_SELECT) {
								SLGTurn.m_Type = slgTurn.Type.NPC_ATTACK;
							} else {
								SLGTurn.m_Type = slgTurn.Type.ENEMY_ATTACK;
							}
							//待機
						} else {
							//処理ステータス変更
							if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT) {
								SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
							} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ACTION_SELECT) {
								SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.NPC_SPECIAL_COUNTER : slgTurn.Type.NPC_SPECIAL;
							} else {	//ENEMY
								SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.ENEMY_SPECIAL_COUNTER : slgTurn.Type.ENEMY_SPECIAL;
							}
						}
						break;
					}
				}
				//行動なしは闘気判定
				if(i == SLGUnit.Length) {
					if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SELECT) {
						//顧問設定
						SLGTurn.m_Type = slgTurn.Type.NPC_ACTION_SELECT;
					} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ACTION_SELECT) {
						SLGTurn.m_Type = CheckFireExec() ? slgTurn.Type.FIRE1_INIT : slgTurn.Type.FIRE1;
					} else {
						SLGTurn.m_Type = CheckFireExec() ? slgTurn.Type.FIRE2_INIT : slgTurn.Type.FIRE2;
					}
				}
			}
			break;
		//味方コマンド選択
		case slgTurn.Type.PLAYER_COMMAND :
			//移動後移動は非対応
			if(SelectUnitCommandType != CommandType.MOVE_END) {
				bool moved;
				moved = false;
				if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.LEFT) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.UP)) {
					// The cursor wraps over 0 move, 1 battle, 2 stop. NO_ATTACK skips 1, so left
					// from 2 gives 0. MOVE_NORMAL skips 0, so left from 1 gives 2.
					SelectUnitCommandCursor = (SelectUnitCommandCursor == 0) ? 2 : SelectUnitCommandCursor-1;
					//停止中は戦闘を非対応
					if(SelectUnitCommandType == CommandType.NO_ATTACK) {
						if(SelectUnitCommandCursor == 1) {
							SelectUnitCommandCursor = 0;
						}
					//移動終了後を非対応
					} else if(SelectUnitCommandType == CommandType.MOVE_NORMAL) {
						if(SelectUnitCommandCursor == 0) {
							SelectUnitCommandCursor = 2;
						}
					}
					moved = true;
				}
				if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.RIGHT) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.DOWN)) {
					// Right wraps the same way: NO_ATTACK turns 1 into 2, so right from 0 gives 2,
					// and MOVE_NORMAL turns 0 into 1, so right from 2 gives 1.
					SelectUnitCommandCursor = (SelectUnitCommandCursor == 2) ? 0 : SelectUnitCommandCursor+1;
					//停止中は戦闘を非対応
					if(SelectUnitCommandType == CommandType.NO_ATTACK) {
						if(SelectUnitCommandCursor == 1) {
							SelectUnitCommandCursor = 2;
						}
					//移動終了後を非対応
					} else if(SelectUnitCommandType == CommandType.MOVE_NORMAL) {
						if(SelectUnitCommandCursor == 0) {
							SelectUnitCommandCursor = 1;
						}
					}
					moved = true;
				}
				if(moved) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02,false);
				}
			}
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) {
				Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI,false);
				switch(SelectUnitCommandCursor) {
				//移動
				case 0 :
					// Fills the movement range from the unit's cell and m_Move value; the layout
					// code copies that range for display when the state changes.
					SLGMap.SetUnitMove(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY,SLGUnit[SelectUnitNo].m_Move,SLGUnit[SelectUnitNo].m_Type,true,true);
					SLGTurn.m_Type = slgTurn.Type.PLAYER_MOVE_SELECT;
					break;
				//戦闘
				case 1 :
					SLGTurn.m_Type = slgTurn.Type.PLAYER_ATTACK_SELECT;
					break;
				//停止
				case 2 :
					SetUnitInfo(-1);
					SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
					break;
				}
			} else if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
				Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL,false);
				// Canceling after a move undoes it; canceling before any move just returns to unit
				// selection.
				switch(SelectUnitCommandType) {
				case CommandType.MOVE_NORMAL :
				case CommandType.MOVE_END :
					CancelUnitMove();
					break;
				}
				SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
			}
			break;
		//味方移動選択
		case slgTurn.Type.PLAYER_MOVE_SELECT :
			// A only works on a cell that SLGMap.CheckUnitMove accepts and that differs from the
			// unit's own cell; otherwise the state stays put.
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A) && SLGMap.CheckUnitMove(MapCursorX,MapCursorY)) {
				if(MapCursorX != SLGUnit[SelectUnitNo].m_MapX || MapCursorY != SLGUnit[SelectUnitNo].m_MapY) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI,false);
					SetUnitInfo(-1);
					SLGMap.DelUnit(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY);
					SLGUnit[SelectUnitNo].InitMove(SLGMap.GetUnitMoveDir(MapCursorX,MapCursorY));
					SLGTurn.m_Type = slgTurn.Type.PLAYER_MOVE;
					// This break leaves the case, so a B press on the same frame is ignored once a
					// move has started.
					break;
				}
			}
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
				Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL,false);
				SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
			}
			break;
		//移動
		case slgTurn.Type.PLAYER_MOVE :
		case slgTurn.Type.NPC_MOVE :
		case slgTurn.Type.ENEMY_MOVE :
			//カメラ自動
			B3D.SetCameraPosition(SLGUnit[SelectUnitNo].m_Position.x,SLGUnit[SelectUnitNo].m_Position.y,1.0f);
			//ユニット移動
			B3D.MoveUnit(SLGUnit[SelectUnitNo].m_ModelId,SLGUnit[SelectUnitNo].m_MoveAdd.x,SLGUnit[SelectUnitNo].m_MoveAdd.y);
			//移動終了
			if(!SLGUnit[SelectUnitNo].CheckMove()) {
				//マップ情報
				SLGMap.SetUnit(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY,SLGUnit[SelectUnitNo].m_Type);
				//回復属性判定
				SetUnitParamAttr(SLGUnit[SelectUnitNo].m_Type,true);
				//攻撃可能判定(AIは別タイミングで処理)
				if(SLGTurn.m_Type == slgTurn.Type.PLAYER_MOVE && !Auto) {
					SLGUnit[SelectUnitNo].m_AttackUnit = SLGMap.SetUnitAttack(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY,SLGUnit[SelectUnitNo].m_Type,ref SLGUnit[SelectUnitNo].m_AttackRange,true,true);
					SetCommandMenu(SLGUnit[SelectUnitNo].m_AttackUnit ? CommandType.MOVE_NORMAL : CommandType.MOVE_END);
					SLGTurn.m_Type = slgTurn.Type.PLAYER_COMMAND;
				} else if(AiAttackUnitNo != -1) {
					SetUnitAttack(AiAttackUnitNo);
					//処理ステータス変更
					if(SLGTurn.m_Type == slgTurn.Type.PLAYER_MOVE) {
						SLGTurn.m_Type = Auto ? slgTurn.Type.PLAYER_ATTACK : slgTurn.Type.PLAYER_ATTACK_INIT;
					} else if(SLGTurn.m_Type == slgTurn.Type.NPC_MOVE) {
						SLGTurn.m_Type = slgTurn.Type.NPC_ATTACK;
					} else {
						SLGTurn.m_Type = slgTurn.Type.ENEMY_ATTACK;
					}
				} else {
					if(SLGTurn.m_Type == slgTurn.Type.PLAYER_MOVE) {
						SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
					} else if(SLGTurn.m_Type == slgTurn.Type.NPC_MOVE) {
						SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.NPC_SPECIAL_COUNTER : slgTurn.Type.NPC_SPECIAL;
					} else {	//ENEMY
						SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.ENEMY_SPECIAL_COUNTER : slgTurn.Type.ENEMY_SPECIAL;
					}
				}
			}
			break;
		//味方攻撃選択
		case slgTurn.Type.PLAYER_ATTACK_SELECT :
			// Only ENEMY and CASTLE_E units on an attack-range cell can be chosen as targets.
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A) && SLGMap.CheckUnitAttack(MapCursorX,MapCursorY)) {
				for(i = 0;i < SLGUnit.Length;i++) {
					if(SLGUnit[i].m_Use && (SLGUnit[i].m_Type == slgUnit.Type.ENEMY || SLGUnit[i].m_Type == slgUnit.Type.CASTLE_E)) {
						if(SLGUnit[i].m_MapX == MapCursorX && SLGUnit[i].m_MapY == MapCursorY) {
							Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI,false);
							SetUnitInfo(-1);
							SetUnitAttack(i);
							SLGTurn.m_Type = slgTurn.Type.PLAYER_ATTACK;
							break;
						}
					}
				}
			}
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
				// The move is undone only for MOVE_NORMAL; canceling from attack selection before
				// any move returns without a sound.
				if(SelectUnitCommandType == CommandType.MOVE_NORMAL) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL,false);
					CancelUnitMove();
				}
				SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
			}
			break;
		//戦闘
		case slgTurn.Type.PLAYER_ATTACK :
		case slgTurn.Type.NPC_ATTACK :
		case slgTurn.Type.ENEMY_ATTACK :
			// CheckUnitAttack returning 1 means the exchange is over; 2 means a message is shown,
			// and the frame ends so the message overlay runs.
			switch(CheckUnitAttack()) {
			//行動終了
			case 1 :
				SLGUnit[SelectUnitNo].m_AttackEnd = true;
				//死亡している場合は攻撃情報を即反映
				if(SLGUnit[SelectAttackUnitNo].m_Use) {
					SLGMap.SetUnitAttack(SLGUnit[SelectAttackUnitNo].m_MapX,SLGUnit[SelectAttackUnitNo].m_MapY,SLGUnit[SelectAttackUnitNo].m_Type,ref SLGUnit[SelectAttackUnitNo].m_AttackRange,true,true);
				}
				//反撃可能チェック(座標はAIの次処理を行うために戦闘後)
				if(SLGUnit[SelectAttackUnitNo].m_Use && !SLGUnit[SelectAttackUnitNo].m_Panic && SLGMap.CheckUnitAttack(SLGUnit[SelectUnitNo].m_MapX,SLGUnit[SelectUnitNo].m_MapY) && SLGUnit[SelectUnitNo].m_Ability != slgUnit.Ability.COUNTER) {
					//反撃 ※ラベル切替は反撃終了後
					i = SelectUnitNo;
					//行動ユニット番号
					SelectUnitNo = SelectAttackUnitNo;
					//反撃判定はこちらで行う(人数表示作成時に判定する必要があるため)
					SetUnitAttack(i);
					//処理ステータス変更
					if(SLGTurn.m_Type == slgTurn.Type.PLAYER_ATTACK) {
						SLGTurn.m_Type = slgTurn.Type.ENEMY_COUNTER_PLAYER;
					} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ATTACK) {
						SLGTurn.m_Type = slgTurn.Type.ENEMY_COUNTER_NPC;
					} else {
						SLGTurn.m_Type = slgTurn.Type.PLAYER_COUNTER;
					}
				} else {
					if(SLGTurn.m_Type == slgTurn.Type.PLAYER_ATTACK) {
						SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
					} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ATTACK) {
						SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.NPC_SPECIAL_COUNTER : slgTurn.Type.NPC_SPECIAL;
					} else {	//ENEMY
						SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.ENEMY_SPECIAL_COUNTER : slgTurn.Type.ENEMY_SPECIAL;
					}
				}
				break;
			//メッセージ表示
			case 2 :
				return true;
			}
			break;
		//反撃
		case slgTurn.Type.ENEMY_COUNTER_PLAYER :
		case slgTurn.Type.ENEMY_COUNTER_NPC :
		case slgTurn.Type.PLAYER_COUNTER :
			switch(CheckUnitAttack()) {
			//行動終了
			case 1 :
				// Moves the turn back to the unit in SelectAttackUnitNo; the counter state decides
				// whose special state comes next, e.g. ENEMY_COUNTER_PLAYER leads to a player
				// special.
				SelectUnitNo = SelectAttackUnitNo;
				if(SLGTurn.m_Type == slgTurn.Type.ENEMY_COUNTER_PLAYER) {
					SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
				} else if(SLGTurn.m_Type == slgTurn.Type.ENEMY_COUNTER_NPC) {
					SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.NPC_SPECIAL_COUNTER : slgTurn.Type.NPC_SPECIAL;
				} else {
					SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.ENEMY_SPECIAL_COUNTER : slgTurn.Type.ENEMY_SPECIAL;
				}
				break;
			//メッセージ表示
			case 2 :
				return true;
			}
			break;
		//必殺技
		case slgTurn.Type.PLAYER_SPECIAL :
		case slgTurn.Type.NPC_SPECIAL :
		case slgTurn.Type.ENEMY_SPECIAL :
			// Like the attack states, 1 means done and 2 means a message must be shown first.
			switch(CheckUnitSpecial()) {
			//行動終了
			case 1 :
				//行動終了
				if(SLGTurn.m_Type == slgTurn.Type.PLAYER_SPECIAL) {
					SLGTurn.m_Type = slgTurn.Type.PLAYER_ACTION_END;
				} else if(SLGTurn.m_Type == slgTurn.Type.NPC_SPECIAL) {
					SLGTurn.m_Type = slgTurn.Type.NPC_ACTION_END;
				} else {	//ENEMY
					SLGTurn.m_Type = slgTurn.Type.ENEMY_ACTION_END;
				}
				break;
			//メッセージ表示
			case 2 :
				return true;
			}
			break;
		//行動終了
		case slgTurn.Type.PLAYER_ACTION_END :
		case slgTurn.Type.NPC_ACTION_END :
		case slgTurn.Type.ENEMY_ACTION_END :
			// The acting unit may have been destroyed during its action, so flags and markers are
			// set only if it is still in use.
			if(SLGUnit[SelectUnitNo].m_Use) {
				SLGUnit[SelectUnitNo].m_ActionEnd = true;
				//戦闘している場合は混乱解除不可
				if(SLGTurn.m_Type != slgTurn.Type.PLAYER_ACTION_END && !SLGUnit[SelectUnitNo].m_AttackEnd) {
					SLGUnit[SelectUnitNo].m_Panic = false;
					//混乱表示解除
					B3D.SetUnitConfuse(SLGUnit[SelectUnitNo].m_ModelId,SLGUnit[SelectUnitNo].m_Panic);
				}
			}
			//味方が全員行動終了した場合は顧問
			if(SLGTurn.m_Type == slgTurn.Type.PLAYER_ACTION_END) {
				bool all_end = true;
				panic_unit_no = -1;
				for(i = 0;i < SLGUnit.Length;i++) {
					if(SLGUnit[i].m_Use && SLGUnit[i].m_Type == slgUnit.Type.PLAYER && !SLGUnit[i].m_ActionEnd) {
						all_end = false;
						//オート解除中はスルー
						if(!Auto && SLGUnit[i].m_Panic && panic_unit_no == -1) {
							panic_unit_no = i;
						}
					}
				}
				// Before NPCs act, panic is cleared on every player unit that did not fight this
				// turn.
				if(all_end) {
					for(i = 0;i < SLGUnit.Length;i++) {
						if(SLGUnit[i].m_Use && SLGUnit[i].m_Type == slgUnit.Type.PLAYER && SLGUnit[i].m_Panic && !SLGUnit[i].m_AttackEnd) {
							SLGUnit[i].m_Panic = false;
							//混乱表示解除
							B3D.SetUnitConfuse(SLGUnit[i].m_ModelId,SLGUnit[i].m_Panic);
						}
					}
					SLGTurn.m_Type = slgTurn.Type.NPC_ACTION_SELECT;
				} else if(panic_unit_no == -1) {
					SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
				} else {
					SelectUnitNo = panic_unit_no;
					SLGTurn.m_Type = CheckUnitSpecialExec() ? slgTurn.Type.PLAYER_SPECIAL_COUNTER : slgTurn.Type.PLAYER_SPECIAL;
				}
			//顧問行動終了次へ
			} else if(SLGTurn.m_Type == slgTurn.Type.NPC_ACTION_END) {
				SLGTurn.m_Type = slgTurn.Type.NPC_ACTION_SELECT;
			//敵行動終了次へ
			} else {
				SLGTurn.m_Type = slgTurn.Type.ENEMY_ACTION_SELECT;
			}
			break;
		//闘気
		case slgTurn.Type.FIRE1 :
		case slgTurn.Type.FIRE2 :
			switch(CheckFire()) {
			//行動終了
			case 1 :
				//ターン終了
				if(SLGTurn.m_Type == slgTurn.Type.FIRE1) {
					SLGTurn.m_Type = slgTurn.Type.ENEMY_ACTION_SELECT;
				} else {
					SLGTurn.m_Type = slgTurn.Type.END;
				}
				break;
			//メッセージ表示
			case 2 :
				return true;
			}
			break;
		//ターン終了
		case slgTurn.Type.END :
			//勝利条件(ターン制限)
			if((StageData[Sys.Wk.BattleStage].WinType == WinTypeNo.TURN && StageData[Sys.Wk.BattleStage].WinData[0] == SLGTurn.m_Turn)) {
				SetMessage(MessageTypeNo.END);
				return true;
			}
			//負け条件(ターン制限)
			if((StageData[Sys.Wk.BattleStage].LoseType == LoseTypeNo.TURN && StageData[Sys.Wk.BattleStage].LoseData[0] == SLGTurn.m_Turn)) {
				SetMessage(MessageTypeNo.LOSE);
				return true;
			}
			//負け条件(最大ターン数99ターン)
			if(SLGTurn.m_Turn == 99) {
				SetMessage(MessageTypeNo.LOSE);
				return true;
			}
			//次のターンに本当に進めるか判定してから実行 ※シナリオイベントによって次のマップ等ができるので
			CheckScript(ScriptType.TURN,SLGTurn.m_Turn);
			//再起動
			SLGTurn.m_Turn++;
			SLGTurn.m_Type = slgTurn.Type.UNIT_SET;
			// If a restart script is queued, all unit and effect slots are saved. Unused slots are
			// marked NONE, and RestartTurn holds the turn already advanced.
			if(RestartScriptCount != 0) {
				Restart = true;
				RestartTurn = SLGTurn.m_Turn;
				for(i = 0;i < SLGUnit.Length;i++ ) {
					if(SLGUnit[i].m_Use) {
						RestartUnit[i].Type = SLGUnit[i].m_Type;
						RestartUnit[i].No = SLGUnit[i].m_No;
						RestartUnit[i].ModelCsvNo = SLGUnit[i].m_ModelCsvNo;
						RestartUnit[i].Soldier = SLGUnit[i].m_Soldier;
						RestartUnit[i].SoldierMax = SLGUnit[i].m_SoldierMax;
						RestartUnit[i].Ai[0] = (int)SLGUnit[i].m_Ai[0];
						RestartUnit[i].Ai[1] = (int)SLGUnit[i].m_Ai[1];
						RestartUnit[i].Ai[2] = SLGUnit[i].m_AiTurnDel;
						RestartUnit[i].Ai[3] = SLGUnit[i].m_AiTurnStop;
						RestartUnit[i].Ai[4] = SLGUnit[i].m_AiX;
						RestartUnit[i].Ai[5] = SLGUnit[i].m_AiY;
						RestartUnit[i].MapX = SLGUnit[i].m_MapX;
						RestartUnit[i].MapY = SLGUnit[i].m_MapY;
						RestartUnit[i].Dir = SLGUnit[i].m_Dir;
						RestartUnit[i].Panic = SLGUnit[i].m_Panic;
						for(int j = 0;j < SLGUnit[i].m_CastleNo.Length;j++) {
							RestartUnit[i].CastleNo[j] = SLGUnit[i].m_CastleNo[j];
						}
					} else {
						RestartUnit[i].Type = slgUnit.Type.NONE;
					}
				}
				for(i = 0;i < SLGEffect.Length;i++ ) {
					if(SLGEffect[i].m_Use) {
						RestartEffect[i].Type = SLGEffect[i].m_Type;
						RestartEffect[i].MapX = SLGEffect[i].m_MapX;
						RestartEffect[i].MapY = SLGEffect[i].m_MapY;
					} else {
						RestartEffect[i].Type = slgEffect.Type.NONE;
					}
				}
				// Entry 0 of RestartScriptNo goes to ScriptFileNo, and each later entry i goes to
				// ScriptFileNoBattle[i - 1].
				for(i = 0;i < RestartScriptNo.Length;i++) {
					if(i == 0) {
						Sys.Wk.ScriptFileNo = (int)RestartScriptNo[i];
					} else {
						Sys.Wk.ScriptFileNoBattle[i-1] = (int)RestartScriptNo[i];
					}
				}
				Sys.Wk.SetGameFlow(Work.GAME_FLOW.ADV);
				// Returns false after switching the game flow to ADV, so this battle loop stops
				// here.
				return false;
			}
			break;
		}
		//自軍点滅処理が長いのでここで表示作成
		SetInfo();
		//次処理への設定
		if(LayoutSetTurnType != SLGTurn.m_Type) {
			switch(SLGTurn.m_Type) {
			case slgTurn.Type.PLAYER_SELECT :
			case slgTurn.Type.PLAYER_MOVE_SELECT :
			case slgTurn.Type.PLAYER_ATTACK_SELECT :
				//カーソル表示位置調整
				if(!Auto && !TurnEnd) {
					SetMapCursor();
					B3D.SetCursorHide(false);
					SetUnitInfo(-1);
					for(i = 0;i < SLGUnit.Length;i++) {
						if(SLGUnit[i].m_Use && SLGUnit[i].m_MapX == MapCursorX && SLGUnit[i].m_MapY == MapCursorY) {
							if(SLGTurn.m_Type == slgTurn.Type.PLAYER_ATTACK_SELECT) {
								SLGUnit[i].SetDamage(slgUnit.DamageType.NORMAL,ref SLGUnit[SelectUnitNo],false);
							}
							SetUnitInfo(i);
							break;
						}
					}
					// Setting InfoMapX to -1 makes the following SetInfo redraw even if the cursor
					// cell is unchanged.
					InfoMapX = -1;	//強制描画
					SetInfo();
				}
				break;
			default :
				B3D.SetCursorHide(true);
				B3D.SetSquareHide(true);
				break;
			}

			switch(SLGTurn.m_Type) {
			//味方選択
			case slgTurn.Type.PLAYER_SELECT :
				break;
			//移動選択
			case slgTurn.Type.PLAYER_MOVE_SELECT :
				if(!Auto && !TurnEnd) {
					AreaInfo dp = new AreaInfo();
					//移動表示作成
					for(i = 0;i < (int)slgMap.Size.Y;i++) {
						int j;
						for(j = 0;j < (int)slgMap.Size.X;j++) {
							// The map grid is copied row by row into a flat array with a row
							// stride of 30.
							dp.area[i * 30 + j] = slgMap.UnitMove[i,j];
						}
					}
					B3D.SetMoveArea(dp);
					B3D.SetMoveAreaDisp(true);
					B3D.SetAttackAreaDisp(false);
				}
				break;
			//攻撃選択
			case slgTurn.Type.PLAYER_ATTACK_SELECT :
				if(!Auto && !TurnEnd) {
					AreaInfo dp = new AreaInfo();
					//攻撃表示作成
					for(i = 0;i < (int)slgMap.Size.Y;i++) {
						int j;
						for(j = 0;j < (int)slgMap.Size.X;j++) {
							// The attack range grid is copied the same way, using the range data
							// last filled by SLGMap.SetUnitAttack.
							dp.area[i * 30 + j] = slgMap.UnitAttackArea[i,j];
						}
					}
					B3D.SetAttackArea(dp);
					B3D.SetAttackAreaDisp(true);
					B3D.SetMoveAreaDisp(false);
				}
				break;
			default :
				B3D.SetMoveAreaDisp(false);
				B3D.SetAttackAreaDisp(false);
				break;
			}

			switch(SLGTurn.m_Type) {
			//ユニット表示設定
			case slgTurn.Type.UNIT_SET :
				//行動済の解除
				for(i = 0;i < SLGUnit.Length;i++) {
					// Units without a model ID are skipped when the finished markers are cleared
					// at the start of a turn.
					if(SLGUnit[i].m_Use && SLGUnit[i].m_ModelId != null) {
						B3D.SetUnitFinish(SLGUnit[i].m_ModelId,false);
					}
				}
				break;
			//行動終了
			case slgTurn.Type.PLAYER_ACTION_END :
			case slgTurn.Type.NPC_ACTION_END :
			case slgTurn.Type.ENEMY_ACTION_END :
				if(SLGUnit[SelectUnitNo].m_Use) {
					B3D.SetUnitFinish(SLGUnit[SelectUnitNo].m_ModelId,true);
				}
				break;
			}

			//終了
			LayoutSetTurnType = SLGTurn.m_Type;
		}
		return true;
	}
}
