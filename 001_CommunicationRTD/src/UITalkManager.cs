using UnityEngine;

/// <summary>
/// Plays the story talks (a speaker's name and a line per page) over the menus. Play fetches the
/// talk from the server unless it is already at hand, shows its lines one by one as the player
/// taps, and at the end marks the talk as read (its flag in the player's talk_dialog_read_flags)
/// and tells the server so. IsEnd is true while no talk plays.
/// </summary>
public class UITalkManager : Singleton<UITalkManager>
{
	/// <summary>
	/// A talk ready to play: its id and its lines in order.
	/// </summary>
	public class TalkData
	{
		public uint talk_id;
		public MasterDataRTD.TalkDialogData.TalkLine[] lines;
	}

	private enum E_STATE
	{
		NONE,		// 再生していない
		LOAD,		// サーバーから取得中
		SHOW,		// 表示中
	}

	[SerializeField]
	private GameObject m_Root;

	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelText;

	/// <summary>Black backing for a talk played over a dark screen.</summary>
	[SerializeField]
	private UISprite m_BlackBG;

	private E_STATE m_State = E_STATE.NONE;
	private uint m_TalkID;
	private TalkData m_Data;
	private int m_LineIndex;

	/// <summary>
	/// Turns a talk from the server into one ready to play; null when there is none.
	/// </summary>
	public static TalkData ConvertTalkData(ref MasterDataRTD.TalkDialogData data, uint talkID)
	{
		if (data == null)
		{
			return null;
		}
		TalkData talkData = new TalkData();
		talkData.talk_id = (data.talk_id != 0u) ? data.talk_id : talkID;
		talkData.lines = (data.talk_list != null) ? data.talk_list : new MasterDataRTD.TalkDialogData.TalkLine[0];
		return talkData;
	}

	protected override void Awake()
	{
		base.Awake();
		SetWindowVisible(false);
		SetBlackBG(false);
	}

	/// <summary>
	/// Starts the talk talkID; with blackBG the talk shows on a black backing.
	/// </summary>
	public void Play(uint talkID, bool blackBG)
	{
		m_TalkID = talkID;
		m_LineIndex = 0;
		m_Data = null;
		SetWindowVisible(false);
		SetBlackBG(blackBG);
		if (ClientData.m_TalkDataTemp != null && ClientData.m_TalkDataTemp.talk_id == talkID)
		{
			StartShow(ClientData.m_TalkDataTemp);
			return;
		}
		ClientData.m_RequestTalkID = talkID;
		StartCoroutine(Singleton<ComManager>.Instance.GetTalkData());
		m_State = E_STATE.LOAD;
	}

	public bool IsEnd()
	{
		return m_State == E_STATE.NONE;
	}

	/// <summary>
	/// True when the talk with read flag flagNo has been read.
	/// </summary>
	public bool IsRead(int flagNo)
	{
		CommunicationRTD.ComPlayerData player = ClientData.m_ComPlayerData;
		if (player == null || player.talk_dialog_read_flags == null || flagNo < 0 || player.talk_dialog_read_flags.Length <= flagNo / 8)
		{
			return false;
		}
		return (player.talk_dialog_read_flags[flagNo / 8] & (1 << (flagNo % 8))) != 0;
	}

	private void Update()
	{
		switch (m_State)
		{
		case E_STATE.LOAD:
			if (ComManager.IsEnd())
			{
				TalkData data = ClientData.m_TalkDataTemp;
				if (data != null && data.talk_id == m_TalkID)
				{
					StartShow(data);
				}
				else
				{
					// A talk that could not be fetched is skipped.
					Debug.LogWarning(">Talk " + m_TalkID.ToString() + " not found");
					Finish(false);
				}
			}
			break;
		case E_STATE.SHOW:
			if (Singleton<InputHelper>.Instance != null && Singleton<InputHelper>.Instance.TouchBegin())
			{
				UIBase.PlaySE_OK();
				m_LineIndex++;
				if (m_LineIndex < m_Data.lines.Length)
				{
					ShowLine();
				}
				else
				{
					Finish(true);
				}
			}
			break;
		}
	}

	private void StartShow(TalkData data)
	{
		m_Data = data;
		m_LineIndex = 0;
		if (m_Data.lines == null || m_Data.lines.Length == 0)
		{
			Finish(true);
			return;
		}
		m_State = E_STATE.SHOW;
		SetWindowVisible(true);
		ShowLine();
	}

	private void ShowLine()
	{
		MasterDataRTD.TalkDialogData.TalkLine line = m_Data.lines[m_LineIndex];
		if (m_LabelName != null)
		{
			m_LabelName.text = (line != null) ? line.name : string.Empty;
		}
		if (m_LabelText != null)
		{
			m_LabelText.text = (line != null) ? line.text : string.Empty;
		}
	}

	/// <summary>
	/// Ends the talk; a talk that was shown to its end is marked as read here and on the server.
	/// </summary>
	private void Finish(bool played)
	{
		SetWindowVisible(false);
		SetBlackBG(false);
		m_State = E_STATE.NONE;
		m_Data = null;
		if (!played)
		{
			return;
		}
		MasterDataRTD.TalkDialogHeaderMaster header = ClientData.GetTalkDialogHeaderMaster(m_TalkID);
		if (header != null && !IsRead(header.flag_no))
		{
			SetRead(header.flag_no);
			ClientData.m_RequestTalkID = m_TalkID;
			StartCoroutine(Singleton<ComManager>.Instance.ReadTalkDialog());
		}
	}

	private void SetRead(int flagNo)
	{
		CommunicationRTD.ComPlayerData player = ClientData.m_ComPlayerData;
		if (player == null || player.talk_dialog_read_flags == null || flagNo < 0 || player.talk_dialog_read_flags.Length <= flagNo / 8)
		{
			return;
		}
		player.talk_dialog_read_flags[flagNo / 8] |= (byte)(1 << (flagNo % 8));
	}

	private void SetWindowVisible(bool window)
	{
		// The window is a child: the manager itself stays active to run the talk.
		if (m_Root != null && m_Root != gameObject)
		{
			m_Root.SetActive(window);
		}
	}

	private void SetBlackBG(bool enable)
	{
		if (m_BlackBG != null)
		{
			m_BlackBG.enabled = enable;
		}
	}
}
