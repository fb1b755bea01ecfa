using UnityEngine;

// 更新内容
public class MMEtcUpdateInfo : UIBase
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
			// This screen only swallows taps and never opens or closes itself.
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
