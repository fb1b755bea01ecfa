/*
 * Support center screen whose state machine moves straight to mode 100, where every tap is just
 * consumed.
 */
using UnityEngine;

// サポートセンター
public class MMEtcSupport : UIBase
{
	public override void Reset()
	{
		base.Reset();
	}

	// Update
	protected void Update()
	{
		if (BaseUpdate() == false)
			return;

		switch (m_Mode)
		{
		case 0:
			m_Mode = 100;
			break;

		case 100:
			if (isClick == true)
			{
				ResetButton();
			}
			break;
		}
	}
}
