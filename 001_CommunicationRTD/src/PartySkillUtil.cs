/*
 * Evaluates party skills from two sources: during a quest it reads each unit's skill master
 * through Party, and in menus it scans ClientData.m_UnitParty directly. Values are combined either
 * as a sum over matching units or as a non-overlapping maximum. Style 5 means every class, and
 * other styles are matched against a unit class by converting the class to a style. It also checks
 * whether the panels a player used satisfy a chain skill's panel order or a set of required panel
 * classes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PartySkillUtil
{
	/// <summary>
	/// 全クラス対象を表すスタイル値
	/// </summary>
	private const int STYLE_ALL = 5;

	/// <summary>
	/// 指定スタイルが全クラス対象か
	/// </summary>
	public static bool IsAllStyle(int style)
	{
		return (style == STYLE_ALL);
	}

	/// <summary>
	/// 指定スタイルが指定クラスと一致しているか ＜ 所持者本人は対象ではない
	/// </summary>
	public static bool IsEqualStlyeAndClass(int masterStyle, PlayerUnitData.Class unitClass)
	{
		// 全体の場合は該当
		if (masterStyle == STYLE_ALL)
		{
			// Style 5 matches before any class conversion, so every class passes.
			return true;
		}

		int targetStyle = ConvertClientToServer.ConvertClassToStyle(unitClass);
		return (masterStyle == targetStyle);
	}

	/// <summary>
	/// パッシブスキルの適用範囲か ＜ 所持者本人は対象ではない
	/// </summary>
	/// <param name="psMaster">パッシブスキル</param>
	/// <param name="targetUnitClass">確認するユニットのクラス</param>
	/// <returns></returns>
	public static bool IsTargetUnitClass(MasterDataRTD.PartySkillMaster psMaster, PlayerUnitData.Class targetUnitClass)
	{
		// Same rule as IsEqualStlyeAndClass: the all-class style short-circuits, and any other
		// style must equal the converted class.
		if (psMaster.style == STYLE_ALL)
		{
			return true;
		}
		else
		{
			return (psMaster.style == ConvertClientToServer.ConvertClassToStyle(targetUnitClass));
		}
	}

	public static int GetTotalNum_InQuest(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		return Party.GetTotalParam_PartySkill(type, param);
	}

	public static int GetTotalNum_InMenu(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		// Menu counterpart of GetTotalNum_InQuest: the values of every party member whose skill
		// has the requested type are summed. For example, two members with type-matching skills of
		// num 10 and 5 give 15 for PS_Param_num.
		List<ClientData.UnitParty> partyList = ClientData.m_UnitParty;

		// クエスト外での、現在選択しているユニットたちのパーティスキル合計を取る
		int unitSum = (partyList == null) ? 0 : partyList.Count;

		int totalSkillNum = 0;
		for (int partyIndex = 0; partyIndex < unitSum; partyIndex++)
		{
			// Slots with a missing unit, master or skill are skipped, so empty party slots add
			// nothing.
			if ((partyList[partyIndex] == null) || (partyList[partyIndex].unit == null) || (partyList[partyIndex].unit.master == null) || (partyList[partyIndex].unit.partySkill == null))
			{
				continue;
			}

			MasterDataRTD.UnitData unit = partyList[partyIndex].unit;

			// パーティスキルなし、または異なるスキルの場合
			if ((unit.partySkill == null) || (unit.partySkill.type != (int)type))
			{
				continue;
			}

			// A param outside these four cases adds nothing, leaving the total unchanged.
			switch (param)
			{
				case PassiveSkillManager.PassiveSkillParam.PS_Param_num:
					totalSkillNum += unit.partySkill.num;
					break;
				case PassiveSkillManager.PassiveSkillParam.PS_Param_num_01:
					totalSkillNum += unit.partySkill.num_01;
					break;
				case PassiveSkillManager.PassiveSkillParam.PS_Param_num_02:
					totalSkillNum += unit.partySkill.num_02;
					break;
				case PassiveSkillManager.PassiveSkillParam.PS_Param_num_03:
					totalSkillNum += unit.partySkill.num_03;
					break;
			}
		}

		return totalSkillNum;
	}

	/// <summary>
	/// 再クラスが効果を受けないスキルの重複しない大きい値を返す クエスト内
	/// </summary>
	/// <returns></returns>
	public static int GetNonOverlapNum_InQuest(PassiveSkillManager.PassiveSkillType type, PlayerUnitData.Class targetUnitClass)
	{
		// クエスト内での、効果数を取る
		int skillNum = 0;

		// Only the strongest matching skill applies, not the sum. The style is compared directly,
		// so a skill with the all-class style counts only if the conversion returns that same
		// value.
		int targetUnitStyle = ConvertClientToServer.ConvertClassToStyle(targetUnitClass);
		Party.ForEachUnit(delegate (Character unit)
		{
			// 同じスキルタイプであれば、効果値が高い方を適応する
			if ((unit.CharaData.m_PtMaster != null) &&
				(unit.CharaData.m_PtMaster.type == (int)type) &&
				(unit.CharaData.m_PtMaster.style == targetUnitStyle) &&
				(skillNum < unit.CharaData.m_PtMaster.num)
				)
			{
				// skillNum starts at 0, so zero or negative values are never picked, and the
				// result is 0 when no unit matches.
				skillNum = unit.CharaData.m_PtMaster.num;
			}
		});

		return skillNum;
	}

	public static int GetNonOverlapNum01_InQuest(PassiveSkillManager.PassiveSkillType type)
	{
		return Party.GetNonOverlapParam_PartySkill(type, PassiveSkillManager.PassiveSkillParam.PS_Param_num_01);
	}

	/// <summary>
	/// 再クラスが効果を受けないスキルの重複しない大きい値を返す メニュー
	/// </summary>
	/// <returns></returns>
	public static int GetNonOverlapNum_InMenu(PassiveSkillManager.PassiveSkillType type, PlayerUnitData.Class targetUnitClass)
	{
		List<ClientData.UnitParty> partyList = ClientData.m_UnitParty;

		// クエスト外での、現在選択しているユニットたちのパーティスキル合計を取る
		int unitSum = (partyList == null) ? 0 : partyList.Count;

		int skillNum = 0;

		// Same selection as the quest version, but taken from the menu party list. The type, the
		// style and a value above the current best must all hold.
		int partySkillStyle = ConvertClientToServer.ConvertClassToStyle(targetUnitClass);
		for (int partyIndex = 0; partyIndex < unitSum; partyIndex++)
		{
			if ((partyList[partyIndex] == null) || (partyList[partyIndex].unit == null) || (partyList[partyIndex].unit.master == null) || (partyList[partyIndex].unit.partySkill == null))
			{
				continue;
			}

			MasterDataRTD.UnitData unit = partyList[partyIndex].unit;

			// 同じスキルタイプであれば、効果値が高い方を適応する
			if ((unit.partySkill.type == (int)type) &&
				(unit.partySkill.num > skillNum) &&
				(unit.partySkill.style == partySkillStyle)
				)
			{
				skillNum = unit.partySkill.num;
			}
		}

		return skillNum;
	}

	/// <summary>
	/// 再クラスが効果を受けないスキルの重複しない大きい値を返す クエスト内
	/// </summary>
	/// <returns></returns>
	public static int GetNonOverlapNum_InQuest(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		return Party.GetNonOverlapParam_PartySkill(type, param);
	}

	/// <summary>
	/// 再クラスが効果を受けないスキルの重複しない大きい値を返す メニュー
	/// </summary>
	/// <returns></returns>
	public static int GetNonOverlapNum_InMenu(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		List<ClientData.UnitParty> partyList = ClientData.m_UnitParty;

		// クエスト外での、現在選択しているユニットたちのパーティスキル合計を取る
		int unitSum = (partyList == null) ? 0 : partyList.Count;

		// Keeps the largest value among members whose skill type matches. Each member's skill is
		// read through the requested param field. The result is 0 for an empty or null list, or
		// when nothing matches.
		int maxNum = 0;
		for (int partyIndex = 0; partyIndex < unitSum; partyIndex++)
		{
			if ((partyList[partyIndex] != null) && (partyList[partyIndex].unit != null) && (partyList[partyIndex].unit.master != null) && (partyList[partyIndex].unit.partySkill != null))
			{
				MasterDataRTD.UnitData unit = partyList[partyIndex].unit;
				if (unit.partySkill != null)
				{
					// 同じスキルタイプであれば、効果値が高い方を適応する
					MasterDataRTD.PartySkillMaster ptMaster = unit.partySkill;
					if (ptMaster.type == (int)type)
					{
						switch (param)
						{
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num:
								if (maxNum < ptMaster.num)
								{
									maxNum = ptMaster.num;
								}
								break;
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num_01:
								if (maxNum < ptMaster.num_01)
								{
									maxNum = ptMaster.num_01;
								}
								break;
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num_02:
								if (maxNum < ptMaster.num_02)
								{
									maxNum = ptMaster.num_02;
								}
								break;
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num_03:
								if (maxNum < ptMaster.num_03)
								{
									maxNum = ptMaster.num_03;
								}
								break;
						}
					}
				}
			}
		}

		return maxNum;
	}

	public static int GetUnitClassNum_InMenu(List<ClientData.UnitParty> partyList, int partyNum, PlayerUnitData.Class unitClass)
	{
		// partyNum is clamped to the list size, so only the first partyNum slots are counted and
		// indexing stays in range.
		if (partyList.Count < partyNum)
		{
			partyNum = partyList.Count;
		}

		int unitNum = 0;
		for (int i = 0; i < partyNum; ++i)
		{
			ClientData.UnitParty party = partyList[i];
			if ((party == null) || (party.unit == null) || (party.unit.master == null))
			{
				continue;
			}

			// The unit's own master style is converted back to a class here, the reverse direction
			// of the skill checks above.
			PlayerUnitData.Class style = ConvertServerToClient.ConvertStyleToClass(party.unit.master.style);

			if (style == unitClass)
			{
				unitNum++;
			}
		}

		return unitNum;
	}

	/// <summary>
	/// 指定した条件に適合する一番値の大きい、パーティスキルマスターを取得
	/// </summary>
	/// <param name="type">パーティスキルマスタータイプ</param>
	/// <param name="param">効果値</param>
	/// <returns>取得したパーティスキルマスターまたはnull</returns>
	public static MasterDataRTD.PartySkillMaster GetNonOverlapMaster_InQuest(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		// Stays null when no unit has a skill of the requested type, which is the documented null
		// result.
		MasterDataRTD.PartySkillMaster SelectMaster = null;

		// クエスト内での、効果数を取る
		Party.ForEachUnit(delegate (Character unit)
		{
			// 同じスキルタイプであれば、効果値が高い方を適応する
			if (unit.CharaData.m_PtMaster != null)
			{
				MasterDataRTD.PartySkillMaster ptMaster = unit.CharaData.m_PtMaster;

				if (ptMaster.type == (int)type)
				{
					if (SelectMaster == null)
					{
						// The first matching master is taken as the starting best. Later ones
						// replace it only when strictly larger, so ties keep the earlier unit. An
						// unlisted param never replaces the first.
						SelectMaster = ptMaster;
					}
					else
					{
						switch (param)
						{
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num:
								if (SelectMaster.num < ptMaster.num)
								{
									SelectMaster = ptMaster;
								}
								break;
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num_01:
								if (SelectMaster.num_01 < ptMaster.num_01)
								{
									SelectMaster = ptMaster;
								}
								break;
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num_02:
								if (SelectMaster.num_02 < ptMaster.num_02)
								{
									SelectMaster = ptMaster;
								}
								break;
							case PassiveSkillManager.PassiveSkillParam.PS_Param_num_03:
								if (SelectMaster.num_03 < ptMaster.num_03)
								{
									SelectMaster = ptMaster;
								}
								break;
						}
					}
				}
			}
		});

		return SelectMaster;
	}

	public static bool CheckChainPanel(MasterDataRTD.PartySkillMaster ptMaster, GlobalDefines.PANEL_ACTION_CLASS[] usedPanels, int arrayLength)
	{
        if (ptMaster == null)
        {
            return false;
        }
		// The required panel sequence comes from style, num_01, num_02 and num_03, each minus 1. A
		// field of 0 becomes -1 and ends the sequence at that point.
		int[] chainPanels = new int[] { ptMaster.style - 1, ptMaster.num_01 - 1, ptMaster.num_02 - 1, ptMaster.num_03 - 1 };
		int countLength = 0;
		int checkPanelClass = 0;
		for(int i = 0; i < chainPanels.Length; i++)
		{
			if(chainPanels[i] == -1)
			{
				break;
			}
			countLength++;
			// The sequence is packed into one decimal number, one digit per step. For example,
			// style 2 and num_01 3 followed by num_02 0 give the steps 1 and 2, which encode as
			// 12.
			checkPanelClass = checkPanelClass * 10 + chainPanels[i];
		}
		// The chain cannot fit when it has more steps than the used panels checked, so the method
		// fails early.
		if(countLength > arrayLength)
		{
			return false;
		}
		// Slides a window of countLength entries over the first arrayLength used panels and
		// encodes each window the same way. The panels 1 then 2 encode as 12 and match the example
		// above. If style is 0, the chain is empty, both encodings are 0 and the first window
		// matches.
		for(int i = 0; i < (arrayLength - countLength + 1); i++)
		{
			int usedPanelClass = 0;
			for(int j = 0; j < countLength ; j++)
			{
				usedPanelClass = usedPanelClass * 10 + (byte)usedPanels[i+j];
			}
			if(checkPanelClass == usedPanelClass)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Order is ignored here, unlike in CheckChainPanel: each requested class only has to appear
	/// somewhere among the used panels.
	/// </summary>
	public static bool CheckUsedPanelClass(GlobalDefines.PANEL_ACTION_CLASS[] cRequestPanelClass, GlobalDefines.PANEL_ACTION_CLASS[] usedPanelClass)
	{
		// 使用済みパネルが1つも無いなら即false
		if (usedPanelClass.Length == 0)
		{
			return false;
		}
		if (cRequestPanelClass.Length == 0)
		{
			return false;
		}
		// 使用済みパネルの数が条件に必要な語数に満たない場合、即false
		if (usedPanelClass.Length < cRequestPanelClass.Length)
		{
			// This length check still requires at least as many used panels as requested classes,
			// even though a single used panel can satisfy repeated requests.
			return false;
		}

		// 条件に必要な語数、使用済みパネルの数
		int sizeCR = cRequestPanelClass.Length;
		int sizeUP = usedPanelClass.Length;
		// チェックされたかどうか
		bool wasCheck = false;
		// 条件に必要な語の数だけループ
		for (int i = 0; i < sizeCR; ++i)
		{
			// The flag is reset for every requested class, so each one must find its own match.
			// For example, request [A, A] against used [A, B] passes, because both requests match
			// the same A.
			wasCheck = false;
			// 使用済みパネルの数だけループ
			for (int j = 0; j < sizeUP; ++j)
			{
				var request = cRequestPanelClass[i];
				var used = usedPanelClass[j];
				// 同じクラスなら条件一致
				if (request == used)
				{
					// 条件一致
					wasCheck = true;
				}
			}
			// チェックに引っかからないならfalseを返す
			if (!wasCheck)
			{
				// A single requested class with no match fails the whole check.
				return false;
			}
		}

		return true;
	}

}
