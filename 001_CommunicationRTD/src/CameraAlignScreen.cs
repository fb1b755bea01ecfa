/*
 * Moves the camera back along local z by 1/tan(half FOV), so that local y from -1 to 1 exactly
 * fills the view height. For example, a 90° FOV gives z = -1.
 */
using UnityEngine;

public class CameraAlignScreen : MonoBehaviour {

	void Start () {

		//カメラの視野角(FOV: Field Of View)を取得
		float fov = camera.fieldOfView * 0.5f;

		//Unity的にカメラの引きを求める計算
		float camdist = -1.0f / Mathf.Tan( fov * Mathf.Deg2Rad );

		//カメラオブジェクトの位置を更新.
		transform.localPosition = new Vector3( 0, 0, camdist );

	}

}
