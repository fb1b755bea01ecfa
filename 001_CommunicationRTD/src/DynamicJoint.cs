/*
 * Swings this object's parent each frame so that the object trails behind movement and sags under
 * gravity. Start stores the current position and the inverse of the parent's starting rotation.
 * Update compares the position with the last frame, adds Velocity and gravity terms, and rotates
 * the parent from the current offset toward that displaced offset, with the X component removed.
 */
using UnityEngine;

public class DynamicJoint : MonoBehaviour
{
    public Vector3 Velocity = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 LocalGravity = new Vector3(0.0f, (-9.8f), 0.0f);

    private Vector3 lastPosition;
    private Quaternion startInvRotation;

    #region Mono
    void Start()
    {
        this.lastPosition = this.transform.position;
        this.startInvRotation = Quaternion.Inverse(this.transform.parent.rotation);
    }

    void Update()
    {
        //現在の位置取得
        Vector3 pos = this.transform.position;
        //イテレーション1回分の移動変化値
        Vector3 et = this.lastPosition - pos;
        //付加中速度を考慮
        et += this.Velocity * Time.deltaTime;
        //付加中重力加速度を考慮
        et += 0.5f * this.LocalGravity * Time.deltaTime * Time.deltaTime;
        //前フレームから今フレームで移動した方向ベクトルをローカル空間に変換
        Vector3 nv = this.startInvRotation * et;
        //親標準を起点とした自分の移動方向のベクトルをローカル空間に変換
        Vector3 cv = this.startInvRotation * this.transform.parent.rotation * this.transform.localPosition;
        //X方向には動かさない
        cv.x = 0.0f;
        nv += cv;
        nv.x = 0.0f;
        // A target y of 0.3 becomes 0, so the offset never points upward.
        nv.y = (nv.y > 0.0f) ? 0.0f : nv.y;

        //移動前と移動後のベクトルのできる四元数を親ビルボードに適用
        if (nv.sqrMagnitude > 0.0f)
            this.transform.parent.localRotation *= Quaternion.FromToRotation(cv, nv);

        //位置を保存
        this.lastPosition = this.transform.position;
    }

    void LateUpdate()
    {
    }
    #endregion
}
