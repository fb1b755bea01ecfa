/*
 * Shows one field-map area icon from a QuestAreaMaster and passes touches to the WorldMap
 * callback. Setup positions and labels the icon, works out its marks and leaves it hidden;
 * PlayInAnim shows it and enters ANIM_IN, and Update moves to STAY when the in animation stops.
 * During ANIM_IN the collider is off and OnClick ignores touches. Visibility and the lock, new and
 * clear flags together decide which sprites are enabled.
 */
using UnityEngine;

/// <summary>
/// An area on the field map. It reports a touch as TOUCH_AREAICON (an open area, with its id),
/// TOUCH_LOCKICON (an area that is not open yet, with its id) or TOUCH_MOVEICON (an area that
/// leads to another field, with that field's id). Marks show a locked area, an area not visited
/// yet and an area whose quests are all cleared.
/// </summary>
public class UIAreaIcon : MonoBehaviour
{
	//! 各ステート.
	enum E_STATE
	{
		INIT = 0,		//! 初期化中.
		ANIM_IN,		//! INアニメ.
		STAY,			//! 待機.
	}

	[SerializeField]
	private UISprite m_SpriteIcon;				//! 表示用アイコン.
	[SerializeField]
	private UISprite m_SpriteNew;				//! 未訪問マーク.
	[SerializeField]
	private UISprite m_SpriteLock;				//! 未開放マーク.
	[SerializeField]
	private UISprite m_SpriteClear;				//! クリアマーク.
	[SerializeField]
	private UISprite m_SpriteLabelBG;			//! ラベル背景.
	[SerializeField]
	private UILabel m_Label;					//! ラベル表示.
	[SerializeField]
	private GameObject m_RootIcon;				//! アイコン階層(アニメーション).
	[SerializeField]
	private ParticleSystem m_ParticleIn;		//! 登場時パーティクル.
	[SerializeField]
	private string m_AnimInName = "fm_icon_in";
	[SerializeField]
	private string m_AnimSmallName = "fm_icon_small";
	[SerializeField]
	private string m_AnimTouchName = "fm_icon_touch";

	private readonly float ICON_POS_Z = -40f;

	private WorldMap.TouchIconEvent m_EventFunction;
	private MasterDataRTD.QuestAreaMaster m_AreaMaster;
	private BoxCollider m_TouchCollision;
	private Animation m_IconAnim;
	private E_STATE m_State = E_STATE.INIT;
	private bool m_IsVisible;
	private bool m_IsLock;
	private bool m_IsNew;
	private bool m_IsClear;

	private void OnDestroy()
	{
		m_EventFunction = null;
		m_AreaMaster = null;
		m_TouchCollision = null;
		m_IconAnim = null;
	}

	private void Update()
	{
		if (m_State == E_STATE.ANIM_IN)
		{
			if (null == m_IconAnim || !m_IconAnim.isPlaying)
			{
				// Touches are taken only once the icon has come in.
				if (null != m_TouchCollision)
				{
					// Uses the current visibility, so an icon hidden during the animation stays
					// untouchable.
					m_TouchCollision.enabled = m_IsVisible;
				}
				m_State = E_STATE.STAY;
			}
		}
	}

	//! 基本設定.
	public void Setup(MasterDataRTD.QuestAreaMaster areaMaster)
	{
		m_AreaMaster = areaMaster;
		m_TouchCollision = gameObject.GetComponent<BoxCollider>();
		// The animation is taken from m_RootIcon when set, otherwise from this object.
		m_IconAnim = (null != m_RootIcon) ? m_RootIcon.GetComponent<Animation>() : gameObject.GetComponent<Animation>();

		Vector3 p = new Vector3(areaMaster.icon_pos_x, areaMaster.icon_pos_y, ICON_POS_Z);
		// The master's map coordinates are converted in place into field-map coordinates.
		UIFieldMap.ConvertFieldMapPos(ref p);
		transform.localScale = Vector3.one;
		transform.localPosition = p;

		if (null != m_SpriteIcon)
		{
			m_SpriteIcon.spriteName = areaMaster.icon_texture;
			UIUtil.SetIconAtlas(ref m_SpriteIcon);
		}
		if (null != m_Label)
		{
			m_Label.text = areaMaster.name;
		}
		UpdateStatusIcon();
		// Setup ends in STAY and hidden, so the collider stays off until SetVisible(true) or
		// PlayInAnim.
		m_State = E_STATE.STAY;
		SetVisible(false);
	}

	//! 動作イベントを設定.
	public void SetFunction(WorldMap.TouchIconEvent func)
	{
		m_EventFunction = func;
	}

	//! 表示状態の更新(未開放・未訪問・クリア).
	public void UpdateStatusIcon()
	{
		if (null == m_AreaMaster)
		{
			return;
		}
		m_IsLock = UtilQuest.IsAreaLock(m_AreaMaster);
		// New and clear marks apply only to open areas whose move_field_id is 0; locked areas and
		// field-move icons get neither.
		m_IsNew = !m_IsLock && m_AreaMaster.move_field_id == 0 && ClientData.GetQuestAreaNewFlag(m_AreaMaster.flag_no);
		m_IsClear = !m_IsLock && m_AreaMaster.move_field_id == 0 && ClientData.GetAreaClearComplete((int)m_AreaMaster.id, true);
		UpdateSprites();
	}

	private void UpdateSprites()
	{
		if (null != m_SpriteIcon) m_SpriteIcon.enabled = m_IsVisible;
		if (null != m_SpriteLabelBG) m_SpriteLabelBG.enabled = m_IsVisible;
		if (null != m_Label) m_Label.enabled = m_IsVisible;
		if (null != m_SpriteLock) m_SpriteLock.enabled = m_IsVisible && m_IsLock;
		if (null != m_SpriteNew) m_SpriteNew.enabled = m_IsVisible && m_IsNew;
		// The clear mark is hidden while the new mark shows, so the two never appear together.
		if (null != m_SpriteClear) m_SpriteClear.enabled = m_IsVisible && m_IsClear && !m_IsNew;
	}

	//! 描画のON/OFF.
	public void SetVisible(bool enable)
	{
		m_IsVisible = enable;
		UpdateSprites();
		if (null != m_TouchCollision)
		{
			// Even a visible icon keeps its collider off during the in animation.
			m_TouchCollision.enabled = enable && m_State != E_STATE.ANIM_IN;
		}
	}

	//! アルファ値をまとめて設定.
	public void SetAlpha(float alpha)
	{
		UISprite[] sprites = new UISprite[] { m_SpriteIcon, m_SpriteNew, m_SpriteLock, m_SpriteClear, m_SpriteLabelBG };
		for (int i = 0; i < sprites.Length; i++)
		{
			if (null == sprites[i])
			{
				continue;
			}
			Color color = sprites[i].color;
			color.a = alpha;
			sprites[i].color = color;
		}
		if (null != m_Label)
		{
			// The label is handled apart because it is a UILabel, not a UISprite.
			Color labelColor = m_Label.color;
			labelColor.a = alpha;
			m_Label.color = labelColor;
		}
	}

	//! 登場演出.
	public void PlayInAnim()
	{
		// SetVisible runs before the state change and would enable the collider, so it is turned
		// off again below.
		SetVisible(true);
		m_State = E_STATE.ANIM_IN;
		if (null != m_TouchCollision)
		{
			m_TouchCollision.enabled = false;
		}
		if (null != m_IconAnim && !string.IsNullOrEmpty(m_AnimInName))
		{
			m_IconAnim.Play(m_AnimInName);
		}
		if (null != m_ParticleIn)
		{
			m_ParticleIn.Play();
		}
	}

	//! 小さく弾む演出(エリア一覧から戻った時など).
	public void PlaySmallAnim()
	{
		if (null != m_IconAnim && !string.IsNullOrEmpty(m_AnimSmallName))
		{
			m_IconAnim.Play(m_AnimSmallName);
		}
	}

	//! 再生中ならtrue.
	public bool IsPlaying()
	{
		if (m_State == E_STATE.ANIM_IN)
		{
			return true;
		}
		// True during ANIM_IN or while any clip, such as the touch or small clip, is playing.
		return null != m_IconAnim && m_IconAnim.isPlaying;
	}

	//! クリックイベント.
	private void OnClick()
	{
		if (null == m_EventFunction || null == m_AreaMaster || !m_IsVisible || m_State == E_STATE.ANIM_IN)
		{
			return;
		}
		WorldMap.eIconEventType type;
		uint id;
		// Lock is checked first, so a locked move icon reports TOUCH_LOCKICON with the area id.
		if (m_IsLock)
		{
			type = WorldMap.eIconEventType.TOUCH_LOCKICON;
			id = m_AreaMaster.id;
		}
		else if (m_AreaMaster.move_field_id != 0)
		{
			type = WorldMap.eIconEventType.TOUCH_MOVEICON;
			id = (uint)m_AreaMaster.move_field_id;
		}
		else
		{
			type = WorldMap.eIconEventType.TOUCH_AREAICON;
			id = m_AreaMaster.id;
		}
		bool ret = m_EventFunction(gameObject, type, id);
		// The touch clip plays only when the callback accepts the touch and the field map is not
		// playing.
		if (ret && null != m_IconAnim && !string.IsNullOrEmpty(m_AnimTouchName) && !UIFieldMap.IsPlaying())
		{
			m_IconAnim.Play(m_AnimTouchName);
		}
	}
}
