/*
 * Each frame, compares the soul left after the selected panels' cost with GlobalDefines.SoulDanger
 * and recolors the number, label and background sprites. The danger palette applies at or below
 * the threshold, and the default palette applies otherwise. The palettes are built in Start,
 * before the first Update, and NumberSprite must hold at least two entries.
 */
using UnityEngine;

/// <summary>
/// ソウルパネル
/// 現在のソウル量を表示するだけ
/// 内容はGUISkillManagerクラスで更新している
/// </summary>
public class UISoul : Singleton<UISoul> 
{
	public UIAlignedSprite[] NumberSprite;
	public UISprite StringSprite;
	public UISprite BgSprite;
	public ParticleSystem m_Effect;

	private Color SoulDangerColor;
	private Color SoulDefaultColor;
	
	private Color BgDangerColor;
	private Color BgDefaultColor;

	private Color NumberDangerColor;
	private Color NumberDefaultColor;

	void Start()
	{
		BgDefaultColor		= new Color(0.019607844f, 0.7176471f, 0.9019608f, 1f);
		BgDangerColor		= new Color(0.9019608f,	0.019607844f, 0.31764707f, 1f);

		SoulDefaultColor		= new Color(1f, 1f, 1f, 1f);
		SoulDangerColor		= new Color(1f, 0.4f, 0f, 1f);

		NumberDefaultColor	= new Color(1f, 1f, 1f, 1f);
		NumberDangerColor	= new Color(1f, 0.14509805f, 0f, 1f);
	}

	void Update()
	{
		// Equality counts as danger: with SoulDanger at 5 and exactly 5 soul left, the danger
		// colors are used.
		if( GlobalDefines.SoulDanger >= ( Party.Soul - Singleton<SelectPanelManager>.Instance.GetSoulCount() ) )
		{
			ChangeDangerColor();
		}
		else
		{
			ChangeDefaultColor();
		}
	}

	public void ChangeDefaultColor()
	{
		NumberSprite[0].color	= NumberDefaultColor;
		NumberSprite[1].color	= NumberDefaultColor;
		StringSprite.color		= SoulDefaultColor;
		BgSprite.color			= BgDefaultColor;
	}

	public void ChangeDangerColor()
	{
		NumberSprite[0].color	= NumberDangerColor;
		NumberSprite[1].color	= NumberDangerColor;
		StringSprite.color		= SoulDangerColor;
		BgSprite.color			= BgDangerColor;
	}
}
