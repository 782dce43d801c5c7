/*
 * Displays one battle object at a field position, in one of three forms that Start picks by ChrNo.
 * The forms are a full unit with picture, state, HP bar and end markers; a five-plane damage
 * number; or a single-renderer effect. Battle3D drives animation through InitUnitAnimation and
 * ControlUnitAnimation. When ControlUnitAnimation returns true or Kill is set, the unit frees its
 * slot in Battle3D and destroys itself. Otherwise each frame updates the visible parts, then
 * converts FieldPos through Map into a world position that Battle3D may adjust before it is
 * applied.
 */
using UnityEngine;

public class Unit : MonoBehaviour
{
	private void Start()
	{
		B3D = (Battle3D)FindObjectOfType(typeof(Battle3D));
		MapObj = (Map)FindObjectOfType(typeof(Map));
		// Each model of this kind must have children with these exact names, since each lookup is
		// dereferenced right away.
		if (ChrNo <= (int)Battle3D.UNIT_MDL.HUNE_M)
		{
			var child = gameObject.transform.FindChild("PiC").gameObject;
			PicRen = child.GetComponent<Renderer>();
			child = gameObject.transform.FindChild("State").gameObject;
			StateRen = child.GetComponent<Renderer>();
			HPBar = gameObject.transform.FindChild("HpBar").gameObject;
			HPRen = HPBar.GetComponent<Renderer>();
			child = gameObject.transform.FindChild("End").gameObject;
			EndRen = child.GetComponent<Renderer>();
		}
		else if (ChrNo == (int)Battle3D.UNIT_MDL.DAMAGE)
		{
			var child = gameObject.transform.FindChild("Plane001").gameObject;
			NumRen[0] = child.GetComponent<Renderer>();
			child = gameObject.transform.FindChild("Plane002").gameObject;
			NumRen[1] = child.GetComponent<Renderer>();
			child = gameObject.transform.FindChild("Plane003").gameObject;
			NumRen[2] = child.GetComponent<Renderer>();
			child = gameObject.transform.FindChild("Plane004").gameObject;
			NumRen[3] = child.GetComponent<Renderer>();
			child = gameObject.transform.FindChild("Plane005").gameObject;
			NumRen[4] = child.GetComponent<Renderer>();
		}
		else
		{
			PicRen = GetComponent<Renderer>();
			StateRen = null;
			HPRen = null;
			EndRen = null;
		}

		// Types 0 and 4 tint blue, 2 and 5 red, 1 and 6 yellow, and any other type white. The tint
		// goes to the HP bar, end marker and damage digits, not to the picture.
		switch (UnitType)
		{
			case 0:
			case 4:
				MatCol = new Color(0.2f, 0.2f, 0.8f, 1f);
				break;
			case 2:
			case 5:
				MatCol = new Color(0.8f, 0.2f, 0.2f, 1f);
				break;
			case 1:
			case 6:
				MatCol = new Color(0.8f, 0.8f, 0.2f, 1f);
				break;
			default:
				MatCol = new Color(1f, 1f, 1f, 1f);
				break;
		}

		// InitUnitAnimation receives the unit only after its renderers and tint are set.
		B3D.InitUnitAnimation(this);
	}

	private void Update()
	{
		if (Kill || B3D.ControlUnitAnimation(this))
		{
			// Returning right after Destroy keeps this frame from touching the renderers or
			// position of a unit being removed.
			B3D.ClearUnitUse(UnitIndex);
			Destroy(gameObject);
			return;
		}

		// The form is detected from which renderers are set: a state renderer means a full unit, a
		// picture alone means an effect, and neither means a damage number.
		if (StateRen != null)
		{
			ControlDispUnit();
		}
		else if (PicRen != null)
		{
			ControlDispEffectUnit();
		}
		else
		{
			ControlDispDamageNumUnit();
		}

		MapObj.ConvertFieldPos2WorldPosUnit(ref WorldPos, FieldPos.x, FieldPos.y);
		MapObj.CalcUnitWorldPos(ref WorldPos);
		WorldPos.y = WorldPos.y + Battle3D.AdjustPosY;
		// Battle3D may change WorldPos here, so the transform is set only afterwards.
		B3D.AdjustUnitPosition(this);
		transform.position = WorldPos;
	}

	private void ControlUnitFlip()
	{
		// A negative texture scale mirrors the picture: 1 flips horizontally, 2 vertically, 3
		// both. Any value outside 0 to 3 keeps the previous scale.
		switch (Flip)
		{
			case 0:
				PicRen.material.mainTextureScale = new Vector2(1f, 1f);
				break;
			case 1:
				PicRen.material.mainTextureScale = new Vector2(-1f, 1f);
				break;
			case 2:
				PicRen.material.mainTextureScale = new Vector2(1f, -1f);
				break;
			case 3:
				PicRen.material.mainTextureScale = new Vector2(-1f, -1f);
				break;
		}
	}

	private void ControlDispUnit()
	{
		if (Hide || B3D.Hide3D)
		{
			PicRen.enabled = false;
			StateRen.enabled = false;
			HPRen.enabled = false;
			EndRen.enabled = false;
		}
		else
		{
			if (HideHP)
			{
				HPRen.enabled = false;
			}
			else
			{
				HPRen.enabled = true;
				// The bar is scaled on x only, so an HPRate of 0.5 draws it at half length.
				HPBar.transform.localScale = new Vector3(HPRate, 1f, 1f);
			}

			if (!Confuse)
			{
				StateRen.enabled = false;
			}
			else
			{
				StateRen.enabled = true;
			}

			if (!Finish)
			{
				EndRen.enabled = false;
			}
			else
			{
				EndRen.enabled = true;
			}

			PicRen.enabled = true;
			PicRen.material.mainTexture = Anim[TextureNo];
			HPRen.material.color = MatCol;
			EndRen.material.color = MatCol;
			ControlUnitFlip();
		}
	}

	private void ControlDispEffectUnit()
	{
		if (Hide || B3D.Hide3D)
		{
			PicRen.enabled = false;
		}
		else
		{
			PicRen.enabled = true;
		}

		// Texture and flip are updated even while hidden, so the effect shows the current frame as
		// soon as it is unhidden.
		PicRen.material.mainTexture = Anim[TextureNo];
		ControlUnitFlip();
	}

	private void ControlDispDamageNumUnit()
	{
		if (Hide || B3D.Hide3D)
		{
			for (var i = 0; i < 5; i++)
			{
				NumRen[i].enabled = false;
			}
		}
		else
		{
			int num;
			// Values above 99999 are shown as 99999, the most that five planes can hold.
			if (Param > 99999)
			{
				num = 99999;
			}
			else
			{
				num = Param;
			}

			// Digits are written from the highest down: each division picks a digit and the modulo
			// keeps the rest. For example, 1234 puts 1, 2, 3 and 4 on planes 1 to 4 and hides
			// plane 0. Anim entries 0 to 9 serve as the digit textures.
			if (num > 9999)
			{
				NumRen[0].material.mainTexture = Anim[num / 10000];
				num %= 10000;
				NumRen[1].material.mainTexture = Anim[num / 1000];
				num %= 1000;
				NumRen[2].material.mainTexture = Anim[num / 100];
				num %= 100;
				NumRen[3].material.mainTexture = Anim[num / 10];
				num %= 10;
				NumRen[4].material.mainTexture = Anim[num];
				NumRen[0].enabled = true;
				NumRen[1].enabled = true;
				NumRen[2].enabled = true;
				NumRen[3].enabled = true;
				NumRen[4].enabled = true;
			}
			else if (num > 999)
			{
				NumRen[1].material.mainTexture = Anim[num / 1000];
				num %= 1000;
				NumRen[2].material.mainTexture = Anim[num / 100];
				num %= 100;
				NumRen[3].material.mainTexture = Anim[num / 10];
				num %= 10;
				NumRen[4].material.mainTexture = Anim[num];
				NumRen[0].enabled = false;
				NumRen[1].enabled = true;
				NumRen[2].enabled = true;
				NumRen[3].enabled = true;
				NumRen[4].enabled = true;
			}
			else if (num > 99)
			{
				NumRen[1].material.mainTexture = Anim[num / 100];
				num %= 100;
				NumRen[2].material.mainTexture = Anim[num / 10];
				num %= 10;
				NumRen[3].material.mainTexture = Anim[num];
				NumRen[0].enabled = false;
				NumRen[1].enabled = true;
				NumRen[2].enabled = true;
				NumRen[3].enabled = true;
				NumRen[4].enabled = false;
			}
			else if (num > 9)
			{
				NumRen[2].material.mainTexture = Anim[num / 10];
				num %= 10;
				NumRen[3].material.mainTexture = Anim[num];
				NumRen[0].enabled = false;
				NumRen[1].enabled = false;
				NumRen[2].enabled = true;
				NumRen[3].enabled = true;
				NumRen[4].enabled = false;
			}
			else
			{
				NumRen[2].material.mainTexture = Anim[num];
				NumRen[0].enabled = false;
				NumRen[1].enabled = false;
				NumRen[2].enabled = true;
				NumRen[3].enabled = false;
				NumRen[4].enabled = false;
			}

			NumRen[0].material.color = MatCol;
			NumRen[1].material.color = MatCol;
			NumRen[2].material.color = MatCol;
			NumRen[3].material.color = MatCol;
			NumRen[4].material.color = MatCol;
		}
	}

	private void Debug()
	{
		// Places FieldPos at the centre of the piece held in PiecePos.
		FieldPos.x = MapObj.PieceToField(PiecePos.x);
		FieldPos.y = MapObj.PieceToField(PiecePos.y);
	}

	private Battle3D B3D;

	public Renderer PicRen;

	public Renderer StateRen;

	public Renderer HPRen;

	public Renderer EndRen;

	public Texture[] Anim = new Texture[14];

	public GameObject HPBar;

	public Vector2 FieldPos;

	public Vector3 WorldPos;

	public int ChrNo;

	public uint Flags;

	public int AnimNo;

	public int AnimSeqNo;

	public Renderer[] NumRen = new Renderer[5];

	private Map MapObj;

	public float AnimWait;

	public int TextureNo;

	public int Dir;

	public bool Hide;

	public float HPRate = 1f;

	public bool HideHP;

	public bool Confuse;

	public bool Finish;

	public bool Kill;

	public int Flip;

	public int Param;

	public Color MatCol;

	public int UnitType;

	public int UnitIndex;

	public Vector2 PiecePos;
}
