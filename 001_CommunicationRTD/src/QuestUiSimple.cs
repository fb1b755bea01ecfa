/*
 * Shows a UI object and plays an optional legacy Animation on it, with a two-value state that
 * Update checks each frame. Play activates the object, starts the animation and enters the
 * animating state; End stops the animation, deactivates the object and returns to hidden. While
 * animating, UpdateAnimation calls End once the animation has stopped, but only when
 * m_ContinueDisplayAfterAnimating is false; otherwise the object stays visible until End is
 * called. Subclasses can override the lifecycle hooks and UpdateAnimation.
 */
using UnityEngine;

//==================================================================
/*!
 @class		QuestUiSimple
 @brief		クエスト用のシンプルなUI
*/
//==================================================================
public class QuestUISimple : MonoBehaviour
{
	/*!
	 * @brief	メニューのステート
	 */
	enum E_STATE
	{
		HIDE = 0,
		ANIM,			//アニメーション中
	}

	/// <summary>
	/// Optional: every use checks it for null, so a panel without an animation still shows and
	/// hides.
	/// </summary>
	public Animation m_AnimRoot;
	
	E_STATE m_State;

	//!<アニメーション終了後に表示「後」とするか(true=する,false=しない=アニメーション終了とともに非アクティブにする)
	public bool m_ContinueDisplayAfterAnimating = true;

	//-------------------------------------------------------------------
	/*!
	 @brief	初期化
	*/
	//-------------------------------------------------------------------
	protected virtual void Awake()
	{
	}

	//-------------------------------------------------------------------
	/*!
			@brief	初期化
	*/
	//-------------------------------------------------------------------
	protected virtual void Start () 
	{
	}
	
	//-------------------------------------------------------------------
	/*!
	 @brief	終了処理
	*/
	//-------------------------------------------------------------------
	protected virtual void OnDestroy()
	{
	}

	//-------------------------------------------------------
	/*!
		@brief	start
	*/
	//-------------------------------------------------------
	public virtual void Play()
	{
		//アクティブにする
		gameObject.SetActive(true);

		if (m_AnimRoot != null)
		{
			m_AnimRoot.Play();
		}

		//更新状態にする
		m_State = E_STATE.ANIM;
	}
	
	//-------------------------------------------------------
	/*!
	 @brief	終了
	*/
	//-------------------------------------------------------
	public virtual void End()
	{
		if (m_AnimRoot != null)
		{
			m_AnimRoot.Stop();
		}

		//非アクティブにする
		gameObject.SetActive(false);

		//非表示にする
		m_State = E_STATE.HIDE;
	}
	
	//-------------------------------------------------------
	/*!
		@brief	アニメ中か調べる
	*/
	//-------------------------------------------------------
	public bool IsPlaying()
	{
		// With no Animation assigned this reports false, so a panel not set to stay displayed is
		// ended on the first Update after Play.
		if (m_AnimRoot == null)
			return false;

		return  m_AnimRoot.isPlaying;
	}

	//-------------------------------------------------------
	/*!
	@brief	アップデート
	*/
	//-------------------------------------------------------
	void Update () 
	{
		//status
		switch(m_State)
		{
		//隠れている
		case E_STATE.HIDE:
			break;

		//アニメ中
		case E_STATE.ANIM:
			UpdateAnimation();
			break;
		}
	}

	//-------------------------------------------------------
	/*!
	 @brief	アニメ中アップデート
	 */
	//-------------------------------------------------------
	protected virtual void UpdateAnimation()
	{
		//アニメ終わった
		if ((!m_ContinueDisplayAfterAnimating) &&
			(!IsPlaying()))
		{
			End();
		}

	}

}
