/*
 * Describes one unit to place on the field by character, field position, direction, hidden flag
 * and type, with Id left null by the constructor.
 */
using UnityEngine;

public class UnitSet3D {

	public int		Chr;
	public Vector2	FieldPos;
	public int		Dir;
	public bool		Hide;
	public int		Type;
	public Unit		Id;
	public UnitSet3D(int chr, float fx, float fy, int dir, bool hide, int type) {
		Chr				= chr;
		FieldPos.x		= fx;
		FieldPos.y		= fy;
		Dir				= dir;
		Hide			= hide;
		Type			= type;
		Id				= null;
	}
}
