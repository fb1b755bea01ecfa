/*
 * Shows a sell confirmation with one icon per selected unit and records the answer in ClickStatus,
 * which the caller polls. ClickStatus is 0 while waiting and after Open or Close, 1 for OK and 2
 * for cancel. There is no Update: Open and Close only play animations and reset the status.
 */
using UnityEngine;

public sealed class Dialog_Sell : MonoBehaviour {

	// 売却選択時に出すアイコン
	public SellUnitIcon[] SellIcons;

	// ボタンが押されたかのチェック用
	public byte ClickStatus; 

	// メッセージ
	public UILabel Message;
	
	// Dialog_Sell　が開く動作を行います。
	// 引数には売却選択された UnitSelector を受け取ります。
	// selectUnit は選択された個数が Unit に入っています。
	// メッセージは 出すアイコンが入ってるいないの選択で文言が変るためそっち担当で（笑）
	public void Open(UnitSelector unitSelect, string message)
	{
		int i = 0;
		animation.Play("dialog_open");
		for (; i < unitSelect.count; ++i )
		{
			SellIcons[i].InitIcon(unitSelect.units[i]);
			if (unitSelect.units[i].GetTotalBonus( )> 0)
			{
				SellIcons[i].Bonus.text = "+"+unitSelect.units[i].GetTotalBonus();
				SellIcons[i].Bonus.color= GlobalDefines.Color_UnitPanel_Delux;
			}
			else
			{
				SellIcons[i].Bonus.gameObject.SetActiveRecursively(false);
			}
			
		}
		// Hides the icons from count up to index 9, so SellIcons needs at least ten entries. With
		// count 3, icons 3 to 9 are hidden.
		for (; i < 10; ++i)
		{
			SellIcons[i].gameObject.SetActiveRecursively(false);
		}
		Message.text = message;
		ClickStatus = 0;
	}
	
	// Dialog_Sell　が閉じる動作を行います。
	public void Close()
	{
		animation.Play("dialog_close");
		ClickStatus = 0;
	}
	
	// Dialog_Sell　がOK選択された時の動作を行います。
	public void ClickOK()
	{
		ClickStatus = 1;
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
	
	// Dialog_Sell　がキャンセル選択された時の動作を行います。
	public void ClickCancel()
	{
		ClickStatus = 2;
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
}
