/*
 * Shows a tutorial arrow during battle. SetUp picks one of eight inspector-set ArrowObject entries
 * by E_EVENT_STEP, moves this object to that entry's local position, then assigns the matching
 * AnimationClip to m_AnimRoot and plays it. SetActive shows or hides the root, the animation
 * object and the sprites together. SetUp calls it first so the arrow is visible before the clip
 * starts. The component disables itself in Start and only acts when other code calls these two
 * methods.
 */
using UnityEngine;

public class TutoArrowBattle : MonoBehaviour {

	// Enumeration
	public enum E_EVENT_STEP {
		PANEL_FIRST,									// Touch Selection at first time where any chara are chosen
		LIFE_BAR,										// View HP Gauge
		PANEL_HART,										// Touch "heart"-like Selection after choosing Unit
		LAST_TURN,										// View Last Turn
		PANEL_SLIDE,									// Touch & Slide Selection after finishing hart-selection
		UNIT_ICON,										// View Arrow that Points Unit Icon
		/// <summary>
		/// Uses the m_SkillDialog_OK entry. The switch in SetUp maps each step to its field by
		/// name, so the enum order need not match the field order.
		/// </summary>
		SKIL_DIALOG,					
		TOTAL_SOUL,										// View Number of souls depending 5 hearts
		MAX
	}

	// serializable class
	// Animation Types
	[System.Serializable]
	class ArrowObject {
		/// <summary>
		/// Unity stores the serialized m_Type as the enum's integer value, so inserting or
		/// reordering members here changes which clip existing inspector data selects.
		/// </summary>
		public enum E_ANIM_TYPE {
			MOVE_UP,
			MOVE_DOWN,
			MOVE_LEFT,
			MOVE_RIGHT,
			MOEV_SLIDE,
			MAX
		}
		
		public	E_ANIM_TYPE m_Type;
		public	Vector3 m_Pos = Vector3.zero;		
	}
	
	[SerializeField] private Animation	m_AnimRoot;
	[SerializeField] private UISprite[]	m_Sprite;
	[SerializeField] private AnimationClip m_Move_Up;
	[SerializeField] private AnimationClip m_Move_Down;
	[SerializeField] private AnimationClip m_Move_Left;
	[SerializeField] private AnimationClip m_Move_Right;
	[SerializeField] private AnimationClip m_Move_Slide;

	[SerializeField] private ArrowObject m_SelectPanel_First;
	[SerializeField] private ArrowObject m_LifeBar;
	[SerializeField] private ArrowObject m_SelectPanel_Hart;
	[SerializeField] private ArrowObject m_EnemyTurnCount;
	[SerializeField] private ArrowObject m_SelectPanel_Slide;
	[SerializeField] private ArrowObject m_SelectUnitIcon;
	[SerializeField] private ArrowObject m_TotalSoul;
	[SerializeField] private ArrowObject m_SkillDialog_OK;
	

	void Start () {
		enabled = false;
	}
	
	/// <summary>
	/// Set-Up Animation used in Battle
	/// </summary>
	/// <param name="type">Type. (E_EVENT_STEP)</param>
	/// <param name="parent">Parent.</param>
	public void		SetUp(E_EVENT_STEP type, Transform parent = null) {
		SetActive (true);
		if (parent != null) {
			transform.parent = parent;
			transform.localPosition = Vector3.zero;
		}
		ArrowObject object_data;
		switch (type) {
		case E_EVENT_STEP.PANEL_FIRST:  object_data = m_SelectPanel_First;		break;
		case E_EVENT_STEP.LIFE_BAR:  	object_data = m_LifeBar;				break;
		case E_EVENT_STEP.PANEL_HART:  	object_data = m_SelectPanel_Hart;		break;
		case E_EVENT_STEP.LAST_TURN:  	object_data = m_EnemyTurnCount;			break;
		case E_EVENT_STEP.PANEL_SLIDE:	object_data = m_SelectPanel_Slide;		break;
		case E_EVENT_STEP.UNIT_ICON:	object_data = m_SelectUnitIcon;			break;
		case E_EVENT_STEP.SKIL_DIALOG:	object_data = m_SkillDialog_OK;			break;
		case E_EVENT_STEP.TOTAL_SOUL:	object_data = m_TotalSoul;				break;

		// MAX, or any out-of-range value cast to E_EVENT_STEP, falls back to the first-panel
		// arrow.
		default:					object_data = m_SelectPanel_First;				break;
		}	
		// Set Position & Play Animation
		transform.localPosition = object_data.m_Pos;				
		switch (object_data.m_Type) {
		case ArrowObject.E_ANIM_TYPE.MOVE_UP:			m_AnimRoot.clip = m_Move_Up;		break;
		case ArrowObject.E_ANIM_TYPE.MOVE_DOWN:			m_AnimRoot.clip = m_Move_Down;		break;
		case ArrowObject.E_ANIM_TYPE.MOVE_LEFT:			m_AnimRoot.clip = m_Move_Left;		break;
		case ArrowObject.E_ANIM_TYPE.MOVE_RIGHT:		m_AnimRoot.clip = m_Move_Right;		break;
		case ArrowObject.E_ANIM_TYPE.MOEV_SLIDE:		m_AnimRoot.clip = m_Move_Slide;		break;
			
		default:										m_AnimRoot.clip = m_Move_Down;		break;
		}
		
		m_AnimRoot.Play ();
	}

	public void SetActive(bool flag) {
		// すでに実施済みであれば終わり.
		if( gameObject.activeSelf == flag ) {
			return;
		}

		gameObject.SetActive(flag);

		// メインアニメーションオブジェクト.
		m_AnimRoot.gameObject.SetActive(flag);

		// 画像群.
		for( int i = 0; i < m_Sprite.Length; ++i ) {
			m_Sprite[i].gameObject.SetActive(flag);
		}
	}

}
