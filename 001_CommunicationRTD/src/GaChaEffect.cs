/*
 * On an iPhone5-type display, stretches the background sprite to a Y scale of 1000 and adds 88 to
 * each background texture's Y scale. It then disables the component, since all its work is done in
 * Awake.
 */
using UnityEngine;

public class GaChaEffect : MonoBehaviour
{
    private void Awake()
    {
        if (SystemUtility.is_iPhone5_Display())
        {
            Vector3 localScale = this.m_BgSprite.transform.localScale;
            localScale.y = 1000f;
            this.m_BgSprite.transform.localScale = localScale;
            Vector3 zero = Vector3.zero;
            for (int i = 0; i < this.m_BgTextures.Length; i++)
            {
                zero = this.m_BgTextures[i].transform.localScale;
                zero.y += 88f;
                this.m_BgTextures[i].transform.localScale = zero;
            }
        }
        base.enabled = false;
    }

    [SerializeField]
    private UISprite m_BgSprite;

    [SerializeField]
    private UITexture[] m_BgTextures;
}
