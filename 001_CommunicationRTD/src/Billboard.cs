using UnityEngine;

/// <summary>
/// Turns a field enemy to face the camera each frame. With viewPoint set (a unit enemy brought
/// into battle) it turns towards the camera's position; otherwise it only takes the camera's
/// rotation, as a flat sprite does.
/// </summary>
public class Billboard : MonoBehaviour
{
	public bool viewPoint = false;

	void LateUpdate()
	{
		Camera cam = Camera.main;
		if( cam == null )
		{
			return;
		}
		if( viewPoint )
		{
			transform.LookAt( cam.transform.position, Vector3.up );
		}
		else
		{
			transform.rotation = cam.transform.rotation;
		}
	}
}
