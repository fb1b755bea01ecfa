/*
 * Shows the next floor's quest name and waits for a choice. Select keeps the first button pressed
 * and starts the close animation; Update waits for it to stop, sets isFinish and deactivates the
 * object, so a caller polls button and isFinish. Init clears both and must run before each
 * showing.
 */
using UnityEngine;

/// <summary>
/// 階段を見つけたときの確認。次の階層(クエスト)の名前を出し、進む(Ok)か止まる(Cancel)かを選ばせる。
/// 選んだボタンは button に残り、閉じる動きが終わると isFinish が立ってダイアログは消える。
/// </summary>
public class UIDiscoverDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel m_QuestName;		// 次の階層の名前
	[SerializeField]
	private UILabel m_QuestNameSub;		// 次の階層の副題
	[SerializeField]
	private Animation m_Anim;
	[SerializeField]
	private string m_CloseAnimName = "dialog_close";	// 閉じる動き

	public DlgButton button = DlgButton.None;	// 選ばれたボタン(まだならNone)
	public bool isFinish = false;				// 閉じ終わったか

	private bool m_IsClosing;

	/// <summary>
	/// 開いたときの初期化
	/// </summary>
	/// <param name="questID">次の階層のクエストID</param>
	public void Init(int questID)
	{
		button = DlgButton.None;
		isFinish = false;
		m_IsClosing = false;

		MasterDataRTD.QuestMaster quest = ClientData.GetQuestMasterFromQuestID(questID);
		if (null != m_QuestName)
		{
			m_QuestName.text = (null != quest) ? quest.name : "";
		}
		if (null != m_QuestNameSub)
		{
			m_QuestNameSub.text = (null != quest) ? quest.name_sub : "";
		}
	}

	public void ClickOK()
	{
		Select(DlgButton.Ok);
	}

	public void ClickCancel()
	{
		Select(DlgButton.Cancel);
	}

	private void Select(DlgButton selected)
	{
		// Only the first press counts; later taps while closing are dropped.
		if (DlgButton.None != button || m_IsClosing)
		{
			return;
		}
		button = selected;
		m_IsClosing = true;
		if (null == m_Anim)
		{
			m_Anim = GetComponent<Animation>();
		}
		if (null != m_Anim && null != m_Anim.GetClip(m_CloseAnimName))
		{
			m_Anim.Play(m_CloseAnimName);
		}
	}

	private void Update()
	{
		if (!m_IsClosing || isFinish)
		{
			return;
		}
		// Without an Animation or the close clip, nothing plays and the dialog finishes on the
		// next frame.
		if (null != m_Anim && m_Anim.isPlaying)
		{
			return;
		}
		isFinish = true;
		m_IsClosing = false;
		// This turns off the whole hierarchy, which also stops this Update.
		gameObject.SetActiveRecursively(false);
	}
}
