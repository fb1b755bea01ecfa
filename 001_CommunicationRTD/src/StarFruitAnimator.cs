/*
 * Specialises the chibi animator for the fruit: it sets up the shared material alpha, resets the
 * animation state, and applies color through mesh vertex colors while applying alpha through a
 * shader property.
 */
using UnityEngine;

public class StarFruitAnimator : ChibiAnimator
{
    // 初期化.
    public override void Init()
    {
        // Without an AnimUV child the material stays null, and SetupAlpha then only records the
        // value.
        m_Material = null;
        m_AnimUV = gameObject.GetComponentInChildren<AnimUV>();
        if(null != m_AnimUV){

            m_Material = m_AnimUV.SetupSharedMaterial();
            if(null != m_Material){

                m_Material.SetFloat("_Alpha", 1.0f);
            }
        }

        // アニメーションテーブル取得.
        m_AnimTable = ChibishiroManager.GetAnimationTable();
        // 正面向いている.
        m_Direction = Chibishiro.eDirection.FRONT;
        // ターン中かどうか.
        m_PlayingTurn = false;
        // ターン後再生アニメーション.
        m_TurnAfterAnim = null;

        m_Loop = false;

        // 再生中アニメーション保持用.
        m_ChibiAnim = null;
        // 前のアニメーション再生保持用.
        m_PreAnimStack.Clear();

    }

    /// <summary>
    /// 色設定.
    /// </summary>
    /// <param name="col"></param>
    public override void SetupColor(Color col){

        // Overwrites every vertex color of the renderer's mesh with the same color. A mesh without
        // vertex colors yields an empty array, so nothing is written.
        m_Color = col;

        MeshFilter mf = m_Renderer.GetComponent<MeshFilter>();
        if(null != mf)
        {
            // Reading mesh and not sharedMesh gives this object its own mesh instance, so tinting
            // one fruit leaves the others unchanged.
            Mesh m = mf.mesh;
            if(null != m){

                if(m.colors != null){

                    Color[] c = new Color[m.colors.Length];
                    for (int i = 0; i < c.Length; i++)
                    {
                        c[i] = col;
                    }

                    m.colors = c;
                }
            }
        }
    }

    /// <summary>
    /// α値設定.
    /// </summary>
    /// <param name="alpha"></param>
    public override void SetupAlpha(float alpha)
    {
        // Alpha reaches the screen through the material's _Alpha property, not through the vertex
        // colors set by SetupColor.
        m_Color.a = alpha;

        if(null != m_Material)
        {
            m_Material.SetFloat("_Alpha", alpha);
        }

    }
}
