using UnityEngine;

/// <summary>
/// The face beside the battle comments. A comment line can start with a header "{name:type}";
/// the type picks the speaker: 0 and 2 speak from the right (enemy side), 1 and 3 from the left,
/// and the face shown is m_GuidSpriteNames[type] (none when that name is empty).
/// </summary>
public class SpGuidIcon : MonoBehaviour
{
	[SerializeField]
	private UISprite m_Icon;

	/// <summary>Face sprite for each message type; empty for a type without a face.</summary>
	[SerializeField]
	private string[] m_GuidSpriteNames = new string[] { "", "", "", "" };

	private int m_MsgType = 0;

	/// <summary>
	/// Prepares for a quest's comments. A quest whose level data has no comment table gets an empty
	/// one, so every comment slot exists and stays silent.
	/// </summary>
	public void Init(ref MasterDataRTD.UnitTalkMaster talkMaster)
	{
		if (talkMaster == null)
		{
			talkMaster = new MasterDataRTD.UnitTalkMaster();
		}
		m_MsgType = 0;
		if (m_Icon != null)
		{
			m_Icon.enabled = false;
		}
	}

	public void SetGuidChara(int type)
	{
		m_MsgType = type;
		if (m_Icon == null)
		{
			return;
		}
		string spriteName = (m_GuidSpriteNames != null && 0 <= type && type < m_GuidSpriteNames.Length) ? m_GuidSpriteNames[type] : null;
		if (string.IsNullOrEmpty(spriteName))
		{
			m_Icon.enabled = false;
		}
		else
		{
			m_Icon.spriteName = spriteName;
			m_Icon.enabled = true;
		}
	}

	/// <summary>
	/// The type of the message shown last (see the class comment).
	/// </summary>
	public int GetMsgType()
	{
		return m_MsgType;
	}
}
