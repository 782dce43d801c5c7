/*
 * Places two markers over the map from one field position: a bobbing cursor at the exact position,
 * and a square snapped to the centre of the piece that contains it. Field coordinates use 16 units
 * per piece, with piece centres at 8 + 16n. Each frame both markers go through the Map's
 * field-to-world conversion and map offset, and the Battle3D hide flags show or hide them. Start
 * must run before Update, because Update uses the objects it looks up.
 */
using UnityEngine;

public class Cursor : MonoBehaviour
{
	public void SetCursorPosition(float fx, float fy, float frm = 1f)
	{
		FieldPos.x = fx;
		FieldPos.y = fy;
		CurPosFrm = frm;
	}

	public void MoveCursorPosition(float fx, float fy, float frm = 1f)
	{
		SetCursorPosition(fx, fy, frm);
	}

	public void Init()
	{
		PiecePos.x = 0f;
		PiecePos.y = 0f;
		FieldPos.x = PieceToField(PiecePos.x);
		FieldPos.y = PieceToField(PiecePos.y);
	}

	/// <summary>
	/// Gives the centre of piece p in field units, so piece 2 maps to 40.
	/// </summary>
	public float PieceToField(float p)
	{
		return p * 16f + 8f;
	}

	private void Start()
	{
		B3D = (Battle3D)FindObjectOfType(typeof(Battle3D));
		MapObj = (Map)FindObjectOfType(typeof(Map));
		CurObj = GameObject.Find("map_cursor");
		CurRen = CurObj.GetComponent<Renderer>();
		SqrObj = GameObject.Find("map_cursor_square");
		SqrRen = SqrObj.GetComponent<Renderer>();
	}

	private void Update()
	{
		if (B3D.HideCur || B3D.Hide3D)
		{
			CurRen.enabled = false;
		}
		else
		{
			CurRen.enabled = true;
			MapObj.ConvertFieldPos2WorldPos(ref WorldPosCur, FieldPos.x, FieldPos.y);
			MapObj.CalcUnitWorldPos(ref WorldPosCur);
			// The cursor bobs between 0 and 2 units above the base height, using |sin(t*5)*2|
			// where t is the seconds accumulated in CurAnimY.
			WorldPosCur.y =
				WorldPosCur.y + (Battle3D.AdjustPosY + Mathf.Abs(Mathf.Sin(CurAnimY * 5f) * 2f));
			CurAnimY += Time.deltaTime;
			CurObj.transform.position = WorldPosCur;
		}

		if (B3D.HideSqr || B3D.Hide3D)
		{
			SqrRen.enabled = false;
		}
		else
		{
			// Flooring FieldPos/16 finds the piece index, so a field x of 37 becomes piece 2 and
			// the square sits at 40.
			MapObj.ConvertFieldPos2WorldPos(ref WorldPosSqr, PieceToField(Mathf.Floor(FieldPos.x / 16f)),
				PieceToField(Mathf.Floor(FieldPos.y / 16f)));
			MapObj.CalcUnitWorldPos(ref WorldPosSqr);
			WorldPosSqr.y = WorldPosSqr.y + Battle3D.AdjustPosY;
			SqrObj.transform.position = WorldPosSqr;
			SqrObj.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
			SqrRen.enabled = true;
		}
	}

	private void Debug()
	{
		FieldPos.x = MapObj.PieceToField(PiecePos.x);
		FieldPos.y = MapObj.PieceToField(PiecePos.y);
	}

	private Battle3D B3D;

	private Map MapObj;

	private GameObject CurObj;

	private GameObject SqrObj;

	private Renderer CurRen;

	private Renderer SqrRen;

	public Vector2 FieldPos;

	public Vector3 WorldPosCur;

	public Vector3 WorldPosSqr;

	public float CurPosFrm;

	public float CurAnimY;

	public Vector2 PiecePos;
}
