/*
 * Tree level-up notice. Open puts the tree's current level into the message text, and Hide ends
 * the level-up state on the UI manager and fades the chibis and the tree back in.
 */
using UnityEngine;

public class UIDialogYTLvUp : UIDialogBase
{
	[SerializeField]
	private UILabel m_TreeLevel;

	protected override void Open()
	{
		YorishiroTreeData instance = YorishiroTreeData.GetInstance();
		this.m_TreeLevel.text = string.Format(GameText.Get("YT_DLG_LVUP_MES_02"), instance.m_Tree.level.ToString());
	}

	protected override void Hide()
	{
		this.m_UIManager.EndTreeLvUP();
		ChibishiroManager.FadeIn();
		TreeManager.FadeIn();
	}

	public void OnButton_Close()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
	}
}
