/*
 * Places and styles one arrow sprite on the world map. Setup must run first: it caches the sprite
 * and alpha tween components that SetVisible and SetTweenAlpha rely on. It then picks the texture,
 * sets scale, rotation and the converted position, and resets the tween.
 */
using UnityEngine;

public class UIWorldMapArrow : MonoBehaviour {
    /// <summary>
    /// arrowType 1 selects the first entry and 2 the second.
    /// </summary>
    private readonly string[] TextureTable = {
        "road_arrow_01",
        "road_arrow_02",
    };

    //コンポーネントキャッシュ
    private UISprite m_ArrowSprite;
    private TweenAlpha m_ArrowAnimAlpha;

    /// <summary>
    /// When arrowType is 0, nothing is cached, so SetVisible and SetTweenAlpha then do nothing.
    /// </summary>
    public void Setup(int arrowType, Vector3 pos, float zRotate, bool reverse)
    {

        //０指定は無視する
        if (arrowType == 0) return;

        //コンポーネントキャッシュ
        m_ArrowSprite = GetComponent<UISprite>();
        m_ArrowAnimAlpha = GetComponent<TweenAlpha>();

        //配列が０始まりなので、引く
        arrowType--;

        //キャッシュしたコンポーネントを使って、矢印の種類を変える
        //矢印の長さは最大にする
        if (null != m_ArrowSprite && 0 <= arrowType && arrowType < TextureTable.Length)
        {
            m_ArrowSprite.spriteName = TextureTable[arrowType];
            Vector3 newScale = UIFieldIcon.GetTextureSize(m_ArrowSprite);
            transform.localScale = newScale;
        }

        //反転させる
        float reverseZ = reverse ? 180.0f : 0.0f;

        //回転させる
        transform.localRotation = Quaternion.Euler(0, reverseZ, zRotate);

        //位置設定
        UIWorldMap.ConvertWorldMapPos(ref pos);
        // ConvertWorldMapPos changes pos in place before it is assigned.
        transform.localPosition = pos;

        //アニメーションリセット
        m_ArrowAnimAlpha.Reset();
    }

    /// <summary>
    /// 矢印の表示設定
    /// </summary>
    /// <param name="enable">falseで矢印非表示</param>
    public void SetVisible(bool enable)
    {
        // Each component is checked on its own, because both stay null until Setup caches them.
        if (null != m_ArrowSprite) m_ArrowSprite.enabled = enable;
        if (null != m_ArrowAnimAlpha) m_ArrowAnimAlpha.enabled = enable;
    }

    /// <summary>
    /// Designerでの矢印のアニメーション設定
    /// </summary>
    /// <param name="enable"></param>
    public void SetTweenAlpha(bool enable)
    {
        if (null != m_ArrowAnimAlpha)
        {
            // With enable false, the arrow fades once from alpha 1 to 0. With enable true, it
            // loops back and forth between 0 and 1.
            m_ArrowAnimAlpha.style = (enable == false) ? UITweener.Style.Once : UITweener.Style.PingPong;
            m_ArrowAnimAlpha.from = (enable == false) ? 1 : 0;
            m_ArrowAnimAlpha.to = (enable == false) ? 0 : 1;
            m_ArrowAnimAlpha.Play(enable == false);
        }
    }
}
