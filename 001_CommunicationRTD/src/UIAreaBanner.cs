using UnityEngine;

/// <summary>
/// One banner of the event and special area lists: the parts an Area entry fills in (name, time
/// left, status mark with its pulse, bonus icon).
/// </summary>
public class UIAreaBanner : MonoBehaviour
{
	public UILabel m_LabelAreaName;
	public UILabel m_LabelLimit;
	public UISprite m_AreaStatus;
	public TweenScale m_AreaStatusTweenScale;
	public UISprite m_BonusIcon;
}
