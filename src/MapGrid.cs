/*
 * Shows or hides the grid's child renderer by the Battle3D hide flags, and moves the grid to the
 * Map's display position every frame so it follows the map.
 */
using UnityEngine;

public class MapGrid : MonoBehaviour
{
	private void Start()
	{
		B3D = (Battle3D)FindObjectOfType(typeof(Battle3D));
		MapObj = (Map)FindObjectOfType(typeof(Map));
	}

	private void Update()
	{
		var gridRenderer = GetComponentInChildren<Renderer>();
		if (B3D.HideGrid || B3D.Hide3D)
		{
			gridRenderer.enabled = false;
		}
		else
		{
			gridRenderer.enabled = true;
		}

		transform.position = MapObj.MapDispPos;
	}

	private Battle3D B3D;

	public Vector3 WorldPos;

	private Map MapObj;
}
