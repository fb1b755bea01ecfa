/*
 * Shows a message dialog whose label and OK button appear only after the open animation finishes.
 * Open, Close and ClickOK start an animation, set OPEN or CLOSE and enable the component. Update
 * then waits for the animation to stop, moves to STAY or DEACTIVE, and disables itself, so callers
 * can poll state. Closing leaves the GameObject active.
 */
using UnityEngine;

public class Dialog_HitMessage : MonoBehaviour
{
	public enum E_DIALOG_STATE
	{
		STAY = 0,
		OPEN,
		CLOSE,
		DEACTIVE,
		MAX,
	} ;
	
	[SerializeField]
	private UILabel				m_Label_Msg;

	[SerializeField]
	private UIButton			m_Btn_OK;

	[SerializeField]
	private E_DIALOG_STATE m_State = new E_DIALOG_STATE();

	// Use this for initialization
	void Awake ()
	{
		// Starts disabled and DEACTIVE, so Update does nothing until Open is called.
		enabled = false;
		m_State = E_DIALOG_STATE.DEACTIVE;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (animation.isPlaying == false)
		{
			switch (m_State)
			{
			case E_DIALOG_STATE.OPEN:
				m_Label_Msg.enabled = true;
				m_Btn_OK.gameObject.SetActiveRecursively(true);
				m_State = E_DIALOG_STATE.STAY;
				this.enabled = false;
				break;

			case E_DIALOG_STATE.CLOSE:
				m_State = E_DIALOG_STATE.DEACTIVE;
				this.enabled = false;
				break;
			// Any idle state simply turns updates off again.
			case E_DIALOG_STATE.STAY:
			case E_DIALOG_STATE.DEACTIVE:
				this.enabled = false;
				break;
			}
		}
	}

	// Dialog_HitMessage が開く動作を行います。
	public void Open()
	{
		gameObject.SetActiveRecursively(true);	
		animation.Play("dialog_open");

		m_Btn_OK.gameObject.SetActiveRecursively(false);
		m_Label_Msg.enabled = false;
		
		this.enabled = true;
		m_State = E_DIALOG_STATE.OPEN;
	}
	
	// Dialog_HitMessage　が閉じる動作を行います。
	public void Close()
	{
		animation.Play("dialog_close");
		this.enabled = true;
		m_State = E_DIALOG_STATE.CLOSE;
	}
	
	// Dialog_HitMessage　がOK選択された時の動作を行います。
	public void ClickOK()
	{
		animation.Play("dialog_close");
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		this.enabled = true;
		m_State = E_DIALOG_STATE.CLOSE;
	}

	// 現在のステートを取得
	public E_DIALOG_STATE state
	{
		get
		{
			return m_State;
		}
	}

	/// <summary>
	/// Can be set before or after Open. The label is enabled only once the open animation ends.
	/// </summary>
	public void SetMessage(string msg )
	{
		m_Label_Msg.text = msg;
	}

}
