/*
 * On an iPhone5-type display, moves this object to Y -24 and the gacha button to Y -318, then
 * disables itself.
 */
using UnityEngine;

public class GaChaEffect_0 : MonoBehaviour
{
    private void Awake()
    {
        if (SystemUtility.is_iPhone5_Display())
        {
            SystemUtility.SetPos_Y(base.gameObject.transform, -24f);
            SystemUtility.SetPos_Y(this.m_GachaBtn, -318f);
        }
        base.enabled = false;
    }

    [SerializeField]
    private Transform m_GachaBtn;
}
