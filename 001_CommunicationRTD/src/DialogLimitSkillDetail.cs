using UnityEngine;

/// <summary>
/// リミットスキル詳細ダイアログ.
/// リミットスキルの 3 段階それぞれのアクティブスキルを 1 行ずつ、名前・消費(ゲージとソウル)・説明で表示する.
/// </summary>
public static class DialogLimitSkillDetail
{
	/// <summary>
	/// ダイアログを開く. 閉じたかどうかは返したダイアログのボタンで判定する.
	/// </summary>
	public static Dialog Open(MasterDataRTD.LimitSkillMaster lsMaster)
	{
		string[] lines = new string[(int)LimitSkillManager.SkillIndex.MAX];
		for (int i = 0; i < lines.Length; ++i)
		{
			lines[i] = GetSkillLine(lsMaster, (LimitSkillManager.SkillIndex)i);
		}
		return Dialog.Open1B3T_Direct(lines[0], lines[1], lines[2], "BTN_OK", true);
	}

	/// <summary>
	/// 1 段階分の表示文字列. スキルが無い段階は空文字.
	/// </summary>
	private static string GetSkillLine(MasterDataRTD.LimitSkillMaster lsMaster, LimitSkillManager.SkillIndex idx)
	{
		if (lsMaster == null)
		{
			return string.Empty;
		}
		MasterDataRTD.ActiveSkillMaster skill = ClientData.GetActiveSkillMaster(lsMaster, idx);
		if (skill == null)
		{
			return string.Empty;
		}

		// Level, name, then the gauge and soul costs the skill dialog shows, and the description
		// on the next line.
		int level = (int)idx + 1;
		string gauge = lsMaster.GetGaugeCost((int)idx).ToString();
		int soul = ActiveSkillManager.GetCorrectedSkillSoul(skill);
		return "Lv" + level + " " + skill.name
			+ " (" + gauge + " / " + GameText.Get("SKILL_SOUL") + soul + ")\n"
			+ skill.text;
	}
}
