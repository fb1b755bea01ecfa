using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party selector of the party and quest confirm screens: one page per party of
/// ClientData.m_PartyInfo. Flicking to another page makes that party the active one and rebuilds
/// ClientData.m_UnitParty from it (keeping the chosen helper); IsPartyChange then stays true until
/// the screen has taken the change and called ChangeEnd. The unit panels under each page object
/// show that page's party.
/// </summary>
public class UIFlickPanel : UIFlickPanelBase
{
	private bool m_PartyChange;

	public override void Init()
	{
		base.Init();
		m_PartyChange = false;
	}

	/// <summary>
	/// Shows the parties, starting at the active one.
	/// </summary>
	public void PageIN()
	{
		MasterDataRTD.PartyInfo partyInfo = ClientData.m_PartyInfo;
		int partyNum = (partyInfo == null || partyInfo.party == null) ? 1 : partyInfo.party.Length;
		int active = (partyInfo == null) ? 0 : partyInfo.ActivePartyNum();
		base.PageIN(active, partyNum);
	}

	public bool IsPartyChange()
	{
		return m_PartyChange;
	}

	public void ChangeEnd()
	{
		m_PartyChange = false;
	}

	/// <summary>
	/// The active party as ClientData.m_UnitParty holds it, with an empty entry (kind NONE, no
	/// unit) for each empty slot so every index can be read.
	/// </summary>
	public List<ClientData.UnitParty> GetUnitParty()
	{
		List<ClientData.UnitParty> list = new List<ClientData.UnitParty>(ClientData.m_UnitParty.Count);
		for (int i = 0; i < ClientData.m_UnitParty.Count; i++)
		{
			ClientData.UnitParty entry = ClientData.m_UnitParty[i];
			list.Add((entry != null) ? entry : new ClientData.UnitParty());
		}
		return list;
	}

	protected override void OnPageChanged()
	{
		MasterDataRTD.PartyInfo partyInfo = ClientData.m_PartyInfo;
		if (partyInfo == null)
		{
			return;
		}
		// The helper chosen for the quest stays in the rebuilt party.
		CommunicationRTD.HelperData helper = null;
		for (int i = 0; i < ClientData.m_UnitParty.Count; i++)
		{
			ClientData.UnitParty entry = ClientData.m_UnitParty[i];
			if (entry != null && (entry.kind == ClientData.UnitParty.E_KIND.FRIEND || entry.kind == ClientData.UnitParty.E_KIND.HELPER))
			{
				helper = MainMenu.m_HelperData;
				break;
			}
		}
		partyInfo.active = m_PageIndex;
		ClientData.CreateUnitPartyFromUnitList(helper);
		ClientData.SetupLeader();
		m_PartyChange = true;
	}

	public override void FocusPageUpdate()
	{
		if (m_Page == null || m_Page.Length == 0)
		{
			return;
		}
		int pageNum = m_Page.Length;
		SetupPagePanels(m_FocusPageID, m_PageIndex);
		if (m_PageIndex > 0)
		{
			SetupPagePanels((m_FocusPageID - 1 + pageNum) % pageNum, m_PageIndex - 1);
		}
		if (m_PageIndex < m_PageMax - 1)
		{
			SetupPagePanels((m_FocusPageID + 1) % pageNum, m_PageIndex + 1);
		}
	}

	/// <summary>
	/// Shows party partyNum on the unit panels under page object pageID.
	/// </summary>
	private void SetupPagePanels(int pageID, int partyNum)
	{
		GameObject page = m_Page[pageID];
		if (page == null)
		{
			return;
		}
		UnitPanel[] panels = page.GetComponentsInChildren<UnitPanel>(true);
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i].Setup(ClientData.GetUnitPrty(partyNum, i), -1, false, false, false, UnitPanel.FUNC.DETAIL);
		}
	}
}
