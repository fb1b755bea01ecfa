/*
 * Displays soul minus the selected panels' cost, keeping the previous value while no panel manager
 * exists.
 */
using UnityEngine;

public class UISoulCounter : UICounterStatic 
{
	void Awake()
	{
		Centering();
	}

	void Update()
	{
		if(null != Singleton<SelectPanelManager>.Instance)
		{
			Counter = Party.Soul - Singleton<SelectPanelManager>.Instance.GetSoulCount();		
		}

		UpdateSprite();
	}
}
