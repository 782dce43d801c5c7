/*
 * Keeps an object over a map cell: Init converts piece coordinates to FieldPos once, and Update
 * rebuilds the world position from FieldPos every frame, raised by Battle3D.AdjustPosY.
 */
using UnityEngine;

public class Area : MonoBehaviour {

	Map				MapObj;
	public Vector2	FieldPos;
	public Vector3	WorldPos;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// MapObj is set only by Init, so Init must come first.
		MapObj.ConvertFieldPos2WorldPos(ref WorldPos, FieldPos.x, FieldPos.y);
		MapObj.CalcUnitWorldPos(ref WorldPos);
		
		WorldPos.y += Battle3D.AdjustPosY;
		transform.position = WorldPos;
	}
	
	public void Init (Map map, float px, float py) {
		MapObj = map;
		FieldPos.x = map.PieceToField(px);
		FieldPos.y = map.PieceToField(py);
		
		map.ConvertFieldPos2WorldPos(ref WorldPos, FieldPos.x, FieldPos.y);
		map.CalcUnitWorldPos(ref WorldPos);
		transform.position = WorldPos;
		transform.rotation = Quaternion.Euler(0, 0, 0);
		transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
	}
}
