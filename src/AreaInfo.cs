/*
 * Holds a flat 30 by 30 int grid, every cell starting at zero.
 */
using UnityEngine;

public class AreaInfo {
	public int[]	area;
	public AreaInfo() {
		area		= new int[30 * 30];
	}
}
