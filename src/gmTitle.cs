using UnityEngine;



public class gmTitle : MonoBehaviour
{


	// Processing Flow.
	enum Flow
	{
		INIT,
		FADE_IN,
		LOOP,
		FADE_OUT,
		END,
	};
	// Managed process Flow.
	private Flow m_Flow;
	// The objects to be managed.
	private Main Sys;				// system.
	private gmFade m_Fade = new gmFade();		// Fade.


	// Texture to be managed.
	public Texture Bg;			// Background.


	// Base display size.
	private float baseWidth = 960.0f;	// For Width.
	private float baseHeight = 544.0f;	// For Height.



	//====================
	//
	//	Basic function.
	//
	//====================
	//--------------------
	//	
	//	Initialization.
	//
	//--------------------
	private void Start()
	{
		Sys = FindObjectOfType( typeof(Main) ) as Main;

		// To do the game flow.
		Sys.Wk.SetGameFlow( Work.GAME_FLOW.TITLE );

		// The theme loops until End stops it; the title never stops it anywhere else.
		Sys.Snd.PlayBgm( SoundMan.STRM_BGM01_THEME_SHOKU, true );
	}


	//--------------------
	//	
	//	End.
	//
	//--------------------
	private void End()
	{
		Sys.Snd.StopBgm();

		// To do the game flow.
		Sys.Wk.SetGameFlow( Work.GAME_FLOW.MAIN_MENU );
		// To switch the Scene.
		Sys.SetGameFlow((int)Main.FLOW.MAIN_MENU);
	}


	//--------------------
	//	
	//	Update.
	//
	//--------------------
	private void Update()
	{
		// m_Flow starts at INIT because it is the enum's first value, so the first frame begins
		// the fade-in. END has no case, so once reached nothing more runs.
		switch( m_Flow ) {
		case Flow.INIT:
			m_Fade.SetFadeIn();

			// shift.
			m_Flow = Flow.FADE_IN;

			break;


		case Flow.FADE_IN:
			// Input is ignored until the fade-in finishes, so a press during it is not read.
			if( m_Fade.CheckEnd() == true ) {
				// shift.
				m_Flow = Flow.LOOP;
			}
		
			break;


		case Flow.LOOP:
			// Process when key is pressed.
			if( (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) ||
				(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) ||
					(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.X)) ||
					(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.Y)) ||
					(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.L)) ||
					(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.R)) ||
					(Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.START)) ) {
				// SE reproduction.
				Sys.Snd.PlaySe( SoundMan.WSD_SE01_START, false );

				// To start the fade out.
				m_Fade.SetFadeOut();

				// shift.
				m_Flow = Flow.FADE_OUT;
			}

			break;


		case Flow.FADE_OUT:
			// End runs once, because the flow leaves FADE_OUT on the same frame.
			if( m_Fade.CheckEnd() == true ) {
				// End.
				End();
			
				// shift.
				m_Flow = Flow.END;
			}
		
			break;

		}
	}


	//--------------------
	//	
	//	GUI drawing.
	//
	//--------------------
	void OnGUI()
	{
		// Matrix of GUI(Setting the resolution).
		GUI.matrix = Matrix4x4.TRS(	Vector3.zero, Quaternion.identity, new Vector3( Screen.width/baseWidth, Screen.height/baseHeight, 1.0f ));


		// Title display.
		GUI.DrawTexture( new Rect( 0, 0, baseWidth, baseHeight ), Bg );


		// Fade display.
		m_Fade.Exec();
	}
}
