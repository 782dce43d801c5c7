using UnityEngine;

/// <summary>
/// The story (ADV) scene. Its script player is not part of this code; the battle only names the
/// story scripts that its events start.
/// </summary>
public class gmAdv : MonoBehaviour
{
	/// <summary>
	/// Story script numbers. A stage's base script in gmBattle's Script table plus the offset of
	/// the event in its unit CSV ("v1" is 0, "v2" is 1) gives the script that the event starts.
	/// </summary>
	public enum Script
	{
		NONE = -1,
		M003_01,
		M010_01,
		M010_02,
		MO001_01,
	}
}
