/*
 * Fills a unit panel's labels and icon from friend and unit data. SetUnitData writes the level and
 * stats, then the bonus labels through SetDxBonus. SetDxBonus takes its colors from two fields
 * that SetDxColor overwrites, so each group of SetDxBonus calls uses the colors set by the
 * SetDxColor call just before it. Null label fields are skipped, and the labels that need the
 * master are left unchanged when the master is null.
 */
using UnityEngine;

using CommunicationRTD;
using MasterDataRTD;


/// <summary>
/// ユニットの表示UI
/// </summary>
public class UIUnitInfo : MonoBehaviour {

	//! ユーザー名
	public UILabel m_UserName;
	//! ユーザーランク
	public MultiNumber m_UserRank;

	//! ユニット名
	public UILabel m_UnitName;
	//! ユニット絵
	public UISprite m_UnitIcon;
	//! Dx
	public UILabel m_UnitDxTotal;
	//! レアリティ
	public UILabel m_UnitRarity;
	//! ユニットのLv
	public UILabel m_UnitCurrentLv;
	//! ユニットの最大LV
	public UILabel m_UnitMaxLv;
	//! ユニットのLP
	public UILabel m_UnitLife;
	//! ユニットのAT
	public UILabel m_UnitAttack;
	//! ユニットのHT
	public UILabel m_UnitHeal;

	/// <summary>
	/// Per-stat bonus labels. SetUnitData shows each one only when its bonus is above zero.
	/// </summary>
	public UILabel		m_UnitLifeDx;
	public UILabel		m_UnitAttackDx;
	public UILabel		m_UnitHealDx;

	//! 覚醒可能な残回数
	public UILabel		m_UnitDxMax;
	//! 使用Dx
	public UILabel		m_UnitDxCurrent;

	/// <summary>
	/// Indexed by DxFormatType. {0,2} pads the value to width 2, so 5 gives " 5", "+ 5" and "(+
	/// 5)".
	/// </summary>
	static readonly string[] DX_FORMAT_STR = new string[]{ "{0,2}", "+{0,2}", "(+{0,2})" };

	/// <summary>
	/// Read by SetDxBonus. SetDxColor replaces them before each group of bonus labels.
	/// </summary>
	Color m_DxColDefault = GlobalDefines.DefaultParamColor;	//!< デフォルト
	Color m_DxColPlus = GlobalDefines.BonusParamColor;		//!< プラス

	/// <summary>
	/// The values are indexes into DX_FORMAT_STR, so their order must match that array.
	/// </summary>
	enum DxFormatType {
		Number = 0,
		Sign,
		BracketAndSign,
	}

	/// <summary>
	/// ユーザーデータ登録
	/// </summary>
	public void SetUserData(
		FriendData friendData)
	{
		// friendData must not be null if either label is assigned.
		if (m_UserName != null) {
			m_UserName.text = friendData.user_name;
		}
		if (m_UserRank != null) {
			m_UserRank.SetNumber(friendData.rank);
		}
	}

	/// <summary>
	/// ユニットデータ登録
	/// </summary>
	public void SetUnitData(
		UnitData unitData)
	{
		if (unitData == null) {
			return;
		}
		UnitMaster master = unitData.master;

		if (m_UnitName != null && master != null) {
			// The name and the rarity below are left as they were when the master is null.
			m_UnitName.text = unitData.master.name;
		}
		if (m_UnitRarity != null && master != null)
		{
			// Categories 1 to 6 each map to their own text key, and any other value falls back to
			// the RR_UN key.
			switch (master.category)
			{
			case 1:
				m_UnitRarity.text = GameText.Get("RR_01");
				break;
			case 2:
				m_UnitRarity.text = GameText.Get("RR_02");
				break;
			case 3:
				m_UnitRarity.text = GameText.Get("RR_03");
				break;
			case 4:
				m_UnitRarity.text = GameText.Get("RR_04");
				break;
			case 5:
				m_UnitRarity.text = GameText.Get("RR_05");
				break;
			case 6:
				m_UnitRarity.text = GameText.Get("RR_06");
				break;
			default:
				m_UnitRarity.text = GameText.Get("RR_UN");
				break;
			}
		}

        // A zero unit_id or a missing master shows the locked icon instead of the master's icon.
        if (unitData.unit_id == 0 || master == null) {
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(
				m_UnitIcon, "icon_locked");
		}
		else {
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(
				m_UnitIcon, master.icon_name);
		}

		if (m_UnitMaxLv != null && master != null) {
			m_UnitMaxLv.text = master.lv_max.ToString();
		}
		if (m_UnitCurrentLv != null) {
			m_UnitCurrentLv.text = unitData.level.ToString();
		}

		// ボーナスによって色を変更します
		SetStatusParam(ref m_UnitLife, unitData.hp, unitData.bonus_life);
		SetStatusParam(ref m_UnitAttack, unitData.attack, unitData.bonus_attack);
		SetStatusParam(ref m_UnitHeal, unitData.heal, unitData.bonus_heal);

		// 表示ボーナス
		SetDxColor(GlobalDefines.DefaultParamColor, GlobalDefines.BonusParamColor, GlobalDefines.DownParamColor);
		// showZero is false, so a stat whose bonus is 0 or less has its label hidden. A bonus_life
		// of 3 shows "(+ 3)".
		SetDxBonus(ref m_UnitLifeDx, unitData.bonus_life, false, DxFormatType.BracketAndSign);
		SetDxBonus(ref m_UnitAttackDx, unitData.bonus_attack, false, DxFormatType.BracketAndSign);
		SetDxBonus(ref m_UnitHealDx, unitData.bonus_heal, false, DxFormatType.BracketAndSign);

		// 現在値
		int current = unitData.bonus_attack + unitData.bonus_heal + unitData.bonus_life;
		SetDxColor(GlobalDefines.DefaultParamColor, GlobalDefines.UnitPanelInfo_Bonus, GlobalDefines.DownParamColor);
		// This label stays visible at zero and shows "0". A sum of 6 shows " 6".
		SetDxBonus(ref m_UnitDxCurrent, current, true, DxFormatType.Number);

		// 総量
		SetDxColor(GlobalDefines.DefaultParamColor, GlobalDefines.Color_UnitPanel_Delux, GlobalDefines.DownParamColor);
		// The total label gets the same sum but with a sign, "+ 6", and it is hidden when the sum
		// is zero or less.
		SetDxBonus(ref m_UnitDxTotal, current, false, DxFormatType.Sign);

		// 覚醒可能な残り回数
		int max = (master != null) ? master.bonus_limit_base + unitData.bonus_limit : 0;
		if (m_UnitDxMax != null && master != null) {
			m_UnitDxMax.text = max.ToString();
		}
	}

	/// <summary>
	/// パラメータをステータス横に設定
	/// </summary>
	void SetStatusParam(ref UILabel label, int param, int bonus)
	{
		if (label != null) {
			label.text = param.ToString();
			// A bonus of zero or below keeps the default color.
			label.color = (bonus > 0) ? GlobalDefines.BonusParamColor : GlobalDefines.DefaultParamColor;
		}
	}

	/// <summary>
	/// Dx欄の色変更
	/// </summary>
	/// <param name="def">普通</param>
	/// <param name="plus">プラス</param>
	/// <param name="lessEqualZero">0.0以下</param>
	void SetDxColor(Color def, Color plus, Color lessEqualZero)
	{

		// The SetDxBonus calls that follow use these colors.
		m_DxColDefault = def;
		m_DxColPlus = plus;
	}

	/// <summary>
	/// Dxの設定を行います
	/// </summary>
	void SetDxBonus(ref UILabel label, int param, bool showZero, DxFormatType formatType)
	{
		if (label == null) {
			return;
		}

		// A negative param is still shown as "0" in the default color. The label is visible only
		// when showZero is true.
		if (param > 0) {
			label.enabled = true;
			label.text = string.Format(DX_FORMAT_STR[(int)formatType], param);
			label.color = m_DxColPlus;
		}
		else {
			if (showZero) {
				label.enabled = true;
			}
			else {
				label.enabled = false;
			}
			label.text = "0";
			label.color = m_DxColDefault;
		}
	}
}
