/*
 * Shows a dialog that reveals gained units one book at a time. SetGetUnits and SetUnlockFlag
 * supply the results and the unlock flags held beforehand. Open lays out the slots through
 * IconSetUp and plays the open animation, and each NextBookOpen or BookOpenSkip call reveals
 * further slots and starts a particle effect. m_OpenCount is the shared cursor: non-null slots
 * below it show unit icons, and slots at or above it show closed books. Update runs only while
 * enabled: once the animation stops it returns the OPEN and effect states to STAY, or CLOSE to
 * DEACTIVE, and disables itself so callers can poll state.
 */
using UnityEngine;

public class Dialog_GetUnits : MonoBehaviour
{
	/// <summary>
	/// STAY means idle and ready for the next step. The three effect states differ only in which
	/// effect was started, and Update treats them alike.
	/// </summary>
	public enum E_DIALOG_STATE
	{
		STAY = 0,
		OPEN,
		CLOSE,
		DEACTIVE,
		GET_EFFECT,
		NEW_EFFECT,
		HIT_EFFECT,
		MAX,
	} ;

	[SerializeField]
	private E_DIALOG_STATE m_State = new E_DIALOG_STATE();

	[SerializeField]
	private SellUnitIcon[] m_UnitIcons;
	[SerializeField]
	private BookObj[] m_Books;

	[SerializeField]
	private ParticleSystem[]	m_Effect_Open;
	[SerializeField]
	private ParticleSystem		m_Effect_Shine;


	[SerializeField]
	private UILabel			m_Label_Msg;

	[SerializeField]
	private int m_OpenCount =0;

	[SerializeField]
	private UITexture m_HitSymbol;
	[SerializeField]
	private GameObject	m_Button_OK;

	[SerializeField]
	private MasterDataRTD.UnitData[] m_GetUnitData;

	[SerializeField]
	private ParticleSystem	m_ActiveEffect;
	/// <summary>
	/// Seconds spent waiting on the current effect. It is reset whenever a book is opened and
	/// whenever Update finds a state it has no case for.
	/// </summary>
	[SerializeField]
	private float			m_PassedTime = 0.0f;
	/// <summary>
	/// Once an effect has been waited on longer than this, Update returns to STAY even if the
	/// particle system is still playing.
	/// </summary>
	[SerializeField]
	private float			m_WaitTime_New = 0.65f;

	/// <summary>
	/// Unlock bits as they were before these units were gained. IsGetNewUnit sets a bit as its unit
	/// is revealed, so a second unit with the same flag_no counts as already owned.
	/// </summary>
	[SerializeField]
	private BitFlag			m_Pre_UnitUnlockFlag;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		// Nothing advances while the dialog animation is playing, so the effect timer only starts
		// counting after the animation ends.
		if (animation.isPlaying == false)
		{
			switch (m_State)
			{
			case E_DIALOG_STATE.OPEN:
				m_State = E_DIALOG_STATE.STAY;
				this.enabled = false;
				break;

			case E_DIALOG_STATE.CLOSE:
				gameObject.SetActiveRecursively(false);
				m_State = E_DIALOG_STATE.DEACTIVE;
				this.enabled = false;
				break;

			case E_DIALOG_STATE.GET_EFFECT:
			case E_DIALOG_STATE.NEW_EFFECT:
			case E_DIALOG_STATE.HIT_EFFECT:
				// With m_WaitTime_New at 0.65, a still-playing effect holds the state for about
				// 0.65 seconds of frames before STAY is set. An effect that stops sooner ends the
				// wait at once.
				if (m_ActiveEffect.isPlaying){
					if(m_PassedTime > m_WaitTime_New){
						m_State = E_DIALOG_STATE.STAY;
						this.enabled = false;
					}
					else{
						m_PassedTime += Time.deltaTime;
					}
				}
				else{
					m_State = E_DIALOG_STATE.STAY;
					this.enabled = false;
				}
				break;

			default:
				// In STAY or DEACTIVE the timer is cleared, but the component stays enabled.
				m_PassedTime = 0.0f;
				break;
			}
		}
	}

	void IconSetUp()
	{
		IconSetUp(m_OpenCount);
	}

	/// <summary>
	/// Rebuilds every slot for the given opened count. A non-null entry below the count shows its
	/// icon with a "+bonus" label, and one at or above the count shows a closed book for its master
	/// data. A null entry shows the hit symbol at its book's position if opened, otherwise a blank
	/// book. Slots beyond the data length are hidden.
	/// </summary>
	void IconSetUp(int openedCount)
	{
		m_OpenCount = openedCount;

		// With no data set, no slot is changed.
		if (m_GetUnitData != null)
		{
			for (int i=0; i < m_Books.Length; ++i)
			{
				if (m_GetUnitData.Length <= i || m_Books.Length <= i)
				{
					m_Books[i].isVisible = false;
				}
			}

			for (int i=0; i < m_UnitIcons.Length; ++i)
			{
				if (m_GetUnitData.Length <= i ||  m_UnitIcons.Length <= i)
				{
					m_UnitIcons[i].gameObject.SetActiveRecursively(false);
				}
			}


			m_HitSymbol.enabled=false;
			// Books and icons are indexed by data index, so both arrays must be at least as long
			// as m_GetUnitData.
			for (int i=0; i < m_GetUnitData.Length; ++i)
			{
				if (m_GetUnitData[i] != null)
				{
					if (i < m_OpenCount)
					{
						m_Books[i].isVisible = false;
						m_UnitIcons[i].gameObject.SetActiveRecursively(true);
						m_UnitIcons[i].InitIcon(m_GetUnitData[i]);
						if (m_GetUnitData[i].GetTotalBonus( )> 0)
						{
							m_UnitIcons[i].Bonus.text = "+"+m_GetUnitData[i].GetTotalBonus();
							m_UnitIcons[i].Bonus.color= GlobalDefines.Color_UnitPanel_Delux;
						}
						else
						{
							m_UnitIcons[i].Bonus.gameObject.SetActiveRecursively(false);
						}
						}
					else
					{
						m_Books[i].SetUnitData(m_GetUnitData[i].master);
						m_Books[i].isVisible = true;
						m_UnitIcons[i].gameObject.SetActiveRecursively(false);
					}
				}
				else
				{
					m_UnitIcons[i].gameObject.SetActiveRecursively(false);

					if (i < m_OpenCount)
					{
						m_Books[i].isVisible = false;
						m_HitSymbol.enabled = true;
						m_HitSymbol.transform.localPosition = m_Books[i].transform.localPosition;
					}
					else
					{
						m_Books[i].isVisible = true;
						m_Books[i].SetUnitData(null);
						m_HitSymbol.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets the cursor so the next Open starts with every book closed. The array reference itself
	/// is kept, not its contents.
	/// </summary>
	public void SetGetUnits(MasterDataRTD.UnitData[] getUnitDatas)
	{
		m_OpenCount = 0;
		m_GetUnitData = getUnitDatas;
	}

	/// <summary>
	/// Must be called before books are revealed, because IsGetNewUnit and IsNewUnit read these
	/// flags.
	/// </summary>
	public void SetUnlockFlag(ref BitFlag flags)
	{
		m_Pre_UnitUnlockFlag = flags;
	}
	
	// Dialog_GetUnits が開く動作を行います。
	public void Open()
	{
		gameObject.SetActiveRecursively(true);
		IconSetUp();

		animation.Play("dialog_open");

		// Leftover open and shine particles are stopped. The OK button and message stay hidden
		// until NextBookOpen runs out of slots.
		for (int i=0; i<m_Effect_Open.Length; ++i){
			if (m_Effect_Open[i] != null){
				m_Effect_Open[i].Stop();
			}
		}

		if (m_Effect_Shine != null){
			m_Effect_Shine.Stop();
			m_Effect_Shine.Clear();
		}

		m_Button_OK.SetActiveRecursively(false);
		m_Label_Msg.enabled = false;

		this.enabled = true;
		m_State = E_DIALOG_STATE.OPEN;
	}
	
	// Dialog_GetUnits　が閉じる動作を行います。
	public void Close()
	{
		animation.Play("dialog_close");
		this.enabled = true;
		m_State = E_DIALOG_STATE.CLOSE;
	}
	
	// Dialog_GetUnits　がOK選択された時の動作を行います。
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
	/// Reveals the slot at the cursor, advances the cursor and returns true. When no slot is left,
	/// it shows the OK button and message and returns false, so callers can loop until false. A
	/// unit whose flag was unset plays the shine over its still-visible book (NEW_EFFECT) and marks
	/// the flag. An owned unit hides its book, shows its icon, plays its open effect (GET_EFFECT)
	/// and raises MainMenu's display count. A null entry plays the shine (HIT_EFFECT).
	/// </summary>
	public bool NextBookOpen()
	{
		bool isSuccess = false;

		if (m_OpenCount < m_Books.Length && m_OpenCount < m_GetUnitData.Length)
		{
			m_PassedTime = 0.0f;

			if (m_GetUnitData[m_OpenCount] != null)
			{
				if (IsGetNewUnit(m_GetUnitData[m_OpenCount]))
				{
					
					// Only x and y come from the book. The shine keeps its own z depth.
					Vector3 pos = m_Books[m_OpenCount].transform.localPosition;
					Vector3 posEffect = m_Effect_Shine.transform.localPosition;
					pos.z = posEffect.z;
					m_Effect_Shine.transform.localPosition = pos;
					
					m_ActiveEffect = m_Effect_Shine;
					m_State = E_DIALOG_STATE.NEW_EFFECT;
					
				}
				else
				{
					m_Books[m_OpenCount].isVisible = false;
					m_ActiveEffect = m_Effect_Open[m_OpenCount];
					m_State = E_DIALOG_STATE.GET_EFFECT;


					int hitCount = MainMenu.Instance.GetDisplayNewUnit() + 1;
					MainMenu.Instance.SetDisplayNewUnit(hitCount);

					m_UnitIcons[m_OpenCount].gameObject.SetActiveRecursively(true);
					m_UnitIcons[m_OpenCount].InitIcon(m_GetUnitData[m_OpenCount]);
					if (m_GetUnitData[m_OpenCount].GetTotalBonus( )> 0)
					{
						m_UnitIcons[m_OpenCount].Bonus.text = "+"+m_GetUnitData[m_OpenCount].GetTotalBonus();
						m_UnitIcons[m_OpenCount].Bonus.color= GlobalDefines.Color_UnitPanel_Delux;
					}
					else
					{
						m_UnitIcons[m_OpenCount].Bonus.gameObject.SetActiveRecursively(false);
					}
				}
				
				m_ActiveEffect.Play(true);
				this.enabled = true;
			}
			else
			{
				Vector3 pos = m_Books[m_OpenCount].transform.localPosition;
				pos.z = m_Effect_Shine.transform.localPosition.z;
				m_Effect_Shine.transform.localPosition = pos;
				
				m_ActiveEffect = m_Effect_Shine;

				m_ActiveEffect.Play(true);
				this.enabled = true;
				m_State = E_DIALOG_STATE.HIT_EFFECT ;
			}

			isSuccess = true;
			// The cursor also moves past new units, so a later IconSetUp shows an icon for that
			// slot.
			++m_OpenCount;

		}
		else
		{
			isSuccess = false;
			m_Button_OK.SetActiveRecursively(true);
			m_Label_Msg.enabled = true;
		}

		return isSuccess;
	}

	/// <summary>
	/// Reveals every consecutive already-owned unit from the cursor in one call. It stops with the
	/// cursor on the first null or new entry, leaving that entry's effect to NextBookOpen. It
	/// returns true if at least one unit was revealed. Example: flags set for entries 0 and 1 but
	/// not 2, cursor at 0: entries 0 and 1 are revealed, m_ActiveEffect ends as effect 1, and the
	/// cursor stops at 2.
	/// </summary>
	public bool BookOpenSkip()
	{
		bool isSuccess = false;

		for (int i = m_OpenCount; i < m_Books.Length; ++i)
		{
			// Entries past the data length are skipped rather than ending the loop, and the cursor
			// does not move for them.
			if(m_GetUnitData.Length <= i){
				continue;
			}
			if (m_GetUnitData[i] == null || IsNewUnit(m_GetUnitData[i]))
			{
				m_OpenCount = i;
				break;
			}

			m_PassedTime = 0.0f;

			++m_OpenCount;

			m_Books[i].isVisible = false;
			m_ActiveEffect = m_Effect_Open[i];
			m_State = E_DIALOG_STATE.GET_EFFECT;

			m_UnitIcons[i].gameObject.SetActiveRecursively(true);
			m_UnitIcons[i].InitIcon(m_GetUnitData[i]);
			int hitCount = MainMenu.Instance.GetDisplayNewUnit() + 1;
			MainMenu.Instance.SetDisplayNewUnit(hitCount);		
			if (m_GetUnitData[i].GetTotalBonus( )> 0)
			{
				m_UnitIcons[i].Bonus.text = "+"+m_GetUnitData[i].GetTotalBonus();
				m_UnitIcons[i].Bonus.color= GlobalDefines.Color_UnitPanel_Delux;
			}
			else
			{
				m_UnitIcons[i].Bonus.gameObject.SetActiveRecursively(false);
			}

			m_State = E_DIALOG_STATE.GET_EFFECT;
			m_ActiveEffect.Play(true);
			this.enabled = true;

			isSuccess = true;


		}

		return isSuccess;
	}



	/// <summary>
	/// Tests and sets in one step. It is true only the first time a flag_no is seen, so two calls
	/// for one unit give true, then false.
	/// </summary>
	private bool IsGetNewUnit(MasterDataRTD.UnitData data)
	{
		bool isSuccess = false;
		isSuccess = (m_Pre_UnitUnlockFlag.GetBit(data.master.flag_no) == false);

		if (isSuccess)
		{
			m_Pre_UnitUnlockFlag.SetBit(data.master.flag_no,true);
		}

		return isSuccess;
	}

	/// <summary>
	/// Same test without setting the bit, so BookOpenSkip can check a unit without marking it.
	/// </summary>
	private bool IsNewUnit(MasterDataRTD.UnitData data)
	{
		return (m_Pre_UnitUnlockFlag.GetBit(data.master.flag_no) == false);
	}



	// 選択された（仮でOpenにしている）ユニットを返す
	public MasterDataRTD.UnitData GetFocusUnit(){
		// The entry just before the cursor is the one most recently revealed.
		return m_GetUnitData[m_OpenCount-1];
	}
}
