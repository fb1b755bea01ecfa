/*
 * Each frame, adds the level panel's centre movement to the camera's local position, capped at
 * SpeedMax. It then eases the camera back toward the local origin.
 */
using UnityEngine;

public class CameraScrollAnimation : MonoBehaviour {


	Vector3	lastLevelOffset = Vector3.zero;
	bool	isFirst = true;

	public float InterSpeed = 5.0f;
	public float SpeedMax = 0.04f;

	void Start () {

		isFirst = true;

	}
	
	void Update () {

		// Seeding on the first frame makes the first delta zero, rather than the whole current
		// offset.
		if( isFirst == true ){

			lastLevelOffset = Singleton<LevelPanelManager>.Instance.GetCenterOffset();
			isFirst = false;

		}

		Vector3	clampOffset = Vector3.ClampMagnitude( Singleton<LevelPanelManager>.Instance.GetCenterOffset() - lastLevelOffset, SpeedMax );
		clampOffset.z = 0.0f;

		
		Vector3	movedCameraOffset = transform.localPosition + clampOffset;
		// For example, with InterSpeed 5 and a 0.016 s frame, the camera moves 8% of the way back
		// to zero.
		transform.localPosition = Vector3.Lerp( movedCameraOffset, Vector3.zero, Mathf.Clamp01( InterSpeed * Time.deltaTime ) );

		
		lastLevelOffset = Singleton<LevelPanelManager>.Instance.GetCenterOffset();

	}
}
