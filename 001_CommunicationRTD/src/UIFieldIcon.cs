/*
 * Drives one field icon on the world map. Setup reads a quest field master record to place and
 * size the icon, label, background and touch box, decides whether the unvisited mark and the
 * exclamation mark apply, and leaves the icon hidden. PlayInAnim with a wait hands control to
 * Update, which counts down, shows the icon, plays the in-animation and particle, and re-enables
 * the collider once the animation ends. A click passes the field id to the callback from
 * SetFunction, and a true result may play the touch animation. Setup must run before SetVisible,
 * Update and the animation calls, because they use the components it caches.
 */
using UnityEngine;

public class UIFieldIcon : MonoBehaviour
{
	//! enum.
	//! 各ステート.
	enum E_STATE
	{
		/// <summary>
		/// Update does nothing in INIT and STAY; only WAIT_IN and ANIM_IN move the state forward.
		/// </summary>
		INIT = 0,		//! 初期化中.
		WAIT_IN,		//! INアニメ出現待ち.
		ANIM_IN,		//! INアニメ.
		STAY,			//! 待機.
		ANIM_OUT,		//! OUTアニメ.
		MAX
	}

	[SerializeField]
	private	UISprite		m_SpriteIcon;				//! 表示用アイコン.
	[SerializeField]
	private UISprite		m_SpriteNew;				//! 未訪問マーク.
	[SerializeField]
	private	UISprite		m_SpriteExclamation;		//! ！マーク.
	[SerializeField]
	private	UISprite		m_SpriteLabelBG;			//! ラベル背景.
	[SerializeField]
	private	UILabel			m_Label;					//! ラベル表示.
	[SerializeField]
	private	GameObject		m_RootIcon;					//! アイコン階層.
	[SerializeField]
	private	Transform		m_RootNew;					//! 未訪問マーク階層.
	[SerializeField]
	private	Transform		m_RootExclamation;			//! 感嘆符アイコン階層.
	[SerializeField]
	private	Transform		m_RootLabel;				//! ラベル周辺.
	[SerializeField]
	private	ParticleSystem	m_ParticleIconIn;			//! 登場時パーティクル(既訪問).
	[SerializeField]
	private	ParticleSystem	m_ParticleIconNew;			//! 登場時パーティクル(未訪問).

	/// <summary>
	/// Called by OnClick with this object, TOUCH_FIELDICON and the field id; a true return lets the
	/// touch animation play.
	/// </summary>
	private WorldMap.TouchIconEvent	m_EventFunction;		//! 外部からのイベント設定.
	private MasterDataRTD.QuestFieldMaster	m_FieldMaster;	//! クエストフィールドマスタ.

	private BoxCollider	m_TouchCollision;					//! タッチ判定用コリジョン.
	private Animation	m_IconAnim;							//! アニメコンポーネント.
	/// <summary>
	/// Atlas outer size of the icon sprite, or (1,1,1) when no match is found; it becomes the
	/// sprite's scale and places the label and unvisited mark.
	/// </summary>
	private	Vector3	m_IconSize;							//! アイコンのサイズ(デフォルト).

	private string	m_TouchAnimName;						//! タッチ時のアニメーション.

	/// <summary>
	/// Cached results of the checks; SetVisible and SetVisibleSplite AND them with the show flag,
	/// so a mark that does not apply stays hidden when the icon is shown.
	/// </summary>
	private	bool	m_SpriteExclamationEnable;				//! 感嘆符アイコンを表示設定.
	private	bool	m_SpriteNewEnable;						//! 未訪問マークを表示するフラグ.

	/// <summary>
	/// Set to the unvisited particle when the field is new, otherwise to the normal one.
	/// </summary>
	private	ParticleSystem	m_ParticleIn;					//! 登場時パーティクル.

	private E_STATE		m_State	= E_STATE.INIT;				//! 状態.
	/// <summary>
	/// Seconds left before WAIT_IN starts the in-animation.
	/// </summary>
	private	float	m_WaitIn	= 0.0f;						//! INアニメの待ち時間.

	//! 破棄.
	private void OnDestroy()
	{
		m_SpriteIcon		= null;
		m_SpriteNew			= null;
		m_SpriteExclamation	= null;
		m_SpriteLabelBG		= null;
		m_Label				= null;
		m_RootIcon			= null;
		m_RootNew			= null;
		m_RootExclamation	= null;
		m_RootLabel			= null;
		m_ParticleIconIn	= null;
		m_ParticleIconNew	= null;

		m_EventFunction	= null;
		m_FieldMaster	= null;
		m_TouchCollision= null;
		m_IconAnim		= null;
		m_ParticleIn	= null;
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		switch (m_State) {
			case E_STATE.INIT:
			{
			}
			break;

			case E_STATE.WAIT_IN:
			{
				// The break leaves the switch, so the animation starts only on a frame where the
				// wait is already at or below zero; a 0.5 s wait at 60 fps counts down for about
				// 30 frames.
				if (0.0f < m_WaitIn) {
					m_WaitIn -= Time.deltaTime;
					break;
				}

				//! INアニメ.
				this.SetVisible(true);
				// SetVisible(true) also re-enables m_TouchCollision before the animation starts.
				m_IconAnim.Play("wm_icon_in");
				m_WaitIn = 0.0f;

				m_State = E_STATE.ANIM_IN;

				if (null != m_ParticleIn) {
					m_ParticleIn.Play();
				}
			}
			break;

			case E_STATE.ANIM_IN:
			{
				//! INアニメ.
				if (m_IconAnim.isPlaying == false) {
					// Enables the collider and enters STAY, which IsPlaying treats as idle.
					collider.enabled	= true;
					m_State	= E_STATE.STAY;
				}
			}
			break;
		}
	}

	//! ！マークを表示する必要があるかチェック.
	bool CheckExclamation(MasterDataRTD.QuestFieldMaster fieldMaster)
	{
		// True when any child area of the field has move_field_id 0, is not locked and has its new
		// flag set; the search stops at the first match, and a missing field param or child list
		// gives false.
		bool	result = false;

		UtilQuest.FieldMasterParam	fieldParam = UtilQuest.GetFieldMasterParam(fieldMaster.id);
		if (null != fieldParam) {
			
			//! マッチするエリアを取得.

			int	cnt = ((null == fieldParam.childMaster) ? 0 : fieldParam.childMaster.Count);
			for (int i = 0; i < cnt; i++) {
				MasterDataRTD.QuestAreaMaster	findQuest =  fieldParam.childMaster[i];
				if ((null != findQuest) &&
					(findQuest.move_field_id == 0) &&
					(UtilQuest.IsAreaLock(findQuest) == false)) {
					if (ClientData.GetQuestAreaNewFlag(findQuest.flag_no)) {
						//! 見つかった.
						result	= true;
						break;
					}
				}
			}
		}

		return result;
	}

	//! 未訪問マークを表示するかチェック.
	bool CheckFieldNew(MasterDataRTD.QuestFieldMaster fieldMaster)
	{
		// Reads the field's own new flag by flag_no.
		return ClientData.GetQuestFieldNewFlag(fieldMaster.flag_no);
	}


	//! 基本設定.
	public void Setup(MasterDataRTD.QuestFieldMaster fieldMaster,
						string touchAnim,
						Vector2 offsetExclamation)
	{
		// Cached here and used later by SetVisible, Update, PlayInAnim and PlayTouchAnim.
		m_TouchCollision	= gameObject.GetComponent<BoxCollider>();	//! タッチ用コリジョン.
		m_IconAnim			= m_RootIcon.GetComponent<Animation>();		//! アニメーション.

		//! 座標変換.
		//! 座標はRTDのデータで上書き.
		float posZ		= -30.0f;
		float sizeW	= 100.0f;	//! ラベル幅.
		float charW	= 13.0f;	//! ラベル文字幅.
		float offNewW	= 40.0f;	//! 未訪問マークのオフセット(横).
		float offNewH	= 35.0f;	//! 未訪問マークのオフセット(縦)
		// Position comes from the master record and is converted in place by ConvertWorldMapPos; z
		// starts at -30 before the conversion.
		Vector3 p	= new Vector3(fieldMaster.icon_pos_x,
								  fieldMaster.icon_pos_y,
								  posZ);
		UIWorldMap.ConvertWorldMapPos(ref p);
		// Reset to one so the icon's own scale does not multiply the sprite and box sizes.
		transform.localScale		= Vector3.one;
		transform.localPosition		= p;

		//! 表示用アイコン.
		m_SpriteIcon.spriteName 	= fieldMaster.icon_texture;

		//! サイズ変更.
		m_IconSize					= GetTextureSize(m_SpriteIcon);
		// Must follow the spriteName assignment so the atlas lookup uses the new name; the sprite
		// is scaled to its atlas pixel size.
		m_SpriteIcon.transform.localScale	= m_IconSize;

		//! ラベル.
		m_Label.text	= fieldMaster.name_short;
		p				= m_RootLabel.transform.localPosition;
		// Puts the label root at the icon's bottom edge, keeping its z: an icon 80 high gives y =
		// -40.
		p				= new Vector3(0.0f,
									  -(m_IconSize.y * 0.5f),
									  p.z);
		m_RootLabel.transform.localPosition	= p;

		//! ラベル背景設定.
		Vector3 s	= m_SpriteLabelBG.transform.localScale;
		// Background width is max(100, 13 × character count): 6 characters give 100, and 10 give
		// 130.
		float scaleX	= Mathf.Max(sizeW, charW * m_Label.text.Length);
		s	= new Vector3(scaleX, s.y, 1.0f);
		m_SpriteLabelBG.transform.localScale	= s;
		p	= m_SpriteLabelBG.transform.localPosition;
		p	= new Vector3(-4.0f, -4.0f, p.z);
		m_SpriteLabelBG.transform.localPosition	= p;

		//! ！マーク.
		m_SpriteExclamationEnable	= CheckExclamation(fieldMaster);
		// Whether the mark shows comes from CheckExclamation; its x and y come from the caller's
		// offset, and z is kept.
		m_SpriteExclamation.enabled	= m_SpriteExclamationEnable;
		p	= m_RootExclamation.transform.localPosition;
		p	= new Vector3(offsetExclamation.x,
						  offsetExclamation.y,
						  p.z);
		m_RootExclamation.transform.localPosition	= p;

		//! 未訪問マーク.
		m_SpriteNewEnable	= CheckFieldNew(fieldMaster);
		m_SpriteNew.enabled	= m_SpriteNewEnable;
		p	= m_RootNew.transform.localPosition;
		// Anchors the unvisited mark relative to the icon's bottom-right corner: a 100 × 80 icon
		// gives (10, -5).
		p	= new Vector3(m_IconSize.x * 0.5f - offNewW,
						  -(m_IconSize.y * 0.5f) + offNewH,
						  p.z);
		m_RootNew.transform.localPosition	= p;

		//! 登場時パーティクル.
		m_ParticleIn	= (m_SpriteNewEnable ? m_ParticleIconNew : m_ParticleIconIn);

		//! タッチ時アニメーション.
		m_TouchAnimName	= touchAnim;

		//! タッチ用コリジョン.
		if (null != m_TouchCollision) {
			// The box's x/y size and center are replaced with the master's collision width, height
			// and offsets; z is kept.
			Vector3 barSize	= m_TouchCollision.size;
			Vector3 barPos	= m_TouchCollision.center;

			barSize.x	= fieldMaster.icon_col_w;
			barSize.y	= fieldMaster.icon_col_h;
			barPos.x	= fieldMaster.icon_col_ofs_x;
			barPos.y	= fieldMaster.icon_col_ofs_y;

			m_TouchCollision.size	= barSize;
			m_TouchCollision.center	= barPos;
		}

		// Kept for UpdateStatusIcon and OnClick; Setup then ends with the icon hidden.
		m_FieldMaster	= fieldMaster;

		//! 表示状態.
		SetVisible(false);
	}

	//! 動作イベントを設定.
	public void SetFunction(WorldMap.TouchIconEvent func)
	{
		m_EventFunction	= func;                                                                                        
	}

	// 登場演出を行う.
	public void PlayInAnim()
	{
		// Plays at once without changing visibility or the collider; the state moves to ANIM_IN
		// only when the animation component exists.
		if (null != m_IconAnim) {
			m_IconAnim.Play ("wm_icon_in");
			m_State	= E_STATE.ANIM_IN;
		}

		if (null != m_ParticleIn) {
			m_ParticleIn.Play();
		}
	}

	// 登場演出を行う.
	public void PlayInAnim(float wait_time)
	{
		// Hides the icon and disables the collider; Update then shows it and plays the animation
		// and particle after wait_time seconds, or on the next frame when the wait is 0.
		m_WaitIn	= wait_time;
		SetVisible(false);
		if (collider != null) {
			collider.enabled	= false;
		}
		m_State			= E_STATE.WAIT_IN;
	}

    private void SetVisibleSplite(bool isShow)
    {
        // Same sprite rules as SetVisible, but leaves the touch collision as it is.
        m_SpriteIcon.enabled = isShow;
        m_SpriteNew.enabled = isShow && m_SpriteNewEnable;
        m_SpriteExclamation.enabled = isShow && m_SpriteExclamationEnable;
        m_SpriteLabelBG.enabled = isShow;
        m_Label.enabled = isShow;
    }

	//! タッチアニメーションを再生.
	public void PlayTouchAnim()
	{
		if (null != m_IconAnim) {
			m_IconAnim.Play(m_TouchAnimName);
		}
	}


	//! アルファ値をまとめて設定.
	public void SetAlpha(float alpha)
	{
		// Null or disabled sprites are skipped, so hidden marks keep their alpha; the label's
		// alpha is set whether or not it is enabled.
		UISprite[]	spriteTbl	= new UISprite[] {
			m_SpriteIcon,
			m_SpriteNew,
			m_SpriteExclamation,
			m_SpriteLabelBG
		};
		int	spriteTblCnt	= spriteTbl.Length;
		for (int i = 0; i < spriteTblCnt; i++) {
			if ((spriteTbl[i] == null) ||
				(spriteTbl[i].enabled == false)) {
				continue;
			}
			Color	spriteColor		= spriteTbl[i].color;
			spriteColor.a		= alpha;
			spriteTbl[i].color	= spriteColor;
		}

		Color	labelColor	= m_Label.color;
		labelColor.a		= alpha;
		m_Label.color		= labelColor;
	}

	//! 描画のＯＮＯＦＦ設定.
    public void SetVisible(bool enable)
    {
		m_SpriteIcon.enabled		= enable;
		m_SpriteNew.enabled			= enable && m_SpriteNewEnable;
		m_SpriteExclamation.enabled	= enable && m_SpriteExclamationEnable;
		m_SpriteLabelBG.enabled		= enable;
		m_Label.enabled				= enable;
		// Touch input follows visibility.
		m_TouchCollision.enabled	= enable;
    }

	//! アイコンの表示状態更新.
	public void UpdateStatusIcon()
	{
		// Recomputes the flags and the in-particle but leaves sprite enables unchanged; the new
		// flags take effect on the next SetVisible or SetVisibleSplite call.
		m_SpriteNewEnable		= CheckFieldNew(m_FieldMaster);
		m_ParticleIn			= (m_SpriteNewEnable ? m_ParticleIconNew : m_ParticleIconIn);
		m_SpriteExclamationEnable	= CheckExclamation(m_FieldMaster);
	}

	public static Vector3 GetTextureSize(UISprite sprite)
	{
		// Stays (1,1,1) when the sprite, atlas or sprite list is null or no name matches; the
		// first match supplies width and height, and z stays 1.
		Vector3	size	= Vector3.one;
		if (null != sprite)	{
			if (null != sprite.atlas) {
				var	spriteList	= sprite.atlas.spriteList;
				string	spriteName	= sprite.spriteName;
				if (null != spriteList) {
					foreach (var p in spriteList) {
						if (null == p) {
							continue;
						}
						if (p.name.Equals(spriteName)) {
							//! ヒットした.
							size.x	= p.outer.width;
							size.y	= p.outer.height;
							break;
						}
					}
				}
			}
		}

		return size;
	}

	//! 再生中ならtrue.
	public bool IsPlaying(){
		// True while the animation plays, or in any state other than INIT and STAY.
		bool bia = (m_State != E_STATE.INIT && m_State != E_STATE.STAY);
		return m_IconAnim.isPlaying ? true : bia;
	}

	//! クリックイベント.
	private void OnClick()
	{
		// The touch animation plays only if the callback returns true, the animation component
		// exists, UIWorldMap is not playing, and the talk manager is absent or finished.
		if (null != m_EventFunction) {
			bool	ret	= m_EventFunction(gameObject,
									WorldMap.eIconEventType.TOUCH_FIELDICON,
									m_FieldMaster.id);
			if (ret == true) {
				bool	delayAnim	= ((null == UITalkManager.Instance) || UITalkManager.Instance.IsEnd());
				if ((null != m_IconAnim) && (UIWorldMap.IsPlaying() == false)){
					if (delayAnim) {
						//! タッチ時のアニメ.
						m_IconAnim.Play(m_TouchAnimName);
					}
				}
			}
		}
	}
}
