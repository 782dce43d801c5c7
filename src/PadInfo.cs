//-----------------------------------------------
//|　　ゲームパッド入力判定　			　　|
//-----------------------------------------------
using UnityEngine;

/// <summary>
/// Turns Unity input into bit masks for held, newly pressed and auto-repeating buttons, sampled at
/// a fixed 60 Hz step by Server. Stick repeat is kept as separate per-direction flags. Every query
/// returns the state captured at the last step.
/// </summary>
public class PadInfo {

	/// <summary>
	/// The repeat arrays come from field initialisers, which run before this body, so the reset
	/// loops can index them.
	/// </summary>
	public PadInfo()
	{
		InitPadRepeat();
		InitStickRepeat();
	}

    public enum BUTTON
    {
        A = 1 << 0,
        B = 1 << 1,
        X = 1 << 2,
        Y = 1 << 3,
        R = 1 << 4,
        L = 1 << 5,
        UP = 1 << 8,
        DOWN = 1 << 9,
        RIGHT = 1 << 10,
        LEFT = 1 << 11,
        SELECT = 1 << 12,
        START = 1 << 13,
        ANY = (A | B | X | Y | R | L)
    }

    /// <summary>
    /// Indexes RepCnt and RepNum. The order must match keytbl in CheckRepeatKey.
    /// </summary>
    public enum BUTTON_IDX
    {
        A,
        B,
        X,
        Y,
        R,
        L,
        UP,
        DOWN,
        RIGHT,
        LEFT,
        MAX,
    }

	public enum STICK
	{
		UP,
		DOWN,
		RIGHT,
		LEFT,
		MAX
	}
	//--------------------------------------------
	uint PadRep;    //リピート
	public uint GetPadHold() { return PadHold; }
	public uint GetPadTrigger() { return PadTrigger; }
	public uint GetPadRepeat() { return PadRep; }

	//--------------------------------------------
	//---　パッドリピート情報初期化
	//--------------------------------------------
	public void InitPadRepeat()
	{
		for(int i = 0; i < (int)BUTTON_IDX.MAX; i++ )
		{
			// A counter of 1 makes the first held step fire at once, because 1 - 1 = 0.
			RepCnt[i] = 1.0f;
			RepNum[i] = 0.0f;
		}
	}
//--------------------------------------------
//---　スティックリピート情報初期化
//--------------------------------------------
	public void InitStickRepeat()
	{
		for(int i = 0; i < (int)STICK.MAX; i++ )
		{
			StickRep[i] = false;
			StickCnt[i] = 1.0f;
			StickNum[i] = 0;
		}
	}
//--------------------------------------------
//---　今、トリガー情報がbtn成立しているかどうかを判定
//--------------------------------------------
	public bool IsTrigger( uint btn )
	{
		// Any overlap counts, so a combined mask such as ANY is true when at least one of its
		// buttons was just pressed.
		if((PadTrigger & btn) != 0)
		{
			return true;
		}

		return false;
	}
	//--------------------------------------------
	//---　今、ホールド情報がbtn成立しているかどうかを判定
	//--------------------------------------------
	public bool IsHold( uint btn )
	{
		if((PadHold & btn) != 0)
		{
			return true;
		}

		return false;
	}
	//--------------------------------------------
	//---　今、リピート情報がbtn成立しているかどうかを判定
	//--------------------------------------------
	public bool IsRepeat( uint btn )
	{
		if((PadRep & btn) != 0)
		{
			return true;
		}

		return false;
	}
//--------------------------------------------
//---　ボタン押しっぱなしを計測
//--------------------------------------------
	public void CheckRepeatKey()
	{
		int		i;
		uint[]	keytbl = {(uint)BUTTON.A,(uint)BUTTON.B,(uint)BUTTON.X,(uint)BUTTON.Y,
							  (uint)BUTTON.R,(uint)BUTTON.L,(uint)BUTTON.UP,(uint)BUTTON.DOWN,
							  (uint)BUTTON.RIGHT,(uint)BUTTON.LEFT};

		// PadRep is rebuilt from zero on each step, so a repeat bit is set only on the steps where
		// its countdown reaches zero.
		for(i = 0, PadRep = 0; i < (int)BUTTON_IDX.MAX; i++)
		{
			if(IsHold(keytbl[i]))
			{
				RepCnt[i]--;
				if(RepCnt[i] <= 0)
				{
					// Trace for a held button, in steps: it fires on step 1 and loads 12, fires
					// next on step 13, then every 4 steps. Once the fire count reaches 30 the gap
					// is 2, and from 60 on it fires on every step.
					if(RepNum[i] == 0)
					{
						RepCnt[i] = RepStartTime;
						RepNum[i]++;
					}
					else
					{
						RepNum[i]++;
						if(RepNum[i] < RepFastCnt) { RepCnt[i] = RepTime; }
						else if(RepNum[i] < RepFastCnt2) { RepCnt[i] = RepTime2; }
						else { RepCnt[i] = RepTime3; }
					}
					PadRep |= keytbl[i];
				}
			}
			else
			{
				RepCnt[i] = 1.0f;
				RepNum[i] = 0.0f;
			}
		}
	}
	//--------------------------------------------
	//---　スティック位置座標
	//--------------------------------------------
	float	AxisX;
	float	AxisY;
	public float GetStickX() { return AxisX; }
	public float GetStickY() { return AxisY; }

//--------------------------------------------
//---　スティック押しっぱなし要求
//--------------------------------------------
	public bool	IsStickRepeat( int stick ) { return StickRep[stick]; }
//--------------------------------------------
//---　スティック押しっぱなし計測
//--------------------------------------------
	public void CheckStick()
	{
		Vector2 stick;

		//十字キー操作したらスティック情報無効
		if(!IsHold((uint)BUTTON.UP) && !IsHold((uint)BUTTON.DOWN) && !IsHold((uint)BUTTON.RIGHT) && !IsHold((uint)BUTTON.LEFT))
		{
			int		i;
			stick = new Vector2(GetStickX(), GetStickY());
		
			for(i = 0; i < (int)STICK.MAX; i++)
			{
				bool	push = false;

				switch(i)
				{
				// Each axis has a dead zone of 0.3. A diagonal past it on both axes sets two
				// directions.
				case (int)STICK.UP:		if(stick.y >= 0.3f) { push = true; } break;
				case (int)STICK.DOWN:	if(stick.y <= -0.3f) { push = true; } break;
				case (int)STICK.RIGHT:	if(stick.x >= 0.3f) { push = true; } break;
				case (int)STICK.LEFT:	if(stick.x <= -0.3f) { push = true; } break;
				}
			
				if(push)
				{
					// Uses the same countdown schedule and timing fields as CheckRepeatKey.
					// StickRep is true only on the step its countdown reaches zero, so
					// IsStickRepeat reads as a pulse.
					StickCnt[i]--;
					if(StickCnt[i] <= 0)
					{
						if(StickNum[i] == 0)
						{
							StickCnt[i] = RepStartTime;
							StickNum[i]++;
						}
						else
						{
							StickNum[i]++;
							if(StickNum[i] < RepFastCnt) { StickCnt[i] = RepTime; }
							else if(StickNum[i] < RepFastCnt2) { StickCnt[i] = RepTime2; }
							else { StickCnt[i] = RepTime3; }
						}
						StickRep[i] = true;
					}
					else
					{
						StickRep[i] = false;
					}
				}
				else
				{
					StickRep[i] = false;
					StickCnt[i] = 1.0f;
					StickNum[i] = 0;
				}
			}
		}
		else
		{
			// After this reset, a stick still held when the d-pad is released fires on its next
			// step.
			InitStickRepeat();
		}
	}

	private uint PadPrev;			//インプット情報更新用ワーク - 前回値
	private uint PadTrigger;		//押されました					- 今回押された値だけ立つ
	private uint PadHold;			//押してます					- 毎回フルで立つ
	/// <summary>
	/// Frame time not yet used up by 60 Hz steps.
	/// </summary>
	public float  PadTime;
	float[]	RepCnt = new float[(int)BUTTON_IDX.MAX];	//リピート計測：カウンタ
	float[]	RepNum = new float[(int)BUTTON_IDX.MAX];	//リピート計測：カウント
	private float RepStartTime     = 12.0f   ;   //初回までの時間
	private float  RepTime    = (4.0f )   ;   //繰り返し間隔１
	float	RepTime2	= (2.0f)    ;   //繰り返し間隔２
	float	RepTime3	= (1.0f)   ;   //繰り返し間隔３
	int		RepFastCnt		= 30   ;	//急加速カウント数１
	int		RepFastCnt2     = 60	;	//急加速カウント数２

	bool[]	StickRep = new bool[(int)STICK.MAX];
	float[]	StickCnt = new float[(int)STICK.MAX];
	int[]	StickNum = new int[(int)STICK.MAX];
	public void Server()
	{
		PadTime += Time.deltaTime;
		// Frames between steps keep the old masks, so IsTrigger stays true across several frames
		// at high frame rates. Only one step runs per call, so below 60 fps the surplus keeps
		// growing and every frame runs a step.
		if(PadTime < 1.0f / 60.0f)
		{
			return;
		}

		PadTime -= 1.0f / 60.0f;
		
		// 更新の直前にシフト
		PadPrev			 = PadHold ;
		PadHold			 = 0 ;
		
	    if( Input.GetButton("Fire1") ) PadHold |= ( uint )BUTTON.A ;
		if( Input.GetButton("Fire2") ) PadHold |= ( uint )BUTTON.B ;
		if( Input.GetButton("Fire3") ) PadHold |= ( uint )BUTTON.X ;
		if( Input.GetButton("Jump") ) PadHold |= ( uint )BUTTON.Y ;
		if( Input.GetButton("L") ) PadHold |= ( uint )BUTTON.L ;
		if( Input.GetButton("R") ) PadHold |= ( uint )BUTTON.R ;
		if( Input.GetButton("SELECT") ) PadHold |= ( uint )BUTTON.SELECT ;
		if( Input.GetButton("START") ) PadHold |= ( uint )BUTTON.START ;
		// The second axis pair drives the d-pad bits, and any nonzero value counts. The first pair
		// feeds the stick values.
		if( Input.GetAxis("Vertical2") > 0 ) PadHold |= (uint)BUTTON.UP ;
		if( Input.GetAxis("Vertical2") < 0 ) PadHold |= (uint)BUTTON.DOWN ;
		if( Input.GetAxis("Horizontal2") < 0 ) PadHold |= (uint)BUTTON.LEFT ;
		if( Input.GetAxis("Horizontal2") > 0 ) PadHold |= (uint)BUTTON.RIGHT ;
		
		// トリガーの計算
		PadTrigger		= ~PadPrev & PadHold ;	// 前回0で今回1だったらON.
		AxisX			= Input.GetAxis("Horizontal");
		AxisY			= Input.GetAxis("Vertical");
		// リピートの計算
		CheckRepeatKey();
		CheckStick();
	}
}
