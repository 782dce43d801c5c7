/*
 * Moves the map model so that a chosen field position sits under the view, and provides the
 * field-to-world conversions used by the cursor and units. SetCameraPosition stores the field
 * position and, for frame values above 1, also a world target. Update then either eases MapPos
 * halfway toward that target each frame while the countdown lasts, or converts the field position
 * directly. The negated MapPos, lowered by Battle3D.AdjustPosY, becomes MapDispPos and the
 * object's position, which other objects read.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
	private void Start()
	{
		B3D = (Battle3D)FindObjectOfType(typeof(Battle3D));
	}

	public void Init(int size)
	{
		MapPiecePos.x = 0f;
		MapPiecePos.y = 0f;
		MapFieldPos.x = PieceToField(MapPiecePos.x);
		MapFieldPos.y = PieceToField(MapPiecePos.y);
		MapFieldSize = size;
	}

	/// <summary>
	/// Turns a field position into a piece index (24 becomes 1), then lays pieces out diagonally. x
	/// follows fy-fx in steps of FIELD_PIECE_X, and z follows fx+fy in steps of FIELD_PIECE_Z,
	/// offset by the field size. For piece (1,0) with size 10, x is -0.779 and z is -4.5+0.45+0.45
	/// = -3.6.
	/// </summary>
	public void ConvertFieldPos2WorldPos(ref Vector3 dst, float fx, float fy)
	{
		fx = (fx - 8f) / 16f;
		fy = (fy - 8f) / 16f;
		dst.x = -(FIELD_ORG_X + fx * FIELD_PIECE_X - fy * FIELD_PIECE_X);
		dst.y = 0f;
		dst.z = FIELD_ORG_Z * MapFieldSize + fx * FIELD_PIECE_Z + fy * FIELD_PIECE_Z + FIELD_PIECE_Z;
	}

	/// <summary>
	/// Same layout, shifted one piece toward the origin on both axes because an extra 16 is
	/// subtracted before dividing.
	/// </summary>
	public void ConvertFieldPos2WorldPosUnit(ref Vector3 dst, float fx, float fy)
	{
		fx = (fx - 8f - 16f) / 16f;
		fy = (fy - 8f - 16f) / 16f;
		dst.x = -(FIELD_ORG_X + fx * FIELD_PIECE_X - fy * FIELD_PIECE_X);
		dst.y = 0f;
		dst.z = FIELD_ORG_Z * MapFieldSize + fx * FIELD_PIECE_Z + fy * FIELD_PIECE_Z + FIELD_PIECE_Z;
	}

	/// <summary>
	/// Expresses a world point relative to the current MapPos, with z shifted by one piece depth,
	/// then flattens y and scales x and z by 0.935.
	/// </summary>
	public void CalcUnitWorldPos(ref Vector3 pos)
	{
		pos.x = pos.x - MapPos.x;
		pos.y = 0f;
		pos.z = pos.z - (MapPos.z - FIELD_PIECE_Z);
		pos.x = pos.x * 0.935f;
		pos.z = pos.z * 0.935f;
	}

	public void SetCameraPosition(float fx, float fy, float frm = 1f)
	{
		if (frm > 1f)
		{
			ConvertFieldPos2WorldPos(ref MapPosTrg, fx, fy);
			MapFieldPos.x = fx;
			MapFieldPos.y = fy;
			// Update counts MapPosFrm down by Time.deltaTime, so the map keeps easing while it
			// stays above one frame's time.
			MapPosFrm = frm * 30f;
		}
		else
		{
			MapFieldPos.x = fx;
			MapFieldPos.y = fy;
			// A zero countdown makes Update snap MapPos to the new field position on the next
			// frame.
			MapPosFrm = 0f;
		}
	}

	public void MoveCameraPosition(float fx, float fy, float frm = 1f)
	{
		SetCameraPosition(MapFieldPos.x + fx, MapFieldPos.y + fy, frm);
	}

	public float PieceToField(float p)
	{
		return p * 16f + 8f;
	}

	/// <summary>
	/// Moves MapPiecePos one piece per call from the raw input axes, within 0 to MapFieldSize-1;
	/// positive vertical input lowers y. It then recentres MapFieldPos on that piece.
	/// </summary>
	private void Debug()
	{
		if (Input.GetAxisRaw("Horizontal") < 0f)
		{
			if (MapPiecePos.x > 0f)
			{
				MapPiecePos.x -= 1f;
			}
		}
		else if (Input.GetAxisRaw("Horizontal") > 0f && MapPiecePos.x < MapFieldSize - 1)
		{
			MapPiecePos.x += 1f;
		}

		if (Input.GetAxisRaw("Vertical") > 0f)
		{
			if (MapPiecePos.y > 0f)
			{
				MapPiecePos.y -= 1f;
			}
		}
		else if (Input.GetAxisRaw("Vertical") < 0f && MapPiecePos.y < MapFieldSize - 1)
		{
			MapPiecePos.y += 1f;
		}

		MapFieldPos.x = PieceToField(MapPiecePos.x);
		MapFieldPos.y = PieceToField(MapPiecePos.y);
	}

	private void Update()
	{
		var mapRenderer = GetComponent<Renderer>();
		if (B3D.HideMap || B3D.Hide3D)
		{
			mapRenderer.enabled = false;
		}
		else
		{
			mapRenderer.enabled = true;
		}

		// Each eased frame covers half the remaining distance to MapPosTrg.
		if (MapPosFrm > Time.deltaTime)
		{
			MapPos.x = MapPos.x + (MapPosTrg.x - MapPos.x) / 2f;
			MapPos.y = MapPos.y + (MapPosTrg.y - MapPos.y) / 2f;
			MapPos.z = MapPos.z + (MapPosTrg.z - MapPos.z) / 2f;
			MapPosFrm -= Time.deltaTime;
			if (MapPosFrm < 0f)
			{
				MapPosFrm = 0f;
			}
		}
		else
		{
			ConvertFieldPos2WorldPos(ref MapPos, MapFieldPos.x, MapFieldPos.y);
		}

		MapDispPos.x = -MapPos.x;
		MapDispPos.y = -MapPos.y - Battle3D.AdjustPosY;
		MapDispPos.z = -MapPos.z;
		transform.position = MapDispPos;
	}

	private const float FIELD_PIECE_Z = 0.45f;

	private const float FIELD_PIECE_X = 0.77941406f;

	public Vector3 MapPos;

	private Battle3D B3D;

	public Vector3 MapDispPos;

	public Vector2 MapFieldPos;

	public Vector3 MapPosTrg;

	public float MapPosFrm;

	public int MapNo;

	public int MapFieldSize = 10;

	public Vector2 MapPiecePos;

	private const float FIELD_ORG_X = 0f;

	private const float FIELD_ORG_Z = -0.45f;
}
