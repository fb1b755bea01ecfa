/*
 * Fills the detail row for one present. It builds a unit from the present for the unit panel, then
 * shows the sender, the receive date and the time left to open it.
 */
using UnityEngine;

public class PresentPanel : MonoBehaviour
{
	public UnitPanel					unitPanel;
	public CommunicationRTD.PresentData present;
	public MasterDataRTD.UnitData		unit;
	
	public UILabel m_RecvDate;
	public UILabel m_UserName;
	public UILabel m_PresentDate;
	public UILabel m_LimitDate;
	
	//-----------------------------------------------------------------------------
	public void Setup(CommunicationRTD.PresentData data)
	{
		present = data;
		
		unit = ClientData.CreateUnitFromPresent(data);

		unitPanel.Setup(unit, 0, false, false, false, UnitPanel.FUNC.DETAIL_LONG);

		// A sender id of 0 shows the localized staff name instead of send_user_name.
		if(data.send_user_id == 0)
		{
			m_UserName.text		= GameText.Get("STAFF_NAME");	
		}
		else
		{
			m_UserName.text		= data.send_user_name;
		}
		int day		= data.date.Day;
		int month	= data.date.Month;
		int year	= data.date.Year;
		// Parts are not zero-padded, so month 3 shows as 3, not 03.
		m_RecvDate.text = year + "/" + month + "/" + day;
		
		if(data.open_limit == 0)
		{
			m_LimitDate.text = GameText.Get("NONE");
		}
		else
		{
			// Time left is the receive date plus 7 days minus now; open_limit is only tested for
			// zero and does not set the length.
			System.TimeSpan diff = (data.date - System.DateTime.Now);
			
			diff += System.TimeSpan.FromDays(7);
			
			double hours	= (double)diff.TotalHours;
			double days		= (double)diff.TotalDays;
			double minute	= (double)diff.TotalMinutes;
			
			// Under an hour shows minutes, at least 1 even after time has run out. With 30 hours
			// left the days branch runs and shows (int)1.25, which is 1.
			if(hours < 1)
			{
				if(minute < 1)
				{
					minute = 1;
				}
				m_LimitDate.text = GameText.Get("CMN_ATO") + (int)minute		 + GameText.Get("CMN_MIN");
			}
			else if(hours	< 24)
			{
				m_LimitDate.text = GameText.Get("CMN_ATO") + (int)diff.TotalHours + GameText.Get("CMN_HOUR");
			}
			else
			{
				m_LimitDate.text = GameText.Get("CMN_ATO") + (int)days			 + GameText.Get("CMN_DAY");
			}
		}
	}	
}
