/*
 * Shows a list of splash images and then loads the TitleMenu scene, driven by a phase machine that
 * Update advances each frame. Each image fades in from black, stays for its viewSpan, and fades
 * back to black, while a surrounding texture blends between black and the image's background
 * colour. The phase-end methods zero the timer and set the next phase and its fade colours. A tap
 * can cut a fade-in short or, for skippable images, jump straight to the next image. Only the
 * first image is preceded by the blank wait.
 */
using UnityEngine;

public class SceneSplash : MonoBehaviour {

    //---------------------------外部設定変数(Inspector)-------------------------------//
    //			     技術的なパラメータを変更する変数				       //
    //==============================================================================//	

    [System.Serializable]
    public class SplashInfo
    {
        /// <summary> 会社ロゴのテクスチャ </summary>
        [SerializeField]
        private Texture2D m_Texture;

        /// <summary> スプラッシュの現示時間 </summary>
        [SerializeField]
        private float m_ViewSpan;

        /// <summary> スキップ可能か </summary>
        [SerializeField]
        private bool mb_Skip;

        /// <summary> 背景色 </summary>
        [SerializeField]
        private Color m_ColorBG;

        public SplashInfo(Texture2D tex, float span, bool skip)
        {
            m_Texture = tex;
            m_ViewSpan = span;
            mb_Skip = skip;
            m_ColorBG = Color.white;
        }

        public SplashInfo(Texture2D tex, float span, bool skip, Color color_bg)
        {
            m_Texture = tex;
            m_ViewSpan = span;
            mb_Skip = skip;
            m_ColorBG = color_bg;
        }

        public float viewSpan
        {
            get { return m_ViewSpan; }
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public bool skipEnable
        {
            get { return mb_Skip; }
        }

        public Color colorBG
        {
            get { return m_ColorBG; }
        }
    }

    /// <summary> 現示対象のスプラッシュ </summary>
    [SerializeField]
    private UITexture m_SplashBG;

    /// <summary> 現示対象のスプラッシュの画像 </summary>
    [SerializeField]
    public SplashInfo[] m_SplashInfos;
    
    /// <summary> フェードインの時間(秒) </summary>
    [SerializeField]
    private float m_FadeTime;

    //---------------------------内部変数-------------------------------//
    //			　　　時間管理や、状態管理の変数  	       //
    //==============================================================================//	

    /// <summary> 現在表示中の画像の配列の何番目か </summary>
    [SerializeField]
    private int m_ShowID;

    [SerializeField]
    private E_PHASE m_Phase;

    /// <summary>
    /// Seconds spent in the current phase. The phase-end methods zero it, and NextSplahStart relies
    /// on FadeOutEnd having done so before it starts the next fade-in.
    /// </summary>
    private float m_PassedTime = 0;

    [SerializeField]
    private UITexture m_ArroundBG;

    /// <summary> 外枠背景色 </summary>
    private Color m_FadeColorFrom;

    /// <summary> 外枠背景色 </summary>
    private Color m_FadeColorTo;

    /// <summary>
    /// Ends the blank wait and sets up the first fade-in, from black to the current image's
    /// background colour.
    /// </summary>
    void FirstWaitEnd()
    {
        m_PassedTime = 0;
        m_Phase = E_PHASE.FADE_IN;

        m_FadeColorFrom = Color.black;
        m_FadeColorTo = m_SplashInfos[m_ShowID].colorBG;
    }
    void FadeInEnd()
    {
        m_PassedTime = 0;
        m_Phase = E_PHASE.SPLASH_SHOW;
    }
    /// <summary>
    /// Fades from the image's background back to black. FADE_OUT blends these colours in reverse
    /// because its ratio falls from 1 to 0.
    /// </summary>
    void ShowSplashEnd()
    {
        m_PassedTime =0;
        m_Phase = E_PHASE.FADE_OUT;

        m_FadeColorFrom = m_SplashInfos[m_ShowID].colorBG;
        m_FadeColorTo = Color.black;
    }
    void FadeOutEnd()
    {
        m_PassedTime= 0;
        m_Phase = E_PHASE.NEXT_SCENE;
    }

    /// <summary>
    /// Moves on to the next image, which starts its fade-in with no blank wait. Past the last image
    /// it loads TitleMenu and parks in END, a phase Update has no case for.
    /// </summary>
    void NextSplahStart()
    {
        m_ShowID++;
        if (m_ShowID >= m_SplashInfos.Length)
        {
            Application.LoadLevel("TitleMenu");
            m_Phase = E_PHASE.END;
        }
        else
        {
            m_SplashBG.mainTexture = m_SplashInfos[m_ShowID].texture;

            m_Phase = E_PHASE.FADE_IN;
            m_FadeColorFrom = Color.black;
            m_FadeColorTo = m_SplashInfos[m_ShowID].colorBG;
        }
    }

    /// <summary>
    /// Sets the length of the blank wait, which is also passed to ResidentManager as its fade-in
    /// time, so both take the same time.
    /// </summary>
    private const float TIME_FIRST_WAIT = 1.0f;
    // Use this for initialization
	void Start ()
    {
        m_ShowID = 0;

        // With no images, the first Update runs NextSplahStart, which finds index 1 past the end
        // and loads TitleMenu at once.
        if (m_SplashInfos.Length > m_ShowID)
        {
            m_Phase = E_PHASE.FIRST_WAIT;
            m_SplashBG.mainTexture = m_SplashInfos[m_ShowID].texture;
        }
        else
        {
            m_Phase = E_PHASE.NEXT_SCENE;
        }

        m_PassedTime = 0;

        // ResidentManagerがいる時はフェードイン演出を行う
        if (ResidentManager.Instance != null)
        {
            ResidentManager.Instance.FadeIn(TIME_FIRST_WAIT);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        float ratio = 0f;
        // Taps are handled before the phase switch, so a skip takes effect in the same frame.
        SkipAction();

        switch (m_Phase)
        {
            case E_PHASE.FIRST_WAIT:    //何も出ない時間
            {
                m_PassedTime += Time.deltaTime;
                if( TIME_FIRST_WAIT < m_PassedTime )
                {
                    FirstWaitEnd();
                }
                break;
            }
            case E_PHASE.FADE_IN:  //最初黒い画面の時間
            {
                m_PassedTime += Time.deltaTime;
                // Ramps brightness linearly: with m_FadeTime 0.5, after 0.25 s the ratio is 0.5
                // and the image is drawn at half grey. Once the ratio passes 1 it is clamped and
                // the phase ends.
                ratio = m_PassedTime / m_FadeTime;
                if (ratio > 1f)
                {
                    ratio = 1f;
                    FadeInEnd();
                }
               
                m_SplashBG.color = new Color(ratio, ratio, ratio);
                m_ArroundBG.color = ColorLerp(m_FadeColorFrom, m_FadeColorTo, ratio);
                break;
            }
            case E_PHASE.SPLASH_SHOW:  //画像が現示されている時間
            {
                m_PassedTime += Time.deltaTime;
                // viewSpan counts from the end of the fade-in, since FadeInEnd zeroes the timer.
                if (m_PassedTime >= m_SplashInfos[m_ShowID].viewSpan)
                {
                    ShowSplashEnd();
                }
                break;
            }
            case E_PHASE.FADE_OUT:  //現示が終わってから黒画面に戻るまで
            {
                m_PassedTime += Time.deltaTime;
                // The ratio runs from 1 down to 0, so both the image tint and the surround colour
                // replay the fade-in backwards.
                ratio = 1f - m_PassedTime / m_FadeTime;
                if (ratio < 0f)
                {
                    ratio = 0f;
                    FadeOutEnd();
                }
              
                m_SplashBG.color = new Color(ratio, ratio, ratio);
                m_ArroundBG.color = ColorLerp(m_FadeColorTo, m_FadeColorFrom, ratio);
                break;
            }
            case E_PHASE.NEXT_SCENE:  
            {
                NextSplahStart();
                break;
            }
        }
	}

    void SkipAction()
    {
        // タップ操作の検知
        if (Singleton<InputHelper>.Instance.TouchBegin())
        {
            switch (m_Phase)
            {
                // ブラック画面のフェードイン中は文字演出を飛ばす
                case E_PHASE.FADE_IN:
                {
                    // A tap during the fade-in jumps to full brightness and the final background
                    // colour, and the display time starts from zero.
                    FadeInEnd();
                    m_SplashBG.color = new Color(1, 1, 1);
                    m_ArroundBG.color = m_SplashInfos[m_ShowID].colorBG;
                    break;
                }

                // 現示を飛ばす場合
                case E_PHASE.SPLASH_SHOW:
                {
                    if (m_SplashInfos[m_ShowID].skipEnable == true)
                    {
                        m_ShowID++;

                        // Skipping the last image fades out from whatever colour the surround has
                        // now. The later NextSplahStart call then steps past the end and loads
                        // TitleMenu.
                        if (m_ShowID >= m_SplashInfos.Length)
                        {
                            m_Phase = E_PHASE.FADE_OUT;
                            m_FadeColorFrom = m_ArroundBG.color;
                            m_FadeColorTo = Color.black;
                        }
                        else
                        {
                            // Any other image is swapped in at full brightness with no fade, and
                            // its own display time starts over.
                            m_PassedTime = 0;
                            m_SplashBG.color = new Color(1, 1, 1);
                            m_ArroundBG.color = m_SplashInfos[m_ShowID].colorBG;
                            m_SplashBG.mainTexture = m_SplashInfos[m_ShowID].texture;
                            m_Phase = E_PHASE.SPLASH_SHOW;
                        }
                    }
                    break;
                }
            }
        }
    }

	Color ColorLerp( Color from, Color to, float ratio )
	{
		// Blends every channel, alpha included. Mathf.Lerp clamps ratio to 0..1, so ratio 0 gives
		// from and 1 gives to.
		Color res = from;

		res.a = Mathf.Lerp( from.a, to.a, ratio );
		res.r = Mathf.Lerp( from.r, to.r, ratio );
		res.g = Mathf.Lerp( from.g, to.g, ratio );
		res.b = Mathf.Lerp( from.b, to.b, ratio );

		return res;
	}

    private enum E_PHASE
    {
        FIRST_WAIT,
        FADE_IN,
        SPLASH_SHOW,
        FADE_OUT,
        NEXT_SCENE,
        END,

        MAX
    }
}
