/*
 * Base for UI screens that record input. PushButton and LongPressed store the hit object and its
 * parent for later reading, and ResetButton and ResetLongPress clear them. BaseUpdate tells a
 * subclass whether it may run its work this frame.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
	[HideInInspector]public UIBase parentUI;
	[HideInInspector] public string lastHitObjName;
	[HideInInspector] public string lastHitParentObjName;
	[HideInInspector] public GameObject lastHitGO;
	[HideInInspector] public GameObject lastHitParentGO;
	[HideInInspector] public bool isClick;
	[HideInInspector] public bool isTouch;
	[HideInInspector] public bool isLongPress;
	[HideInInspector] public string longPressedObjName;
	[HideInInspector] public string longPressedObjParentName;
	[HideInInspector] public GameObject longPressedGO;
	[HideInInspector] public GameObject longPressedParentGO;
	[HideInInspector] public LongPressButton longPressButton;
	protected int m_Mode = 0;
	protected int m_Seq = 0;
	
	public bool m_Pause;
	
	protected virtual void Start()
	{
		m_Pause = false;
		Reset();
	}
	
	/// <summary>
	/// Clears only the mode, the step and the click flag; stored hit objects and long-press state
	/// remain until ResetButton runs.
	/// </summary>
	public virtual void Reset()
	{
		m_Mode = 0;
		m_Seq = 0;
		
		isClick = false;

	}

	protected virtual bool BaseUpdate()
	{
		// Returns true only when the panel is not paused, the scene is loaded and ComManager
		// reports its work ended.
		if (m_Pause || !SceneManager.isLoaded || !ComManager.IsEnd()){
			return false;
		}
		return true;
	}
	public static void PlaySE_OK()
	{
		// Sound is skipped silently when no SoundManager instance exists.
		if(Singleton<SoundManager>.Instance != null)
		{	
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		}
	}
	
	public static void PlaySE_SELECT()
	{
		if(Singleton<SoundManager>.Instance != null)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		}
	}
	public virtual void PushButton(GameObject go)
	{
		// While paused, clicks are dropped, not queued.
		if (m_Pause) return ;

		isClick = true;
		lastHitObjName = go.name;
		// go must have a parent transform; for a root object go.transform.parent is null and this
		// line throws.
		lastHitParentObjName = go.transform.parent.name;
		lastHitGO = go;
		lastHitParentGO = go.transform.parent.gameObject;
	}

	public virtual void LongPressed(GameObject go)
	{
		if (m_Pause) return ;

		isLongPress = true;
		longPressedObjName = go.name;
		longPressedObjParentName =go.transform.parent.name;
		longPressedGO = go;
		longPressedParentGO = go.transform.parent.gameObject;
		longPressButton = InputManager.longPressButton;
	}

	public virtual void OnButtonClick(string buttonName)
	{
		if (m_Pause) return ;
	}
	
	public void SetChildColliderEnable(bool sw){
		BoxCollider[] bcList = GetComponentsInChildren<BoxCollider>();
		if(bcList != null && bcList.Length > 0){
			// GetComponentsInChildren also returns colliders on this object itself, but skips
			// inactive children, so those keep their state.
			for(int i = 0; i < bcList.Length; i++){
				bcList[i].enabled = sw;
			}
		}
	}

	public void ResetButton()
	{
		lastHitObjName = null;
		lastHitParentObjName = null;
		lastHitGO = null;
		lastHitParentGO = null;
		isClick = false;
		isTouch = false;
		// Also clears long-press state, so one call resets all recorded input.
		ResetLongPress();
	}

	public void ResetLongPress()
	{
		isLongPress = false;
		longPressedGO = null;
		longPressedParentGO = null;
		longPressedObjName = null;
		longPressedObjParentName = null;
		longPressButton = null;
	}
}
