/*
 * Drives the battle screen's menu overlays and draws its whole interface with Unity's
 * immediate-mode GUI. ExecPause, ExecMap and ExecButtonGuide handle pad input one state at a time,
 * moving PauseExec, MapExec and ButtonGuideExec from INIT to a looping state and back to NONE, and
 * play sounds as they go. OnGUI reads those same fields, plus MessageExec, CutInExec and m_Flow,
 * to decide what to draw. The loading screen, button guide, overview map and win/lose message each
 * return early, so at most one of them shows; otherwise the pause menu or the normal HUD is drawn.
 * GetMove supplies the eased positions, alpha and scale for the cut-in animation.
 */
using UnityEngine;

public partial class gmBattle : MonoBehaviour {
	//==========================================================================
	// Data
	//==========================================================================

	// Const Data
	private enum Max {
		/// <summary>
		/// Array sizes and loop bounds. OnGUI walks SLGUnit with UNIT, and StageParam and
		/// RestartUnitParam size their arrays from these values.
		/// </summary>
		UNIT = 70,
		EFFECT = 110,
		TEXT_PANE = 22,
		STAGE_WIN_DATA = 3,
		STAGE_LOSE_DATA = 2,
		ATTACK_SUB = 2,
		CASTLE_UNIT = 4,
		COMMAND_CURSOR = 3,
		FACE = 49
	}
	private enum ScriptType {
		TURN = 0,
		UNIT
	}
	/// <summary>
	/// Order matters: OnGUI shows the loading screen while m_Flow is below FADE_IN, which covers
	/// INIT, LOAD and FADE_SET.
	/// </summary>
	private enum Flow {
		INIT = 0,
		LOAD,
		FADE_SET,
		FADE_IN,
		LOOP,
		FADE_OUT,
		END,
	}
	/// <summary>
	/// OnGUI draws the menu only in LOOP and YESNO. NONE, INIT and END fall to the default branch,
	/// so the normal HUD stays visible in those states.
	/// </summary>
	private enum PauseExecNo {
		NONE = 0,
		INIT,
		LOOP,
		YESNO,
		END
	}
	/// <summary>
	/// Values double as indices into the Message texture array that OnGUI draws.
	/// </summary>
	private enum MessageTypeNo {
		WIN = 0,
		LOSE,
		END,
	}
	private enum MessageExecNo {
		NONE = 0,
		INIT,
		ANIM,
		END
	}
	/// <summary>
	/// Selects which command list OnGUI shows: NORMAL lists move, attack and wait; NO_ATTACK lists
	/// move and wait; MOVE_NORMAL lists attack and wait; MOVE_END lists only wait. ExecPause undoes
	/// the unit's move in the two MOVE_ states.
	/// </summary>
	private enum CommandType {
		NORMAL = 0,
		NO_ATTACK,
		MOVE_NORMAL,
		MOVE_END
	}
	private enum LoseTypeNo {
		PLAYER = 0,
		UNIT1,
		UNIT2,
		CASTLE,
		TURN,
	}
	/// <summary>
	/// OnGUI draws the cut-in strip only in ANIM.
	/// </summary>
	private enum CutInExecNo {
		NONE = 0,
		INIT,
		ANIM,
		ANIM3D
	}
	private enum ButtonGuideExecNo {
		NONE = 0,
		INIT,
		LOOP
	}
	private enum MapExecNo {
		NONE = 0,
		INIT,
		LOOP,
	}
	/// <summary>
	/// Easing curves for GetMove. The curve shapes are traced at GetMove.
	/// </summary>
	private enum MoveType {
		NORMAL = 0,
		SPEED_UP,
		SPEED_DOWN,
	}

	// Object
	private class StageParam {
		public string StageName;
		public string WinInfo;
		public string LoseInfo;
		public WinTypeNo WinType;
		public LoseTypeNo LoseType;
		/// <summary>
		/// Fixed lengths from Max (3 win values, 2 lose values), matching the wd1..wd3 and ld1..ld2
		/// constructor arguments.
		/// </summary>
		public int[] WinData = new int[(int)Max.STAGE_WIN_DATA];
		public int[] LoseData = new int[(int)Max.STAGE_LOSE_DATA];
		public int AiMove;

		/// <summary>
		/// Fills every slot of WinData and LoseData, so neither array keeps a default zero after
		/// construction.
		/// </summary>
		public StageParam(string sname, string winfo, string linfo, WinTypeNo wtype, LoseTypeNo ltype, int wd1, int wd2, int wd3, int ld1, int ld2, int amove) {
			StageName = sname;
			WinInfo = winfo;
			LoseInfo = linfo;
			WinType = wtype;
			LoseType = ltype;
			WinData[0] = wd1;
			WinData[1] = wd2;
			WinData[2] = wd3;
			LoseData[0] = ld1;
			LoseData[1] = ld2;
			AiMove = amove;
		}
	}
	private class RestartUnitParam {
		public slgUnit.Type Type;
		public int No;
		public int ModelCsvNo;
		public int Soldier;
		public int SoldierMax;
		public int MapX;
		public int MapY;
		public slgUnit.TypeDir Dir;
		public bool Panic;
		/// <summary>
		/// Six AI values per unit. CastleNo holds CASTLE_UNIT - 1 = 3 entries.
		/// </summary>
		public int[] Ai = new int[6];
		public int[] CastleNo = new int[(int)Max.CASTLE_UNIT - 1];
	}
	private class RestartEffectParam {
		public slgEffect.Type Type;
		public int MapX;
		public int MapY;
	}

	//==========================================================================
	// Body
	//==========================================================================

	private bool ExecPause() {
		// Advances the pause menu by one step per call. It returns false only when END applies
		// item 2, 3 or 4 (retry, return to title, skip battle); every other state and item returns
		// true.
		switch (PauseExec) {
			case PauseExecNo.INIT:
				// Each time the menu opens, the cursor resets to the first item (auto).
				PauseCursor = 0;
				PauseExec = PauseExecNo.LOOP;
				break;
			case PauseExecNo.LOOP:
				if ((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.START)) || (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y))) {
					// START or Y closes the menu as a plain cancel. Cursor 5 matches no
					// case in the END handling, so nothing is applied.
					PauseCursor = 5;
					PauseExec = PauseExecNo.END;
				} else {
					bool moved = false;
					if ((Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.UP)) || (Sys.Pad.IsStickRepeat((int)PadInfo.STICK.UP))) {
						// Wraps around: UP on item 0 jumps to PauseCursorMax, which counts as the
						// last valid index. If UP and DOWN fire in the same frame, the cursor
						// moves up and then back down.
						PauseCursor = ((PauseCursor == 0) ? PauseCursorMax : (PauseCursor - 1));
						moved = true;
					}
					if ((Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.DOWN)) || (Sys.Pad.IsStickRepeat((int)PadInfo.STICK.DOWN))) {
						PauseCursor = ((PauseCursor == PauseCursorMax) ? 0 : (PauseCursor + 1));
						moved = true;
					}
					// One sound per frame, however many directions were pressed.
					if (moved) {
						Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02, false);
					}
					if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
						Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI, false);
						// Item 3 (return to title) needs a yes/no confirmation. The prompt opens
						// on "no" (1), so a stray B press does not leave the battle.
						if (PauseCursor == 3) {
							PauseYesNoCursor = 1;
							PauseExec = PauseExecNo.YESNO;
						} else {
							PauseExec = PauseExecNo.END;
						}
					}
				}
				break;
			case PauseExecNo.YESNO:
			{
				bool moved = false;
				if ((Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.LEFT)) || (Sys.Pad.IsStickRepeat((int)PadInfo.STICK.LEFT))) {
					// LEFT counts only from "no" (1) and RIGHT only from "yes" (0), so the XOR
					// below always lands on the other choice and keeps the cursor at 0 or 1.
					if (PauseYesNoCursor != 0) {
						moved = true;
					}
				}
				if (((Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.RIGHT)) || (Sys.Pad.IsStickRepeat((int)PadInfo.STICK.RIGHT))) && (PauseYesNoCursor == 0)) {
					moved = true;
				}
				if (moved) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02, false);
					PauseYesNoCursor ^= 1;
				}
				if ((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) || (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y))) {
					// B on "yes" (0) confirms the exit. B on "no" or Y returns to
					// the list with PauseCursor still 3.
					if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
						Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI, false);
						PauseExec = ((PauseYesNoCursor == 0) ? PauseExecNo.END : PauseExecNo.LOOP);
					} else {
						Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL, false);
						PauseExec = PauseExecNo.LOOP;
					}
				}
				break;
			}
			case PauseExecNo.END:
				// The state returns to NONE before the item is applied, because items 2 to 4
				// return out of the method early.
				PauseExec = PauseExecNo.NONE;
				switch (PauseCursor) {
					case 0:
						Auto = true;
						break;
					case 1:
						TurnEnd = true;
						break;
					case 2:
						return false;
					case 3:
						// Outside GAME_FLOW.BATTLE, items 3 and 4 change nothing, yet they still
						// return false.
						if (Sys.Wk.GetGameFlow() == Work.GAME_FLOW.BATTLE) {
							Sys.Wk.SetGameFlow(Work.GAME_FLOW.SAVE);
						}
						return false;
					case 4:
						if (Sys.Wk.GetGameFlow() == Work.GAME_FLOW.BATTLE) {
							// Skipping loads the script that follows the battle and clears
							// BattleStage to -1 before switching to the ADV flow.
							Sys.Wk.ScriptFileNo = Sys.Wk.ScriptFileNoAfter;
							Sys.Wk.BattleStage = -1;
							Sys.Wk.SetGameFlow(Work.GAME_FLOW.ADV);
						}
						return false;
				}
				// After auto (0) or end turn (1), any half-finished player selection is unwound so
				// the turn starts clean. Cancel (5) matches neither switch and leaves the
				// selection as it was.
				switch (PauseCursor) {
					case 0:
					case 1:
						switch (SLGTurn.m_Type) {
							case slgTurn.Type.PLAYER_SELECT:
								B3D.SetMoveAreaDisp(false);
								B3D.SetAttackAreaDisp(false);
								break;
							case slgTurn.Type.PLAYER_MOVE_SELECT:
							case slgTurn.Type.PLAYER_ATTACK_SELECT:
								SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
								break;
							case slgTurn.Type.PLAYER_COMMAND:
								switch (SelectUnitCommandType) {
									case CommandType.MOVE_NORMAL:
									case CommandType.MOVE_END:
										// In MOVE_NORMAL and MOVE_END the unit has already moved,
										// so the move is undone before returning to unit
										// selection.
										CancelUnitMove();
										break;
								}
								SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
								break;
						}
						// Clears the unit info panel and the stored enemy unit number.
						SetUnitInfo(-1);
						UnitInfoEnemyNo = -1;
						break;
				}
				break;
		}
		return true;
	}

	/// <summary>
	/// While the overview map is open the 3D scene is hidden. Y or A has to restore it
	/// before the state returns to NONE, or the field stays invisible.
	/// </summary>
	private void ExecMap() {
		switch (MapExec) {
			case MapExecNo.INIT:
				B3D.Set3DHide(true);
				MapExec = MapExecNo.LOOP;
				break;
			case MapExecNo.LOOP:
				if ((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y)) || (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A))) {
					// Y plays the cancel sound and A plays the page sound; both close the map the
					// same way.
					Sys.Snd.PlaySe((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y)) ? SoundMan.WSD_SE03_CANCEL : SoundMan.WSD_SE08_PAGE01, false);
					B3D.Set3DHide(false);
					MapExec = MapExecNo.NONE;
				} break;
		}
	}

	private void ExecButtonGuide() {
		// INIT only moves on to LOOP, so the same press that opened the guide cannot close it. Y
		// or X closes it, each with its own sound.
		switch (ButtonGuideExec) {
			case ButtonGuideExecNo.INIT:
				ButtonGuideExec = ButtonGuideExecNo.LOOP;
				break;
			case ButtonGuideExecNo.LOOP:
				if ((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y)) || (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.X))) {
					Sys.Snd.PlaySe((Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y)) ? SoundMan.WSD_SE03_CANCEL : SoundMan.WSD_SE08_PAGE02, false);
					ButtonGuideExec = ButtonGuideExecNo.NONE;
				}
				break;
		}
	}

	/// <summary>
	/// Returns a value between start_pos and end_pos for frame out of frame_max. It equals
	/// start_pos at frame 0 and end_pos at frame == frame_max. frame_max must not be zero.
	/// </summary>
	private int GetMove(int start_pos, int end_pos, int frame, int frame_max, MoveType type) {
		int return_value = 1;
		switch (type) {
			case MoveType.NORMAL:
				// Linear, in integers. Multiplying before dividing keeps precision: 0 to 100 at
				// frame 12 of 24 gives 100*12/24 = 50.
				return_value = start_pos + (end_pos - start_pos) * frame / frame_max;
				break;
			case MoveType.SPEED_UP:
				// Sine over 0 to 90 degrees: fast at first and slowing near end_pos. The cast
				// truncates toward zero.
				return_value = start_pos + (int)((Mathf.Sin(90F * frame / frame_max * 3.141592F / 180F) * (double)(end_pos - start_pos)));
				break;
			case MoveType.SPEED_DOWN:
				// Cosine-shaped: slow at first and fast near the end. Example from the cut-in, 960
				// to 270 at frame 12 of 24: sin(135°) ≈ 0.7071, times -690 gives -487.9, truncated
				// to -487, so 270 + 487 = 757. Only 203 of the 690 units are covered at half time.
				return_value = end_pos - (int)((Mathf.Sin((90F + 90F * frame / frame_max) * 3.141592F / 180F) * (double)(end_pos - start_pos)));
				break;
		}
		return return_value;
	}

	/// <summary>
	/// Converts a map cell index to the centre of its 16-unit cell: cell 3 gives 3*16+8 = 56.
	/// </summary>
	private float PieceToField(float p) {
		return p * 16.0F + 8.0F;
	}

	/// <summary>
	/// Overlays are checked in priority order and each returns early, so at most one draws per
	/// call. The shared Style object is changed in place, so every label sets the colour, size and
	/// alignment it depends on.
	/// </summary>
	private void OnGUI() {
		string[] TEXT_MAP_ATTR = {
			"ATK",
			"DEF",
			"CRT"
		};
		// Lays everything out in baseWidth by baseHeight coordinates and scales it to the real
		// screen size.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3((Screen.width / baseWidth), (Screen.height / baseHeight), 1f));
		// m_MapTexture serves as a solid fill tinted by GUI.color. Here it blacks out the whole
		// screen behind the loading text.
		if (m_Flow < Flow.FADE_IN) {
			GUI.color = new Color(0f, 0f, 0f, 1f);
			GUI.DrawTexture(new Rect(0f, 0f, baseWidth, baseHeight), m_MapTexture);
			GUI.color = new Color(1f, 1f, 1f);
			Style.normal.textColor = Color.white;
			Style.fontSize = 18;
			Style.fontStyle = FontStyle.Italic;
			Style.alignment = TextAnchor.UpperLeft;
			GUI.Label(new Rect(780f, 517f, 180f, 18f), "NOW LOADING...", Style);
			return;
		}
		// The button guide hides the whole HUD while it is open.
		if (ButtonGuideExec != ButtonGuideExecNo.NONE) {
			GUI.DrawTexture(new Rect(325f, 102f, 307f, 226f), BGuide);
			return;
		}
		if (MapExec != MapExecNo.NONE) {
			GUI.DrawTexture(new Rect(21f, 21f, 163f, 34f), MapTitle);
			// Centres the grid on point (480, 272): width 10 gives 400 + 160/2 = 480, and width 20
			// gives 320 + 320/2 = 480. Any other size uses the offsets for 30 (240 and 32).
			float x = ((SLGMap.m_SizeX == 10) ? 400f : ((SLGMap.m_SizeX == 20) ? 320f : 240f));
			float y = ((SLGMap.m_SizeY == 10) ? 192f : ((SLGMap.m_SizeY == 20) ? 112f : 32f));
			for (int i = 0; i < SLGMap.m_SizeY; i++) {
				for (int j = 0; j < SLGMap.m_SizeX; j++) {
					// One 16x16 tile per cell, coloured by terrain attribute. i is the row and j
					// the column, so GetAttr takes (x, y).
					GUI.color = MapColor[SLGMap.GetAttr(j, i)];
					GUI.DrawTexture(new Rect(x + 16f * j, y + 16f * i, 16f, 16f), m_MapTexture);
				}
			}
			for (int k = 0; k < (int)Max.UNIT; k++) {
				if (SLGUnit[k].m_Use) {
					// Units are drawn over the terrain. The first UnitColor index is 1 for units
					// whose action has ended, which gives them a separate colour per unit type.
					GUI.color = UnitColor[SLGUnit[k].m_ActionEnd ? 1 : 0, (int)SLGUnit[k].m_Type];
					GUI.DrawTexture(new Rect(x + 16f * SLGUnit[k].m_MapX, y + 16f * SLGUnit[k].m_MapY, 16f, 16f), m_MapTexture);
				}
			}
			// Resets the tint so later draws are not coloured with the last unit's colour.
			GUI.color = new Color(1f, 1f, 1f);
			return;
		}
		if (MessageExec != MessageExecNo.NONE) {
			// Dims the field with 40% black behind the result message. WIN and LOSE share one
			// rectangle; END uses a wider one.
			GUI.color = new Color(0f, 0f, 0f, 0.4f);
			GUI.DrawTexture(new Rect(0f, 0f, baseWidth, baseHeight), m_MapTexture);
			GUI.color = new Color(1f, 1f, 1f);
			switch (MessageType) {
				case MessageTypeNo.WIN:
				case MessageTypeNo.LOSE:
					GUI.DrawTexture(new Rect(413f, 232f, 134f, 80f), Message[(int)MessageType]);
					break;
				case MessageTypeNo.END:
					GUI.DrawTexture(new Rect(361f, 236f, 237f, 71f), Message[(int)MessageType]);
					break;
			}
			// The fade runs in the message and HUD branches only. It does not run while the
			// loading screen, guide, map or pause menu is shown.
			m_Fade.Exec();
			return;
		}
		switch (PauseExec) {
			case PauseExecNo.LOOP:
			{
				string[] TEXT_MENU = {
					"オートで動かす",
					"ターンを終了する",
					"戦闘をやり直す",
					"タイトルに戻る",
					"戦闘をスキップ"
				};
				GUI.DrawTexture(new Rect(387f, 84f, 181f, 182f), PauseMenu[0]);
				// The highlight bar follows the cursor 25 units per item and sits 6 units above
				// the label row (137 + 25k).
				GUI.DrawTexture(new Rect(391f, (131 + 25 * PauseCursor), 181f, 26f), PauseMenu[1]);
				Style.normal.textColor = Color.yellow;
				Style.fontSize = 18;
				Style.fontStyle = FontStyle.BoldAndItalic;
				Style.alignment = TextAnchor.UpperCenter;
				GUI.Label(new Rect(392f, 87f, 170f, 18f), StageData[InfoStage].StageName, Style);
				Style.normal.textColor = Color.cyan;
				Style.fontStyle = FontStyle.Bold;
				GUI.Label(new Rect(408f, 112f, 128f, 18f), "ポーズメニュー", Style);
				Style.alignment = TextAnchor.UpperLeft;
				// TEXT_MENU holds five entries, so PauseCursorMax must not exceed 4 or this loop
				// indexes past the array.
				for (int k = 0; k <= PauseCursorMax; k++) {
					if (k != PauseCursor) {
						Style.normal.textColor = Color.white;
					} else {
						Style.normal.textColor = new Color(0.224F, 0.106F, 0.106F, 1.00F);
					}
					GUI.Label(new Rect(408f, (137 + 25 * k), 180f, 18f), TEXT_MENU[k], Style);
				}
				break;
			}
			case PauseExecNo.YESNO:
				GUI.DrawTexture(new Rect(255f, 230f, 449f, 84f), PauseMenu[2]);
				// The highlight sits at x 283 for "yes" (0) and 463 for "no" (1). The selected
				// label is drawn black and the other white.
				GUI.DrawTexture(new Rect((283 + 180 * PauseYesNoCursor), 274f, 215f, 23f), PauseMenu[3]);
				Style.normal.textColor = Color.white;
				Style.fontSize = 18;
				Style.fontStyle = FontStyle.Normal;
				Style.alignment = TextAnchor.UpperCenter;
				GUI.Label(new Rect(360f, 242f, 240f, 24f), "タイトルに戻りますか？", Style);
				Style.alignment = TextAnchor.UpperLeft;
				if (PauseYesNoCursor == 0) {
					Style.normal.textColor = Color.black;
				} else {
					Style.normal.textColor = Color.white;
				}
				GUI.Label(new Rect(368f, 276f, 36f, 18f), "はい", Style);
				if (PauseYesNoCursor == 1) {
					Style.normal.textColor = Color.black;
				} else {
					Style.normal.textColor = Color.white;
				}
				GUI.Label(new Rect(546f, 276f, 54f, 18f), "いいえ", Style);
				break;
			default:
				GUI.DrawTexture(new Rect(17f, 4f, 148f, 33f), Turn);
				Style.normal.textColor = Color.black;
				Style.fontSize = 18;
				Style.fontStyle = FontStyle.Normal;
				Style.alignment = TextAnchor.UpperLeft;
				GUI.Label(new Rect(45f, 12f, 120f, 20f), string.Format("{0}ターン目", InfoTurn), Style);
				GUI.DrawTexture(new Rect(6f, 40f, 202f, 22f), Help);
				Style.normal.textColor = Color.white;
				Style.fontSize = 12;
				GUI.Label(new Rect(15f, 44f, 180f, 15f), "STARTボタンでメニュー呼び出し", Style);
				GUI.DrawTexture(new Rect(828f, 5f, 127f, 112f), MapInfo);
				Style.normal.textColor = Color.white;
				Style.fontSize = 18;
				Style.alignment = TextAnchor.UpperCenter;
				GUI.Label(new Rect(872f, 14f, 40f, 20f), string.Format("{0}", MapAttrText[SLGMap.GetAttr(MapCursorX, MapCursorY)]), Style);
				for (int m = 0; m < 3; m++) {
					Style.normal.textColor = Color.black;
					Style.alignment = TextAnchor.UpperLeft;
					GUI.Label(new Rect(853f, (40 + 23 * m), 60f, 20f), string.Format("{0}", TEXT_MAP_ATTR[m]), Style);
					// The sign and the number are drawn separately. -20 shows a red "-" and "20%".
					// 0 shows blue with a blank sign and "0%".
					Style.normal.textColor = ((InfoMapData[m] >= 0) ? Color.blue : Color.red);
					if (InfoMapData[m] == 0) {
						GUI.Label(new Rect(893f, (40 + 23 * m), 20f, 20f), " ", Style);
					} else if (InfoMapData[m] > 0) {
						GUI.Label(new Rect(893f, (40 + 23 * m), 20f, 20f), "+", Style);
					} else {
						GUI.Label(new Rect(893f, (40 + 23 * m), 20f, 20f), "-", Style);
					}
					GUI.Label(new Rect(902f, (40 + 23 * m), 60f, 20f), string.Format("{0}%", Mathf.Abs(InfoMapData[m])), Style);
				}
				GUI.DrawTexture(new Rect(350f, 7f, 266f, 48f), WinLose);
				Style.normal.textColor = new Color(0.235F, 0.145F, 0.004F, 1.00F);
				Style.fontSize = 14;
				GUI.Label(new Rect(437f, 11f, 320f, 24f), StageData[InfoStage].WinInfo, Style);
				GUI.Label(new Rect(437f, 35f, 320f, 24f), StageData[InfoStage].LoseInfo, Style);
				Style.fontSize = 18;
				// The panel shows only while a unit is selected (UnitInfoNo not -1). PLAYER, NPC
				// and CASTLE_P use panel texture 0; ENEMY and any other type use texture 1.
				if (UnitInfoNo != -1) {
					switch (SLGUnit[UnitInfoNo].m_Type) {
						case slgUnit.Type.PLAYER:
						case slgUnit.Type.NPC:
						case slgUnit.Type.CASTLE_P:
							GUI.DrawTexture(new Rect(0f, 362f, 960f, 182f), UnitInfo[0]);
							break;
						case slgUnit.Type.ENEMY:
						default:
							GUI.DrawTexture(new Rect(0f, 362f, 960f, 182f), UnitInfo[1]);
							break;
					}
					Style.normal.textColor = Color.white;
					Style.alignment = TextAnchor.UpperCenter;
					GUI.Label(new Rect(17f, 371f, 100f, 20f), string.Format("{0}", SLGUnit[UnitInfoNo].m_Name), Style);
					GUI.Label(new Rect(140f, 371f, 212f, 20f), string.Format("{0}({1})", UnitKindText[(int)SLGUnit[UnitInfoNo].m_Kind], UnitKindInfoText[(int)SLGUnit[UnitInfoNo].m_Ability]), Style);
					Style.normal.textColor = Color.black;
					Style.alignment = TextAnchor.UpperLeft;
					GUI.Label(new Rect(418f, 373f, 120f, 20f), string.Format("{0}", SLGUnit[UnitInfoNo].m_Leadership), Style);
					GUI.Label(new Rect(568f, 373f, 120f, 20f), string.Format("{0}", SLGUnit[UnitInfoNo].m_Brain), Style);
					GUI.Label(new Rect(715f, 373f, 120f, 20f), string.Format("{0}", SLGUnit[UnitInfoNo].m_Power), Style);
					// Soldier counts of 100000 or more are hidden as "?????".
					if (SLGUnit[UnitInfoNo].m_Soldier < 100000) {
						GUI.Label(new Rect(881f, 373f, 120f, 20f), string.Format("{0}", SLGUnit[UnitInfoNo].m_Soldier), Style);
					} else {
						GUI.Label(new Rect(881f, 373f, 120f, 20f), "?????", Style);
					}
					for (int j = 0; j < 3; j++) {
						// Each of the three special slots holds 0 for empty. Value n indexes the
						// name and description texts at n - 1.
						if (SLGUnit[UnitInfoNo].m_Special[j] != 0) {
							Style.normal.textColor = new Color(0.40F, 0.16F, 0.078F, 1.00F);
							Style.fontSize = 24;
							Style.fontStyle = FontStyle.Bold;
							GUI.Label(new Rect(171f, (416 + 43 * j), 240f, 24f), string.Format("{0}", UnitSpecialText[(int)(SLGUnit[UnitInfoNo].m_Special[j] - 1)]), Style);
							Style.normal.textColor = Color.black;
							Style.fontSize = 22;
							Style.fontStyle = FontStyle.Normal;
							GUI.Label(new Rect(304f, (418 + 43 * j), 656f, 20f), string.Format("{0}", UnitSpecialInfoText[(int)(SLGUnit[UnitInfoNo].m_Special[j] - 1)]), Style);
						}
					}
					// m_CutIn uses the same scheme: 0 means no portrait, and n selects
					// UnitInfoFace[n - 1].
					if (SLGUnit[UnitInfoNo].m_CutIn != 0) {
						GUI.DrawTexture(new Rect(11f, 398f, 112f, 144f), UnitInfoFace[(SLGUnit[UnitInfoNo].m_CutIn - 1)]);
					}
				}
				// Command[0] is the header. Command[1] and Command[2] are the unselected and
				// selected row backgrounds.
				if (SLGTurn.m_Type == slgTurn.Type.PLAYER_COMMAND) {
					GUI.DrawTexture(new Rect(580f, 218f, 73f, 18f), Command[0]);
					Style.normal.textColor = Color.white;
					Style.alignment = TextAnchor.UpperCenter;
					switch (SelectUnitCommandType) {
						case CommandType.NORMAL:
							string[] TEXT_COMMAND = {
								"移動",
								"攻撃",
								"待機"
							};
							for (int l = 0; l < 3; l++) {
								GUI.DrawTexture(new Rect(580f, (238 + 24 * l), 73f, 24f), Command[(l == SelectUnitCommandCursor) ? 2 : 1]);
								GUI.Label(new Rect(580f, (240 + 24 * l), 73f, 24f), TEXT_COMMAND[l], Style);
							}
							break;
						case CommandType.NO_ATTACK:
							if (SelectUnitCommandCursor == 0) {
								GUI.DrawTexture(new Rect(580f, 238f, 73f, 24f), Command[2]);
								GUI.DrawTexture(new Rect(580f, 262f, 73f, 24f), Command[1]);
							} else {
								GUI.DrawTexture(new Rect(580f, 238f, 73f, 24f), Command[1]);
								GUI.DrawTexture(new Rect(580f, 262f, 73f, 24f), Command[2]);
							}
							GUI.Label(new Rect(580f, 240f, 73f, 24f), "移動", Style);
							GUI.Label(new Rect(580f, 264f, 73f, 24f), "待機", Style);
							break;
						case CommandType.MOVE_NORMAL:
							// Attack is highlighted when the cursor is 1, which is attack's index
							// in NORMAL. Any other value highlights wait.
							if (SelectUnitCommandCursor == 1) {
								GUI.DrawTexture(new Rect(580f, 238f, 73f, 24f), Command[2]);
								GUI.DrawTexture(new Rect(580f, 262f, 73f, 24f), Command[1]);
							} else {
								GUI.DrawTexture(new Rect(580f, 238f, 73f, 24f), Command[1]);
								GUI.DrawTexture(new Rect(580f, 262f, 73f, 24f), Command[2]);
							}
							GUI.Label(new Rect(580f, 240f, 73f, 24f), "攻撃", Style);
							GUI.Label(new Rect(580f, 264f, 73f, 24f), "待機", Style);
							break;
						case CommandType.MOVE_END:
							GUI.DrawTexture(new Rect(580f, 238f, 73f, 24f), Command[2]);
							GUI.Label(new Rect(580f, 240f, 73f, 24f), "待機", Style);
							break;
					}
				}
				// Cut-in timeline, by CutInWait: frames 0–24 slide in, 25–34 hold at x 270, and
				// from 35 the strip slides out over 24 more frames. The selected unit's m_CutIn
				// must be non-zero, because it is used as index n - 1.
				if (CutInExec == CutInExecNo.ANIM) {
					float[] pos = new float[2];
					// Over 0–24, the portrait and CutInBg[4] enter from the right (960 to 270).
					// The unit's background enters from the left (-420 to 270). Alpha rises from 0
					// to 1 and vertical scale from 0.01 to 1.
					if (CutInWait < 25) {
						pos[0] = GetMove(960, 270, CutInWait, 24, MoveType.SPEED_DOWN);
						pos[1] = GetMove(-420, 270, CutInWait, 24, MoveType.SPEED_DOWN);
						float alpha = GetMove(0, 100, CutInWait, 24, MoveType.SPEED_DOWN) / 100.0F;
						float y = GetMove(1, 100, CutInWait, 24, MoveType.SPEED_DOWN) / 100.0F;
						// ScaleAroundPivot multiplies into GUI.matrix, so the matrix (already
						// holding the screen scale) is restored after each layer. Without that,
						// the scales would compound. The pivot's y of 272 is the middle of the
						// 182–362 strip.
						Matrix4x4 save_matrix = GUI.matrix;
						Vector2 s = new Vector2(1f, y);
						Vector2 pv = new Vector2(pos[0] + (420 / 2), 544 / 2);
						GUIUtility.ScaleAroundPivot(s, pv);
						GUI.color = new Color(1f, 1f, 1f, alpha);
						GUI.DrawTexture(new Rect(pos[0], 182f, 420f, 180f), CutInBg[4]);
						GUI.matrix = save_matrix;
						s = new Vector2(1f, y);
						pv = new Vector2(pos[1] + (420 / 2), 544 / 2);
						GUIUtility.ScaleAroundPivot(s, pv);
						GUI.DrawTexture(new Rect(pos[1], 182f, 420f, 180f), CutInBg[CutInData[SLGUnit[SelectUnitNo].m_CutIn - 1, 1]]);
						GUI.matrix = save_matrix;
						s = new Vector2(1f, y);
						pv = new Vector2(pos[0] + (420 / 2), 544 / 2);
						GUIUtility.ScaleAroundPivot(s, pv);
						GUI.DrawTexture(new Rect(pos[0], 182f, 420f, 180f), CutIn[(SLGUnit[SelectUnitNo].m_CutIn - 1)]);
						GUI.matrix = save_matrix;
						GUI.color = new Color(1f, 1f, 1f);
					} else if (CutInWait < 35) {
						GUI.DrawTexture(new Rect(270f, 182f, 420f, 180f), CutInBg[CutInData[SLGUnit[SelectUnitNo].m_CutIn - 1, 1]]);
						GUI.DrawTexture(new Rect(270f, 182f, 420f, 180f), CutIn[(SLGUnit[SelectUnitNo].m_CutIn - 1)]);
					} else {
						// On exit, the background and portrait move together from 270 to -420 and
						// fade out. The vertical scale is not applied here.
						pos[0] = GetMove(270, -420, CutInWait - 35, 24, MoveType.SPEED_UP);
						float alpha = GetMove(100, 0, CutInWait - 35, 24, MoveType.SPEED_UP) / 100.0F;
						float y = GetMove(100, 1, CutInWait - 35, 24, MoveType.SPEED_UP) / 100.0F;
						GUI.color = new Color(1f, 1f, 1f, alpha);
						GUI.DrawTexture(new Rect(pos[0], 182f, 420f, 180f), CutInBg[CutInData[SLGUnit[SelectUnitNo].m_CutIn - 1, 1]]);
						GUI.DrawTexture(new Rect(pos[0], 182f, 420f, 180f), CutIn[(SLGUnit[SelectUnitNo].m_CutIn - 1)]);
						GUI.color = new Color(1f, 1f, 1f);
					}
				}
				m_Fade.Exec();
				break;
		}
	}
}
