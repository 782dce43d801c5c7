/*
 * Sets up and drives a test battle view. At start it builds a unit list and hands it, with a field
 * size of 20 pieces, to Battle3D. Each frame it reads the pad to spawn units, start music and move
 * a cursor position, which it sends to Battle3D for both the cursor and the camera. Each direction
 * changes both field axes at once, so a held direction steps diagonally in field space by one unit
 * per frame. The position stays clamped to 0 through FieldSize*16-1.
 */
using UnityEngine;

public class GameMain : MonoBehaviour
{
	private void Start()
	{
		Sys = (Main)FindObjectOfType(typeof(Main));
		B3D = (Battle3D)FindObjectOfType(typeof(Battle3D));
		// Seven units sit on pieces 0 to 6 of row 0. Entry 7 holds number -1 at piece 0, and every
		// later slot of the 512-entry array stays null.
		UnitInfo[0] = new UnitSet3D(56, PieceToField(0f), PieceToField(0f), 3, false, 0);
		UnitInfo[1] = new UnitSet3D(9, PieceToField(1f), PieceToField(0f), 3, false, 0);
		UnitInfo[2] = new UnitSet3D(17, PieceToField(2f), PieceToField(0f), 3, false, 0);
		UnitInfo[3] = new UnitSet3D(25, PieceToField(3f), PieceToField(0f), 3, false, 0);
		UnitInfo[4] = new UnitSet3D(35, PieceToField(4f), PieceToField(0f), 3, false, 0);
		UnitInfo[5] = new UnitSet3D(81, PieceToField(5f), PieceToField(0f), 3, false, 0);
		UnitInfo[6] = new UnitSet3D(46, PieceToField(6f), PieceToField(0f), 3, false, 0);
		UnitInfo[7] = new UnitSet3D(-1, PieceToField(0f), PieceToField(0f), 0, false, 0);
		B3D.InitMapInfo(3, FieldSize, UnitInfo);
	}

	private void Update()
	{
		if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A))
		{
			// Each A trigger spawns seven more units across pieces 0 to 6 of row 0, numbered 97 to
			// 104 without 103, all with 3 as the last argument.
			B3D.CreateUnit(97, PieceToField(0f), PieceToField(0f), 0, false, 3);
			B3D.CreateUnit(98, PieceToField(1f), PieceToField(0f), 0, false, 3);
			B3D.CreateUnit(99, PieceToField(2f), PieceToField(0f), 0, false, 3);
			B3D.CreateUnit(100, PieceToField(3f), PieceToField(0f), 0, false, 3);
			B3D.CreateUnit(101, PieceToField(4f), PieceToField(0f), 0, false, 3);
			B3D.CreateUnit(102, PieceToField(5f), PieceToField(0f), 0, false, 3);
			B3D.CreateUnit(104, PieceToField(6f), PieceToField(0f), 0, false, 3);
		}

		if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B))
		{
			Sys.Snd.PlayBgm(SoundMan.STRM_BGM01_THEME_SHOKU, true);
		}

		if (Sys.Pad.IsHold((uint)PadInfo.BUTTON.UP))
		{
			CurY -= 1f;
			if (CurY < 0f)
			{
				CurY = 0f;
			}

			CurX -= 1f;
			if (CurX < 0f)
			{
				CurX = 0f;
			}
		}

		if (Sys.Pad.IsHold((uint)PadInfo.BUTTON.RIGHT))
		{
			CurY -= 1f;
			if (CurY < 0f)
			{
				CurY = 0f;
			}

			CurX += 1f;
			// With FieldSize 20 the upper bound is 20*16-1 = 319, the last field unit of piece 19.
			if (CurX > FieldSize * 16f - 1f)
			{
				CurX = FieldSize * 16f - 1f;
			}
		}

		if (Sys.Pad.IsHold((uint)PadInfo.BUTTON.DOWN))
		{
			CurY += 1f;
			if (CurY > FieldSize * 16f - 1f)
			{
				CurY = FieldSize * 16f - 1f;
			}

			CurX += 1f;
			if (CurX > FieldSize * 16f - 1f)
			{
				CurX = FieldSize * 16f - 1f;
			}
		}

		if (Sys.Pad.IsHold((uint)PadInfo.BUTTON.LEFT))
		{
			CurY += 1f;
			if (CurY > FieldSize * 16f - 1f)
			{
				CurY = FieldSize * 16f - 1f;
			}

			CurX -= 1f;
			if (CurX < 0f)
			{
				CurX = 0f;
			}
		}

		// The same position is sent every frame even without input, always with a frame value of
		// 1.
		B3D.SetCursorPosition(CurX, CurY, 1f);
		B3D.SetCameraPosition(CurX, CurY, 1f);
	}

	public float PieceToField(float p)
	{
		return p * 16f + 8f;
	}

	private Battle3D B3D;

	private int FieldSize = 20;

	private float CurX;

	private float CurY;

	private Main Sys;

	private UnitSet3D[] UnitInfo = new UnitSet3D[512];
}
