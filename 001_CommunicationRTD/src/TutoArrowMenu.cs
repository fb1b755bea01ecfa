/*
 * Shows a tutorial arrow on menu screens such as unit evolution, gacha, map and quest list. SetUp
 * activates the root, the animation object and every sprite, and can reparent under a given
 * Transform. It then picks the ArrowObject entry for the E_TYPE, moves to its m_Pos and plays the
 * clip for its animation type on m_AnimRoot. SetActive toggles only the root, so the children
 * SetUp turned on come back with it. The component disables itself in Start and has no per-frame
 * work.
 */
using UnityEngine;

public class TutoArrowMenu : MonoBehaviour {
	// Types of Arrow Object
	public enum E_TYPE{ 
		TUTO_EVO_BASE_UNIT,
		TUTO_EVO_BTN_MIX,
		TUTO_EVO_DIALOG_BTN_1, 
		TUTO_EVO_DIALOG_BTN_2, 
		TUTO_EVO_BTN_LIST,  
		TUTO_EVO_BTN_TAB,
		TUTO_GACHA_BTN_RARE, 
		TUTO_GACHA_BTN_TAB, 
		TUTO_MAP_FIELD, 
		TUTO_MAP_WORLD, 
		TUTO_QUEST_LIST_BTN,
		MAX 
	};
	
	// Serialize Class
	[System.Serializable]
	class ArrowObject {
		/// <summary>
		/// These values are serialized as integers, so m_Type in existing inspector data refers to
		/// positions in this list. QUEST_BUTTON selects the separate m_QuestBtn clip instead of a
		/// directional move.
		/// </summary>
		public enum E_ANIM_TYPE {
			MOVE_UP,
			MOVE_DOWN,
			MOVE_LEFT,
			MOVE_RIGHT,
			QUEST_BUTTON,
			MAX
		}
		
		public	E_ANIM_TYPE		m_Type;			// Animation Type
		public 	Vector3			m_Pos = Vector3.zero;
	}
	
	/// <summary>
	/// For Animation
	/// </summary>
	[SerializeField] private Animation	m_AnimRoot;
	[SerializeField] private UISprite[]	m_Sprite;
	
	[SerializeField] private ArrowObject m_TabMenu_Unit;
	[SerializeField] private ArrowObject m_TabMenu_Gacha;
	[SerializeField] private ArrowObject m_UnitMenu_Evo;
	[SerializeField] private ArrowObject m_Evo_BaseUnit;
	[SerializeField] private ArrowObject m_Evo_Btn_Mix;
	[SerializeField] private ArrowObject m_Evo_Dlg_Btn_1;
	[SerializeField] private ArrowObject m_Evo_Dlg_Btn_2;
	[SerializeField] private ArrowObject m_GachaMenu_Btn_Rare;
	[SerializeField] private ArrowObject m_World_Icon;
	[SerializeField] private ArrowObject m_Field_Icon;
	[SerializeField] private ArrowObject m_QuestList;
	

	[SerializeField] private AnimationClip m_Move_Up;
	[SerializeField] private AnimationClip m_Move_Down;
	[SerializeField] private AnimationClip m_Move_Left;
	[SerializeField] private AnimationClip m_Move_Right;
	[SerializeField] private AnimationClip m_QuestBtn;
	

	// Use this for initialization
	void Start () {
		// Disabling in Start means Update is never called. SetUp and SetActive still work because
		// they are called directly.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

	}
		
	/// <summary>
	/// Set-up tuto Arrow Object
	/// </summary>
	/// <param name="type">Type of Arrow Object. (E_TYPE)</param>
	public void SetUp(E_TYPE type, Transform parent = null) {
		// The root, the animation object and each sprite are switched on for every call, so
		// children turned off elsewhere are shown again before the clip plays.
		gameObject.SetActive (true);
		m_AnimRoot.gameObject.SetActive (true);
		int i;
		for (i = 0; i < m_Sprite.Length; i++) {
			m_Sprite[i].gameObject.SetActive(true);
		}
		
		if (parent != null) {
			transform.parent = parent;
			transform.localPosition = Vector3.zero;
		}
		
		// Select Object Data
		ArrowObject object_data;
		
		switch (type) {
		// For Unit-Evolution
		case E_TYPE.TUTO_EVO_BTN_TAB:			object_data = m_TabMenu_Unit;			break;
		case E_TYPE.TUTO_EVO_BTN_LIST:			object_data = m_UnitMenu_Evo;			break;
		case E_TYPE.TUTO_EVO_BASE_UNIT:			object_data = m_Evo_BaseUnit;			break;
		case E_TYPE.TUTO_EVO_DIALOG_BTN_1:		object_data = m_Evo_Dlg_Btn_1;			break;
		case E_TYPE.TUTO_EVO_DIALOG_BTN_2:		object_data = m_Evo_Dlg_Btn_2;			break;
		case E_TYPE.TUTO_EVO_BTN_MIX:			object_data = m_Evo_Btn_Mix;			break;

		// For Gacha
		case E_TYPE.TUTO_GACHA_BTN_TAB:			object_data = m_TabMenu_Gacha;			break;
		case E_TYPE.TUTO_GACHA_BTN_RARE:		object_data = m_GachaMenu_Btn_Rare;		break;
	
		case E_TYPE.TUTO_MAP_WORLD:				object_data = m_World_Icon;				break;
		case E_TYPE.TUTO_MAP_FIELD:				object_data = m_Field_Icon;				break;
		case E_TYPE.TUTO_QUEST_LIST_BTN:		object_data = m_QuestList;				break;
			
		// This is reached only for MAX or an out-of-range cast value, and falls back to the unit
		// tab arrow.
		default:								object_data = m_TabMenu_Unit;			break;
		}
		
		// Set Position & Play Animation
		transform.localPosition = object_data.m_Pos;				
		switch (object_data.m_Type) {
		case ArrowObject.E_ANIM_TYPE.MOVE_UP:			m_AnimRoot.clip = m_Move_Up;		break;
		case ArrowObject.E_ANIM_TYPE.MOVE_DOWN:			m_AnimRoot.clip = m_Move_Down;		break;
		case ArrowObject.E_ANIM_TYPE.MOVE_LEFT:			m_AnimRoot.clip = m_Move_Left;		break;
		case ArrowObject.E_ANIM_TYPE.MOVE_RIGHT:		m_AnimRoot.clip = m_Move_Right;		break;
		case ArrowObject.E_ANIM_TYPE.QUEST_BUTTON:		m_AnimRoot.clip = m_QuestBtn;		break;		
		// MAX or an unmapped value plays the downward move.
		default:										m_AnimRoot.clip = m_Move_Down;		break;
		}
		
		m_AnimRoot.Play ();
		
	}
	
	/// <summary>
	/// Sets the active state of the arrow object.
	/// </summary>
	public void SetActive(bool flag) {
		gameObject.SetActive( flag );
	}

}
