/*
 * Sets local Z to 1/tan(half the main camera's field of view); 60 degrees gives about 1.732.
 */
using UnityEngine;

public class AlignToCamera : MonoBehaviour {
	
	void Start()
	{
		float	fAngle   = Camera.main.fieldOfView * 0.5f;	// カメラの半画角（真上方向が基準)
		float	Distance = -1.0f / Mathf.Tan(fAngle * Mathf.Deg2Rad);	// 距離を求める
	
		// カメラから距離だけ離し、原点方向を向く（法線を反対方向）
		transform.localPosition = new Vector3(0.0f, 0.0f, -Distance);
	}


}
