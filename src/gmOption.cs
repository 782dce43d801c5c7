/*
 * An options screen that runs on Unity's per-frame callbacks. Start copies the saved settings from
 * Sys.Wk.Sw into m_Data, and Update then walks a state machine: fade in, edit loop, yes/no
 * confirmation, save wait, fade out. Volume edits are applied to the sound system at once through
 * SetVolume, while the other settings only live in m_Data until End writes everything back and
 * hands control to the main menu. OnGUI draws the screen in a 960x544 layout scaled to the real
 * window.
 */
using UnityEngine;

public class gmOption : MonoBehaviour {
	private Main Sys;
	private gmFade m_Fade = new gmFade();
	private enum Flow {
		INIT,
		FADE_IN,
		LOOP,
		YESNO1,
		YESNO2,
		SAVE,
		FADE_OUT,
		END
	}
	private Flow m_Flow;
	/// <summary>
	/// Entries 0-2 are volumes (0..100) and 3-6 are the other settings (0..1); SetData and End keep
	/// this same index order.
	/// </summary>
	private int[] m_Data = new int[7];
	/// <summary>
	/// Ranges 0..8: rows 0-6 edit m_Data entries, row 7 opens the reset-settings prompt and row 8
	/// opens the clear-all-data prompt.
	/// </summary>
	private int m_Cursor;
	private int m_YesNoCursor;
	/// <summary>
	/// Holds the BGM value from before a change, so music can be restarted when the volume rises
	/// from 0.
	/// </summary>
	private static int data_old;
	private enum VolumeType {
		BGM,
		SE,
		VOICE
	}

	public GUIStyle Style;
	public Texture Bg;
	public Texture Cursor;
	public Texture[] SelectOn;
	public Texture[] SelectOff;
	public Texture Bar;
	public Texture Point;
	public Texture[] DataOn;
	public Texture[] DataOff;
	public Texture[] Window;
	private Texture2D m_BgTexture;
	
	private float baseWidth = 960;
	private float baseHeight = 544;

	//-----------------------------------------------------.
	//	開始
	//-----------------------------------------------------.
	private void Start () {
		Sys = FindObjectOfType(typeof(Main)) as Main;

		// A 1x1 white texture that OnGUI tints through GUI.color to dim the screen behind the
		// prompt.
		m_BgTexture = new Texture2D(1,1,TextureFormat.ARGB32, false);
		m_BgTexture.SetPixel(0,0,Color.white);
		m_BgTexture.Apply();

		// Must come after Sys is found, since it reads Sys.Wk.Sw.
		SetData();
		
		// ＢＧＭ
		Sys.Snd.PlayBgm(SoundMan.STRM_BGM03_MENU);
	}
	//-----------------------------------------------------.
	//	終了
	//-----------------------------------------------------.
	private void End() {
		// ＢＧＭ
		Sys.Snd.StopBgm();

		// The byte casts cannot lose data, because every entry stays within 0..100.
		Sys.Wk.Sw.BgmVolume = (byte)m_Data[(int)VolumeType.BGM];
		Sys.Wk.Sw.SeVolume = (byte)m_Data[(int)VolumeType.SE];
		Sys.Wk.Sw.VoiceVolume = (byte)m_Data[(int)VolumeType.VOICE];
		Sys.Wk.Sw.MessageSpeed = (byte)m_Data[3];
		Sys.Wk.Sw.BattleAnime = (byte)m_Data[4];
		Sys.Wk.Sw.BattleEffect = (byte)m_Data[5];
		Sys.Wk.Sw.BattleSpeed = (byte)m_Data[6];
		Sys.Wk.SetGameFlow(Work.GAME_FLOW.SAVE_O);
		Sys.SetGameFlow((int)Main.FLOW.MAIN_MENU);
	}
	
	//-----------------------------------------------------.
	//	毎フレーム
	//-----------------------------------------------------.
	private void Update () {
		int snd;
		int i;

		switch(m_Flow) {
		case Flow.INIT:
			m_Fade.SetFadeIn();
			m_Flow = Flow.FADE_IN;
			break;

		case Flow.FADE_IN :
			if(m_Fade.CheckEnd()) {
				m_Flow = Flow.LOOP;
			}
			break;

		case Flow.LOOP:
			// 0 means nothing changed, 1 means the cursor moved and 2 means a value changed.
			// Left/right is checked after up/down, so a value change in the same frame overrides a
			// move.
			snd = 0;	
			// 上キー
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.UP) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.UP)) {
				if(m_Cursor != 0) {
					m_Cursor--;
					snd = 1;
				}
			}
			// 下キー
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.DOWN) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.DOWN)) {
				if(m_Cursor != 8) {
					m_Cursor++;
					snd = 1;
				}
			}
			// 右左キー
			if((m_Cursor < 7)) {
				data_old = m_Data[m_Cursor];
				// Upper bound for the current row: 100 for volumes and 1 for the rest. For
				// example, message speed can go 0 to 1, and a BGM value already at 100 ignores
				// Right.
				i = m_Cursor < 3 ? 100 : 1;
				if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.LEFT) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.LEFT)) {
					if(m_Data[m_Cursor] != 0) {
						m_Data[m_Cursor]--;
						snd = 2;
					}
				}
				if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.RIGHT) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.RIGHT)) {
					if(m_Data[m_Cursor] != i) {
						m_Data[m_Cursor]++;
						snd = 2;
					}
				}
			}
			if(snd != 0) {
				if(snd == 1) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02);
				} else {
					switch(m_Cursor) {
					case 0:
						SetVolume(VolumeType.BGM, m_Data[m_Cursor]);
						// Going from 0 to 1 switches BGM back on in SetVolume, so the menu track
						// has to be started again.
						if(data_old == 0) {
							Sys.Snd.PlayBgm(SoundMan.STRM_BGM03_MENU);
						}
						break;
					case 1:
						SetVolume(VolumeType.SE, m_Data[m_Cursor]);
						Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02);
						break;
					case 2:
						SetVolume(VolumeType.VOICE, m_Data[m_Cursor]);
						Sys.Snd.PlayVoice(SoundMan.CRI_RAISICUESHEET_CRT_KOT);
						break;
					default:
						Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02);
						break;
					}
				}
			}
			// はい
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A) && (m_Cursor >= 7)) {
				Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI);
				// Cursor 7 maps to YESNO1 and 8 to YESNO2. The yes/no cursor starts on 1, the
				// right-hand "いいえ" option, so pressing A without moving returns to the loop
				// unchanged.
				m_Flow = m_Cursor == 7 ? Flow.YESNO1 : Flow.YESNO2;
				m_YesNoCursor = 1;
			// 戻る
			} else if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
				m_Fade.SetFadeOut();
				m_Flow = Flow.FADE_OUT;
			}
			break;

		case Flow.YESNO1:
		case Flow.YESNO2:
			snd = 0;
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.LEFT) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.LEFT)) {
				if (m_YesNoCursor != 0) {
					snd = 1;
				}
			}
			if(Sys.Pad.IsRepeat((uint)PadInfo.BUTTON.RIGHT) || Sys.Pad.IsStickRepeat((int)PadInfo.STICK.RIGHT)) {
				if (m_YesNoCursor == 0) {
					snd = 1;
				}
			}
			if(snd != 0) {
				Sys.Snd.PlaySe(SoundMan.WSD_SE06_MESSAGE02);
				// Left only fires from 1 and Right only from 0, so the XOR always moves toward the
				// pressed side.
				m_YesNoCursor ^= 1;
			}
			if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A) || Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
				if(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) {
					Sys.Snd.PlaySe(SoundMan.WSD_SE02_KETTEI);
					if(m_YesNoCursor == 0) {
						// Captures the BGM volume before the reset, so the menu music restarts
						// below if it was muted.
						data_old = Sys.Wk.Sw.BgmVolume;
						if (m_Flow == Flow.YESNO1) {
							// 初期設定に戻す
							Sys.Wk.Sw.BgmVolume = (int)Work.DEFAULT.BGM_VOLUME;
							Sys.Wk.Sw.SeVolume = (int)Work.DEFAULT.SE_VOLUME;
							Sys.Wk.Sw.VoiceVolume = (int)Work.DEFAULT.VOICE_VOLUME;
							Sys.Wk.Sw.MessageSpeed = (int)Work.MESSAGE_SPEED.NORMAL;
							Sys.Wk.Sw.BattleAnime = (int)Work.DEFAULT.BATTLE_ANIME;
							Sys.Wk.Sw.BattleEffect = (int)Work.DEFAULT.BATTLE_EFFECT;
							Sys.Wk.Sw.BattleSpeed = 0;
						} else {
							// 全データを初期化します。よろしいですか？
							Sys.Wk.InitSaveWork();
						}
						SetVolume(VolumeType.BGM, Sys.Wk.Sw.BgmVolume);
						SetVolume(VolumeType.SE, Sys.Wk.Sw.SeVolume);
						SetVolume(VolumeType.VOICE, Sys.Wk.Sw.VoiceVolume);
						if(data_old == 0) {
							Sys.Snd.PlayBgm(SoundMan.STRM_BGM03_MENU);
						}
						// Reloads m_Data from the new values so the bars and options shown match
						// the reset.
						SetData();
						// The clear-all path saves and waits in SAVE; the break skips the return
						// to LOOP below.
						if (m_Flow == Flow.YESNO2) {
							Sys.Wk.SaveData();
							m_Flow = Flow.SAVE;
							break;
						}
					}
				}else {
					Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL);
				}
				m_Flow = Flow.LOOP;
			}
			break;

		case Flow.SAVE:
			// Polls each frame until the save reports WAIT, then input resumes.
			if(Sys.Wk.GetSaveStatus() ==  (int)Work.SAVE_STATUS.WAIT) {
				m_Flow = Flow.LOOP;
			}
				break;

		case Flow.FADE_OUT:
			if(m_Fade.CheckEnd()) {
				End();
				m_Flow = Flow.END;
			}
			break;
		}
	}

	private void SetData() {
		m_Data[(int)VolumeType.BGM] = Sys.Wk.Sw.BgmVolume;
		m_Data[(int)VolumeType.SE] = Sys.Wk.Sw.SeVolume;
		m_Data[(int)VolumeType.VOICE] = Sys.Wk.Sw.VoiceVolume;
		m_Data[3] = Sys.Wk.Sw.MessageSpeed;
		m_Data[4] = Sys.Wk.Sw.BattleAnime;
		m_Data[5] = Sys.Wk.Sw.BattleEffect;
		m_Data[6] = Sys.Wk.Sw.BattleSpeed;
	}

	private void SetVolume(VolumeType type, int volume) {
		// Maps 0..100 onto 0.0..1.0; for example, 50 gives 0.5. Zero also turns the channel off.
		float volf = 0.01f*volume;
		switch(type) {
		case VolumeType.BGM:
			if (volume == 0) {
				Sys.Snd.OffBgm();			
			} else {
				Sys.Snd.OnBgm();			
			}
			Sys.Snd.SetVolumeBgm(volf);
			break;
		case VolumeType.SE:
			if (volume == 0) {
				Sys.Snd.OffSe();
			} else {
				Sys.Snd.OnSe();			
			}
			Sys.Snd.SetVolumeSe(volf);
			break;
		case VolumeType.VOICE:
			if (volume == 0) {
				Sys.Snd.OffVoice();
			} else {
				Sys.Snd.OnVoice();
			}
			Sys.Snd.SetVolumeVoice(volf);
			break;
		}
		
	}
	//-----------------------------------------------------.
	//	描画
	//-----------------------------------------------------.
	void OnGUI () {
		// Scales the fixed layout to the window; for example, a 1920x1088 screen gives a factor of
		// 2 on both axes.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width/baseWidth, Screen.height/baseHeight, 1f));

		GUI.DrawTexture(new Rect(0,0, baseWidth, baseHeight), Bg);
		// Rows are 50 units tall starting at y=7, so cursor 8 sits at y=407.
		GUI.DrawTexture(new Rect(282,7+50*m_Cursor, 441, 50), Cursor);
		
		for(int i=0; i<9; i++) {
			if(i == m_Cursor) {
				GUI.DrawTexture(new Rect(282,7+50*i, 252, 50), SelectOn[i]);
			} else {
				GUI.DrawTexture(new Rect(282,7+50*i, 252, 50), SelectOff[i]);
			}
			switch(i) {
			case 0: case 1: case 2:	
				GUI.DrawTexture(new Rect(537,7+50*i, 183, 50), Bar);
				// The knob moves 168 units across the bar, using integer division; for example,
				// volume 50 gives x = 535 + 84 = 619.
				GUI.DrawTexture(new Rect(535+168*m_Data[i]/100,25+50*i, 16, 16), Point);
				break;
			case 3: case 6:
				if(i == m_Cursor) {
					// Rows 3 and 6 both use DataOn/DataOff entries 0-1, while rows 4 and 5 use
					// entries 2-3 through the offset below.
					GUI.DrawTexture(new Rect(537,7+50*i, 183, 50), DataOn[m_Data[i]]);
				} else {
					GUI.DrawTexture(new Rect(537,7+50*i, 183, 50), DataOff[m_Data[i]]);
				}
				break;
			case 4: case 5: 
				if(i == m_Cursor) {
					GUI.DrawTexture(new Rect(537,7+50*i, 183, 50), DataOn[2+m_Data[i]]);
				} else {
					GUI.DrawTexture(new Rect(537,7+50*i, 183, 50), DataOff[2+m_Data[i]]);
				}
				break;
			}
		}
		if((m_Flow == Flow.YESNO1) || (m_Flow == Flow.YESNO2)) {

			// Draws the white 1x1 texture at half-alpha black to darken everything drawn so far.
			GUI.color = new Color(0f, 0f, 0f, 0.5f);
			GUI.DrawTexture(new Rect(0,0, baseWidth, baseHeight), m_BgTexture);

			GUI.color = new Color(1f, 1f, 1f, 1f);
			GUI.DrawTexture(new Rect(255, 230, 449, 84), Window[0]);
			GUI.DrawTexture(new Rect(283+180*m_YesNoCursor, 274, 215, 23), Window[1]);
			Style.fontSize = 18;
			Style.normal.textColor = Color.white;
			Style.alignment = TextAnchor.UpperCenter;

			if(m_Flow == Flow.YESNO1) {
				GUI.Label(new Rect(0, 240, 960, 24), "初期設定に戻しますか？", Style);
			} else {
				GUI.Label(new Rect(0, 240, 960, 24), "すべてのデータを初期化します。よろしいですか？", Style);
			}
			Style.alignment = TextAnchor.UpperLeft;
			// The selected option's text is black and the other is white, so the highlight bar
			// drawn at 283+180*m_YesNoCursor shows which one is chosen.
			if(m_YesNoCursor == 0) {
				Style.normal.textColor = Color.black;
			} else {
				Style.normal.textColor = Color.white;
			}
			GUI.Label(new Rect(368, 276, 36, 18), "はい", Style);
			if(m_YesNoCursor == 1) {
				Style.normal.textColor = Color.black;
			} else {
				Style.normal.textColor = Color.white;
			}
			GUI.Label(new Rect(546, 276, 54, 18), "いいえ", Style);
		}
		// Runs last so the fade covers the whole screen, prompt included.
		m_Fade.Exec();
	}
}
