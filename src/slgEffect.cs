/*
 * Moves one map effect, either an arrow flight or a magic projectile, in pixel coordinates on a
 * 16-pixel tile grid. Init places the effect at a tile centre and sets its step size. CheckMove
 * then advances it one step per call and returns false once m_MoveEnd is set. FIRE and NONE have
 * no movement case, so they stay in place.
 */
using UnityEngine;

public class slgEffect
{
	public bool	m_Use;
	
	public enum Type
	{
		FIRE = 0,
		ARROW,
		MAGIC,
		NONE
	}
	public Type		m_Type;
	public int		m_MapX;
	public int		m_MapY;
	public int		m_MoveX;
	public int		m_MoveY;
	public int		m_MoveCount;
	public int		m_MoveRange;
	public enum TypeDir
	{
		U = 0,
		R,
		D,
		L,
		UR,
		DR,
		DL,
		UL
	}
 	public TypeDir m_Dir;		// 0:上／1:右／2:下／3:左
	public bool		m_MoveEnd;
	public float	m_MoveRate;
	
	public Vector2	m_Position;
	public Vector2	m_StartPosition;
	public Vector2	m_EndPosition;
	public Vector3	m_LayoutPosition;
	
	// ｴﾌｪｸﾄの初期化
	public void Init(Type type, int x, int y, TypeDir dir, int speed, int effect, int data1, int data2)
	{
		m_Use		= true;
		m_Type		= type;
		m_MapX		= x;
		m_MapY		= y;
		// Tile centre: tile 3 maps to 8 + 48 = 56.
		m_Position.x = (8 + (16 * m_MapX));
		m_Position.y = (8 + (16 * m_MapY));
		m_Dir		= dir;
		
		switch(type)
		{
		case Type.ARROW:
			m_StartPosition = m_Position;
			m_EndPosition.x = (8 + (16 * data1));
			m_EndPosition.y = (8 + (16 * data2));
			break;
			
		case Type.MAGIC:
			m_MoveRange = data1;
			break;
		}
		
		// Effect 0 steps 16 at a time. Otherwise arrows step speed+1 and magic twice that, so
		// speed 1 gives 2 for an arrow and 4 for magic.
		m_MoveRate = (effect == 0) ? 16 : (((type == Type.ARROW) ? 1 : 2) * (speed + 1));

		m_MoveCount = 0;
		m_MoveEnd = 	false;
	}
	//-----------------------
	public void End()
	{
		m_Use = false;
	}
	//-------------------------
	public bool CheckMove()
	{
		if(m_MoveEnd)
		{
			return false;
		}

		switch(m_Type)
		{
		case Type.ARROW:
			m_MoveCount += (int)m_MoveRate;
			// The sine goes from 1 at count 0 to 0 at count 32. At count 16 it is about 0.707, so
			// the arrow is about 29% of the way from start to end.
			m_Position.x = m_EndPosition.x - (int)(Mathf.Sin((90 + (90 * m_MoveCount/32.0f)) * 3.141592f / 180) * (m_EndPosition.x - m_StartPosition.x));
			m_Position.y = m_EndPosition.y - (int)(Mathf.Sin((90 + (90 * m_MoveCount/32.0f)) * 3.141592f / 180) * (m_EndPosition.y - m_StartPosition.y));
			if(m_MoveCount == 32)
			{
				m_MoveEnd = true;
			}
			break;
			
		case Type.MAGIC:
			switch(m_Dir)
			{
			case TypeDir.U: m_Position.y -= m_MoveRate; break;
			case TypeDir.R: m_Position.x += m_MoveRate; break;
			case TypeDir.D: m_Position.y += m_MoveRate; break;
			case TypeDir.L: m_Position.x -= m_MoveRate; break;
			case TypeDir.UR: m_Position.x += m_MoveRate; m_Position.y -= m_MoveRate; break;
			case TypeDir.DR: m_Position.x += m_MoveRate; m_Position.y += m_MoveRate; break;
   			case TypeDir.DL: m_Position.x -= m_MoveRate; m_Position.y += m_MoveRate; break;
   			case TypeDir.UL: m_Position.x -= m_MoveRate; m_Position.y -= m_MoveRate; break;
			}
			m_MoveCount += (int)m_MoveRate;
			// Each 16 pixels, one tile, uses up one unit of range. At rate 4 that is every 4
			// calls.
			if(m_MoveCount == 16)
			{
				m_MoveCount = 0;
				m_MoveRange--;
				if(m_MoveRange == 0)
				{
					m_MoveEnd = true;
				}
			}

			m_MapX = (int)(m_Position.x/16);
			m_MapY = (int)(m_Position.y/16);
			break;
		}

		return true;
	}
}
