/*
 * Fills a gacha button from a master record: caption, info text, a background tint parsed from a
 * hex colour, and a badge showing how many plays the player's balance covers. SetupButton stores
 * the record and clears m_IsInit, so the next Update runs Setup once; UpdateMaster applies a
 * record at once.
 */
using UnityEngine;

public class UIGachaButton : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelCaption;
	[SerializeField] private UILabel m_LabelInfo;
	[SerializeField] private UISlicedSprite m_Sprite;
	[SerializeField] private UIButtonMessage m_ButtonMessage;
	[SerializeField] private UILabel m_LabelCount;
	[SerializeField] private UISprite m_SpriteCount;
	private MasterDataRTD.GachaItemMaster m_GachaMaster;
	private bool m_IsInit = false;
	private string m_Function = string.Empty;

	private void Update()
	{
		if(m_IsInit == false)
		{
			m_IsInit = true;
			Setup( m_GachaMaster );
		}
	}

	private void Setup( MasterDataRTD.GachaItemMaster master )
	{
		if( master == null )
		{
			return;
		}
		Color color = m_Sprite.color;
		int number;
		// bg_color is read as hex RGB; if parsing fails or gives 0, number stays 0 and the sprite
		// keeps its colour. E.g. "FF8000" gives r 1, g about 0.5, b 0.
		int.TryParse( master.bg_color, System.Globalization.NumberStyles.HexNumber, null, out number );
		if( 0 < number )
		{
			float b = ( number & 0xFF ) / (float)0xFF;
			number >>= 8;
			float g = ( number & 0xFF ) / (float)0xFF;
			number >>= 8;
			float r = ( number & 0xFF ) / (float)0xFF;
			color = new Color( r, g, b );
		}
		m_LabelCaption.text = master.name;
		m_LabelInfo.text = master.information;
		m_Sprite.color = color;

		m_GachaMaster = master;

		int price = master.price;
		int moneyForPrice = 0;
		// type picks the balance: 0 game money, 1 friend points, 2 total paid points; any other
		// type leaves it 0, so the badge is hidden.
		switch( master.type )
		{
		case 0:
			moneyForPrice = ClientData.m_ComPlayerData.game_money;
			break;
		case 1:
			moneyForPrice = ClientData.m_ComPlayerData.friend_point;
			break;
		case 2:
			moneyForPrice = ClientData.m_ComPlayerData.total_paid_point;
			break;
		}

		// Integer division counts whole plays; e.g. balance 250 at price 100 gives 2, shown as
		// "2", and counts above 99 show "+".
		int numPlay = (int)( moneyForPrice / price );
		if( numPlay > 0 )
		{
			m_LabelCount.text = (99 >= numPlay) ? numPlay.ToString() : "+"; 
		}
		m_LabelCount.enabled = ( numPlay > 0 );
		m_SpriteCount.enabled = ( numPlay > 0 );
	}

	public void SetupButton( MasterDataRTD.GachaItemMaster master, string function, Color colorCaption, Color colorInfo )
	{
		if( master == null )
		{
			return;
		}
		m_GachaMaster = master;

		m_ButtonMessage.functionName = function;
		m_Function = function;
		m_LabelCaption.color = colorCaption;
		m_LabelInfo.color = colorInfo;
		m_IsInit = false;
	}

	public void UpdateMaster( MasterDataRTD.GachaItemMaster master )
	{
		if( master == null )
		{
			return;
		}
		m_GachaMaster = master;
		Setup( master );
	}

	public MasterDataRTD.GachaItemMaster GetMaster()
	{
		return m_GachaMaster;
	}

	public string GetMessageFunction()
	{
		return m_Function;
	}
}
