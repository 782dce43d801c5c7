/*
 * Holds camera distance, angle and position values with their target and frame fields; its start
 * and late-update hooks do nothing.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	private void Start()
	{
	}

	private void LateUpdate()
	{
	}

	public float CamDistFrm;

	public float CamDist = 20f;

	public float CamDistTrg;

	public float CamAng = 90f;

	public float CamAngFrm;

	public float CamAngTrg;

	public Vector3 CamPos;

	public Vector3 CamTrg;
}
