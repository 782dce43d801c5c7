/*
 * Groups an animation number, a time value and a flip value for one unit.
 */
using UnityEngine;

public class UnitAnim3D {

	public int		Anim;
	public float	Time;
	public int		Flip;
	public UnitAnim3D(int anim, float time, int flip) {
		Anim		= anim;
		Time		= time;
		Flip		= flip;
	}
}
