/*
 * Builds one helper list row from a helper record. A new Helper is created per row, and Setup
 * fills the row's UnitPanel, rank number, labels and friend sprites from that record. It keeps the
 * transform and the record so that a tapped row can be mapped back to its data.
 */
using System;
using UnityEngine;

namespace HelperMenu
{
	[Serializable]
	public class Helper
	{
		public Transform m_Transform;

		public CommunicationRTD.HelperData m_HelperData;

		public UnitPanel m_UnitPanel;

		public Helper()
		{
		}

		/// <summary>
		/// Child labels and sprites are matched by exact object name, and any child whose name
		/// matches none of the checked strings is left untouched; go is handed on to the panel's
		/// ReadyButton.
		/// </summary>
		public void Setup(Transform trans, CommunicationRTD.HelperData helper, GameObject go)
		{
			this.m_Transform = trans;
			this.m_HelperData = helper;
			this.m_UnitPanel = trans.GetComponentInChildren<UnitPanel>();
			this.m_UnitPanel.Setup(ClientData.CreateUnitFromHelper(helper), -1, false, false, false, UnitPanel.FUNC.DETAIL);
			this.m_UnitPanel.ReadyButton(0, null, null, "UnitLong", go);
			MultiNumber rankNumber = trans.GetComponentInChildren<MultiNumber>();
			rankNumber.SetNumber(helper.rank);
			UILabel[] componentsInChildren = trans.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].name == "Label_username")
				{
					componentsInChildren[i].text = helper.user_name;
				}
				else if (componentsInChildren[i].name == "Label_lv")
				{
					componentsInChildren[i].text = GameText.Get("MMU_LV") + helper.unit_level;
				}
				else if (componentsInChildren[i].name == "Label_FriendPointNumber")
				{
					// The friend point value shown is 0 when friend_point is set, otherwise 10 for
					// a friend and 5 for a non-friend; e.g. friend_point false and friend true
					// gives "10".
					int num = 0;
					if (!helper.friend_point)
					{
						if (!helper.friend)
						{
							num = 5;
						}
						else
						{
							num = 10;
						}
					}
					componentsInChildren[i].text = string.Empty + num;
				}
			}
			UISprite[] componentsInChildren2 = trans.GetComponentsInChildren<UISprite>();
			for (int j = 0; j < componentsInChildren2.Length; j++)
			{
				if (componentsInChildren2[j].name == "friendTag")
				{
					if (helper.friend)
					{
						componentsInChildren2[j].enabled = true;
					}
					else
					{
						componentsInChildren2[j].enabled = false;
					}
				}
				else if (componentsInChildren2[j].name == "background")
				{
					if (helper.friend)
					{
						componentsInChildren2[j].spriteName = "main_zabuton_neo";
					}
					else
					{
						componentsInChildren2[j].spriteName = "main_zabuton_nofriend";
					}
				}
			}
		}
	}
}
