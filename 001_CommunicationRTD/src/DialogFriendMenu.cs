using UnityEngine;

/// <summary>
/// Sits on the friend menu dialog (DlgType.Friend) and fills it for the friend that was tapped:
/// the friend's name, rank and leader unit, and the favourite button's caption, which adds or
/// removes the favourite mark depending on the friend's present state. The buttons themselves
/// are the Dialog's (Button1 favourite, Button2 unit detail, Button3 present, Button4 remove).
/// </summary>
public class DialogFriendMenu : MonoBehaviour
{
	public UILabel m_LabelUserName;
	public UILabel m_LabelRank;
	public UILabel m_LabelFavorite;
	public UnitPanel m_UnitPanel;

	public void SetUI(CommunicationRTD.FriendData data)
	{
		if (data == null)
		{
			return;
		}
		if (m_LabelUserName != null)
		{
			m_LabelUserName.text = data.user_name;
		}
		if (m_LabelRank != null)
		{
			m_LabelRank.text = data.rank.ToString();
		}
		if (m_LabelFavorite != null)
		{
			m_LabelFavorite.text = GameText.Get(data.isFavorite ? "DIALOG_FAVO_REMOVE" : "DIALOG_FAVO_SIGNUP");
		}
		if (m_UnitPanel != null)
		{
			m_UnitPanel.Setup(data.unit, -1, false, false, false, UnitPanel.FUNC.NONE);
		}
	}
}
