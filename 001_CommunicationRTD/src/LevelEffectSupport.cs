/*
 * Fades child meshes out by lowering their vertex-color alpha over time. Awake collects the meshes
 * under objects whose names pass IsFadeOutObj, disables the component, and removes it if nothing
 * matched. StartFadeOut re-enables it, and Update then advances the elapsed time each frame and
 * pushes a new alpha through FadeOutMesh. Once the duration is reached, Update resets both timers
 * and disables itself again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 対象メッシュの頂点カラーによるフェードアウトを管理するスクリプト
/// </summary>
public class LevelEffectSupport : MonoBehaviour
{
    /// <summary>
    /// フェードの経過時間と再生時間
    /// </summary>
    private float m_PassTime = 0;
    private float m_FadeTime = 0;
    protected List<Mesh> m_FadeOutMeshList;

    private void Awake()
    {
        m_FadeOutMeshList = new List<Mesh>(4);

        // 親のゲームオブジェクトが存在したら処理開始
        if(gameObject != null)
        {
            // ターゲットのオブジェクトを検索
            var meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();

            for(int i = 0; i < meshFilters.Length; i++)
            {
                // Meshがフェードアウト対象のオブジェクトか
                if(IsFadeOutObj(meshFilters[i].gameObject))
                {
                    // リストに代入
                    m_FadeOutMeshList.Add(meshFilters[i].mesh);
                }
            }

            // 常に更新しておくと、対象ビジュアルオブジェクトがないケースでエラーが出るため、明示的に更新フラグを落とす
            enabled = false;

            // 何も登録されていない場合は不要なので削除
            if(m_FadeOutMeshList.Count == 0)
            {
                // Removes only this component, not its GameObject.
                Destroy(this);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // フェード時間内ならフェードを進める
        if (m_PassTime < m_FadeTime)
        {
            // Clamped below so that the last frame writes exactly alpha 0; for example, a fadeTime
            // of 2 with 0.5 s elapsed gives Lerp(1, 0, 0.25) = 0.75.
            m_PassTime += Time.deltaTime;

            if (m_PassTime > m_FadeTime)
            {
                m_PassTime = m_FadeTime;
            }

            // フェード量の計算
            float val = Mathf.Lerp(1, 0, (m_PassTime / m_FadeTime));

            FadeOutMesh(val);
        }
        // 経過時間が過ぎたなら更新を止める
        else
        {
            // Reached once the elapsed time equals the duration, or on the first frame for a fade
            // time of zero or less, which also keeps the division above from ever using zero.
            m_PassTime = 0;
            m_FadeTime = 0;

            enabled = false;
        }
    }

    /// <summary>
    /// フェードアウト開始関数
    /// </summary>
    /// <param name="fadeTime"></param>
    public void StartFadeOut(float fadeTime)
    {
        // 更新開始
        enabled = true;
        m_PassTime = 0;

        m_FadeTime = fadeTime;
    }

    /// <summary>
    /// オブジェクトがLevelEffectSupportのフェードアウト対象か
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private bool IsFadeOutObj(GameObject obj)
    {
        // True when the name contains the marker or equals either of the two listed names.
        bool isFadeOut = false;

        isFadeOut |= obj.name.Contains("_bfade");

        // これまでの「_bfade」命名のモデルで取りこぼしがあったので、名前指定になります。今後はこのハードコードはしないでください。
        isFadeOut |= obj.name == "550_nod_c_01_efc_02";
        isFadeOut |= obj.name == "550_nod_c_02_efc_13";

        return isFadeOut;
    }

    /// <summary>
    /// メッシュのフェードアウト
    /// </summary>
    /// <param name="val"></param>
    private void FadeOutMesh(float val)
    {
        for(int i = 0; i < m_FadeOutMeshList.Count; i++)
        {
            // The colors are read as an array, edited, then assigned back, because changing the
            // returned array alone does not update the mesh.
            Color[] colors = m_FadeOutMeshList[i].colors;

            for (int j = 0; j < colors.Length; j++)
            {
                colors[j].a = val;
            }

            m_FadeOutMeshList[i].colors = colors;
        }
    }
}
