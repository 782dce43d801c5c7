/*
 * Holds one map's state, which is a stage number, a fixed 30 by 30 grid of integer cell values and
 * a width and height. Beside it sit static tables that every instance shares. As a partial class
 * with only an empty constructor shown, these fields carry no behaviour of their own.
 */
using UnityEngine;


public partial class slgMap {

	public slgMap() {
	}


	public int		  m_Stage;
	
	/// <summary>
	/// The grid is always allocated at 30 by 30, whatever m_SizeX and m_SizeY hold, so valid
	/// indices run 0 to 29 on each axis and anything outside raises IndexOutOfRangeException.
	/// </summary>
	public int[,] m_Attr = new int[30,30];
	/// <summary>
	/// Both sizes start at 0 and are never checked against the grid's 30 limit.
	/// </summary>
	public int		  m_SizeX;
	public int    m_SizeY;


	/// <summary>
	/// These static tables have no initializer, so each stays null until assigned, and one
	/// assignment is seen by every slgMap instance.
	/// </summary>
	static private int[,]	SizeData;

	static private int[,]	Attr1;
	static private int[,]	Attr2;
	static private int[,]	Attr3;
	static private int[,]	Attr4;
	static private int[,]	Attr5;
	static private int[,]	Attr6;
	static private int[,]	Attr7;
	static private int[,]	Attr8;
	static private int[,]	Attr9;
	static private int[,]	Attr10;
	static private int[,]	Attr11;
	static private int[,]	Attr12;
	static private int[,]	Attr13;
	static private int[,]	Attr14;
	static private int[,]	Attr15;
	static private int[,]	Attr16;
	static private int[,]	Attr17;
	static private int[,]	Attr18;
	static private int[,]	Attr19;
	static private int[,]	Attr20;
	static private int[,]	Attr21;
	static private int[,]	Attr22;
	static private int[,]	Attr23;
	static private int[,]	Attr24;
	static private int[,]	Attr25;
	static private int[,]	Attr26;
	static private int[,]	Attr27;
	static private int[,]	Attr28;
	static private int[,]	Attr29;
	static private int[,]	Attr30;
	static private int[,]	Attr31;
	static private int[,]	Attr32;
	static private int[,]	Attr33;
	static private int[,]	Attr34;
	static private int[,]	Attr35;
	static private int[,]	Attr36;
	static private int[,]	Attr37;
	static private int[,]	Attr38;
	static private int[,]	Attr39;
	static private int[,]	Attr40;
	static private int[,]	Attr41;
	static private int[,]	Attr42;
	static private int[,]	Attr43;
	static private int[,]	Attr44;
	static private int[,]	Attr45;
	static private int[,]	Attr46;
	static private int[,]	Attr47;
	static private int[,]	Attr48;
	static private int[,]	Attr49;
  static private int[,]	Attr50;
	static private int[,]	Attr51;
	static private int[,]	Attr52;
	static private int[,]	Attr53;
	static private int[,]	Attr54;
	static private int[,]	Attr55;
	static private int[,]	Attr56;
	static private int[,]	Attr57;
	static private int[,]	Attr58;
	static private int[,]	Attr59;
	static private int[,]	Attr60;
	static private int[,]	Attr61;
	static private int[,]	Attr62;
	static private int[,]	Attr63;
	static private int[,]	Attr64;
	static private int[,]	Attr65;
	static private int[,]	Attr66;
	static private int[,]	Attr67;
	static private int[,]	Attr68;
  static private int[,]	Attr69;
  static private int[,]	Attr70;
	static private int[,]	Attr71;

	/// <summary>
	/// These two are one-dimensional, unlike the two-dimensional tables above them.
	/// </summary>
	static private bool[]   AttrMove;
	static private int[]	  AttrMoveRate;


	static private slgUnit.Type[,]	Unit;


	/// <summary>
	/// UnitMove and UnitAttackArea are public static, so any code can read or replace them, while
	/// the other tables stay private to the class.
	/// </summary>
	public static int[,]				UnitMove;
	static private int[,]				UnitMoveRate;
	static private string[,]		UnitMoveDir;

	static private bool[,]			UnitAttack;
	public static int[,]				UnitAttackArea;

	/// <summary>
	/// These tables, and the ones that follow through UnitParamAttr2, take three indices, not two.
	/// </summary>
	static private int[,,]			UnitAttackAttr1;
	static private int[,,]			UnitAttackAttr2;
	static private int[,,]			UnitAttackAttr3;
	static private int[,,]			UnitAttackAttr4;
	static private int[,,]			UnitAttackAttr5;
	static private int[,,]			UnitAttackAttr6;
  
  static private int[,,]			UnitCriticalUp;
  static private int[,,]			UnitAttackUp;
  static private int[,,]			UnitDefenseUp;
  static private int[,,]			UnitDefenseDown;
  
	static private int[,,]			UnitParamAttr1;
	static private int[,,]			UnitParamAttr2;

	/// <summary>
	/// This is the only float table here.
	/// </summary>
	static private float[]			AttrDefense;
	
	
	static private bool[,]			Fire;

}
