/*
 * Dialog that shows the tree level and lets the player level the tree up by spending specific
 * units. DialogOpen passes the required unit master IDs to SetTreeLevel, which either shows the
 * max-level message or calls SetLvUpUnitData. SetLvUpUnitData filters the IDs and asks
 * CheckDialogState for one eligible owned instance per ID. It colors each icon by whether an
 * instance was found and enables the level-up button only if all were found. OnButton_TreeLvUp
 * hands the found instance IDs to the tree data and requests the level-up. After that, m_TouchLvUp
 * blocks both buttons, Show closes the dialog once the scene reports the level-up done, and Hide
 * then starts the level-up effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDialogYTPlayerInfo : UIDialogBase
{
	[SerializeField] UISprite[] m_UnitIcon;
	[SerializeField] GameObject[] m_LvMaxUI;
	[SerializeField] Color m_HaveUnitColor;
	[SerializeField] Color m_NotHaveUnitColor;

	List<int> m_LvUpUnits;
	ulong[] m_LvUseUnitInstanceID;
	[SerializeField] UILabel m_TreeLevel;
	[SerializeField] UILabel m_NowHervestNum;
	[SerializeField] UILabel m_MaxHervestNum;
	bool m_TouchLvUp;
	YorishiroTreeData m_Data;

	[SerializeField] UISprite m_LvUpBtn;
	[SerializeField] UILabel m_LvUpBtnLabel;
	[SerializeField] BoxCollider m_LvUpBtnCollider;
	[SerializeField] Color m_DontLvUpBtnColor;
	[SerializeField] Color m_DontLvUpLblColor;
	[SerializeField] SceneYorishiroTree m_YTScene;
	[SerializeField] UITreeLevelUp m_LevelUpUI;

	/// <summary>
	/// Returns one slot per entry of m_LvUpUnits, holding the instance_id of an owned unit with
	/// that master ID, or 0 if none qualifies. Units marked favorite or in the main party are
	/// skipped. Each owned unit fills at most one slot, so a master ID listed twice needs two
	/// separate instances. loop counts the unfilled slots and ends the scan early once it reaches
	/// 0. m_LvUpUnits must be filled first, as SetLvUpUnitData does.
	/// </summary>
	public ulong[] CheckDialogState()
	{
		ulong[] unitids = new ulong[m_LvUpUnits.Count];
		int loop = m_LvUpUnits.Count;

		if (ClientData.m_PlayerUnits == null)
		{
			return unitids;
		}

		/* ユニットの検索を行う  */
		for (int i = 0; i < ClientData.m_PlayerUnits.Count; ++i)
		{
			MasterDataRTD.UnitData playerUnit = ClientData.m_PlayerUnits[i];
			/* お気に入りがオフでないといけない  */
			if (playerUnit.favorite == 1)
			{
				continue;
			}

			/* パーティ構成でない  */
			if (ClientData.m_PartyInfo.IsSameMainMember(playerUnit.instance_id))
			{
				continue;
			}

			/* 指定されたユニットボタンをさしていないか確認する  */
			for (int l = 0; l < m_LvUpUnits.Count; l++)
			{
				/* 既に決まっている  */
				if (unitids[l] != 0)
				{
					continue;
				}

				if (playerUnit.master.id == m_LvUpUnits[l])
				{
					unitids[l] = playerUnit.instance_id;
					loop--;
					break;
				}
			}

			if (loop <= 0)
			{
				break;
			}
		}

		return unitids;
	}

	void SetTreeLevel(int[] unitID)
	{
		m_Data = YorishiroTreeData.GetInstance();
		m_TreeLevel.text = m_Data.m_Tree.level.ToString();

		// At level 14 or higher, or with no unit list, the max-level UI is shown, every icon is
		// hidden and the button is disabled through its collider.
		if ((14 <= m_Data.m_Tree.level) || unitID == null)
		{
			/* MAXレベルの覗木なのでメッセージ表示する  */
			for (int i = 0; i < m_LvMaxUI.Length; i++)
				m_LvMaxUI[i].SetActive(true);

			/* 覗木のメッセージ表示中なので選択できるユニットはない  */
			for (int i = 0; i < m_UnitIcon.Length; i++)
				m_UnitIcon[i].gameObject.SetActive(false);

			m_LvUpBtn.color = m_DontLvUpBtnColor;
			m_LvUpBtnLabel.color = m_DontLvUpLblColor;
			m_LvUpBtnCollider.enabled = false;
		}
		else
		{
			/* 覗木のレベルアップ判定 */
			if (SetLvUpUnitData(unitID))
			{
				m_LvUpBtn.color = Color.white;
				m_LvUpBtnLabel.color = Color.white;
				m_LvUpBtnCollider.enabled = true;
			}
			else
			{
				m_LvUpBtn.color = m_DontLvUpBtnColor;
				m_LvUpBtnLabel.color = m_DontLvUpLblColor;
				m_LvUpBtnCollider.enabled = false;
			}

			/* MAXレベルではないのでメッセージを隠す  */
			for (int i = 0; i < m_LvMaxUI.Length; i++)
				m_LvMaxUI[i].SetActive(false);
		}

		// Reset here so a reopened dialog accepts the level-up and close buttons again.
		m_TouchLvUp = false;
	}

	public void DialogOpen(int[] unitID)
	{
		// Returns without opening only when the dialog is not closed and more unit IDs are given
		// than there are icons.
		if (IsStatus() != eStatus.STATUS_CLOSE && m_UnitIcon.Length < unitID.Length)
		{
			return;
		}

		SetTreeLevel(unitID);

		DialogOpen();
	}
	/// <summary>
	/// Keeps only IDs that are positive and have a master record, and icon i shows the i-th kept
	/// ID; for example, {101, 0, 205} fills icons 0 and 1 and hides the rest. Returns false if any
	/// shown unit has no usable instance, and true when no units are listed.
	/// </summary>
	public bool SetLvUpUnitData(int[] unitID)
	{
		bool CrossState = true;
		if (m_LvUpUnits == null)
			m_LvUpUnits = new List<int>(10);
		else
			m_LvUpUnits.Clear();

		for (int i = 0; i < unitID.Length; i++)
		{
			/* 空ならばOFF  */
			if (unitID[i] <= 0)
			{
				continue;
			}
	
			/* ユニットの種類マスタデータ取得  */
			MasterDataRTD.UnitMaster master = ClientData.GetUnitMasterRecord(unitID[i]);
			if (master == null)
			{
				continue;
			}
	
			m_LvUpUnits.Add(unitID[i]);
		}

		// Stored because OnButton_TreeLvUp sends these instance IDs. Its length equals
		// m_LvUpUnits.Count, so indexing by i below stays in range.
		m_LvUseUnitInstanceID = CheckDialogState();

		for (int i = 0; i < m_UnitIcon.Length; i++)
		{
			if(i >= m_LvUpUnits.Count)
			{
				m_UnitIcon[i].gameObject.SetActive(false);
				continue;
			}

			/* ユニットの種類マスタデータ取得  */
			MasterDataRTD.UnitMaster master = ClientData.GetUnitMasterRecord(m_LvUpUnits[i]);
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon[i], master.icon_name);
			m_UnitIcon[i].gameObject.SetActive(true);

			if(m_LvUseUnitInstanceID[i] != 0)
			{
				m_UnitIcon[i].color = m_HaveUnitColor;
			}
			else
			{
				m_UnitIcon[i].color = m_NotHaveUnitColor;
				CrossState = false;
			}
		}
		return CrossState;
	}

    protected override void Open()
    {
		m_NowHervestNum.text = ChibishiroManager.GetCreateChibiNum().ToString();
        m_MaxHervestNum.text = ChibishiroManager.GetCreateChibiMax().ToString();
    }

    protected override void Show()
    {
		// Only after a level-up was requested and the scene reports it finished does the dialog
		// fade out the scene objects and close itself.
		if(m_TouchLvUp && SceneYorishiroTree.IsLevelupEnd())
		{
			ChibishiroManager.FadeOut();
			TreeManager.FadeOut();
			CloseRequest();
		}
	}

	protected override void Hide()
	{
		/* ここで進化演出のアニメーションを行わせる  */
		if(m_TouchLvUp)
		{
			// This runs as the dialog closes; the tree evolution effect starts only when the close
			// follows a level-up request.
			m_LevelUpUI.StartTreeLevelUpUI();
		}
	}

	public void OnButton_TreeLvUp()
	{
		// Ignored after the first press so the request and the unit list are not sent twice.
		if(m_TouchLvUp)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		// Depends on m_Data and m_LvUseUnitInstanceID having been set by SetTreeLevel and
		// SetLvUpUnitData, which also decide whether this button's collider is enabled. Slots
		// holding 0 are left out of the list.
		if (m_Data.m_TreeLevelupUnits == null)
		{
			m_Data.m_TreeLevelupUnits = new List<ulong>(m_LvUseUnitInstanceID.Length);
		}
		else
		{
			m_Data.m_TreeLevelupUnits.Clear();
		}
		for (int i = 0; i < m_LvUseUnitInstanceID.Length; i++)
		{
			if (m_LvUseUnitInstanceID[i] == 0)
			{
				continue;
			}
			m_Data.m_TreeLevelupUnits.Add(m_LvUseUnitInstanceID[i]);
		}
		SceneYorishiroTree.RequestLevelupTree();
		// Set after the request is made. It also makes OnButton_Close return early, so from here
		// the dialog closes only through Show.
		m_TouchLvUp = true;
	}

	public void OnButton_Close()
	{
		if(m_TouchLvUp)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		CloseRequest();
	}
}
