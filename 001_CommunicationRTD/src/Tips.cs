/*
 * Open advances the saved tip number and builds its key, so 12 gives "TIPS_12". It falls back to
 * "TIPS_01" when GameText lacks the key, then opens a one-button dialog and stays enabled so
 * Update can close it on OK.
 */
using UnityEngine;

public sealed class Tips : MonoBehaviour
{
	private Dialog DialogTips = null;
		
	public void	 Awake()
	{
		enabled = false;
	}
	
	
	public void	 Open()
	{
		SaveDataManager.TipsNum++;
		string paramName = "TIPS_";
		paramName += ( SaveDataManager.TipsNum/10 ).ToString();
		paramName += ( SaveDataManager.TipsNum%10 ).ToString();
		if( GameText.KeyCheck( paramName ) == false )
		{
			SaveDataManager.TipsNum = 1;
			paramName = "TIPS_01";
		}
		DialogTips = Dialog.Open1B( paramName, "BTN_OK", true );
		if( DialogTips == null )
		{
			enabled = false;
			return;
		}
		enabled = true;
	}
	
	void	Update()
	{		
		if( DialogTips.button == DlgButton.Ok )	{ Close(); return; }
	}
	
	public void	 Close()
	{
		if( enabled )
		{
			SoundManager.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			DialogTips.CloseRequest();
			DialogTips = null;
			enabled = false;
		}
	}
	
	public bool  Active
	{
		get
		{
			return enabled;
		}
	}
}
