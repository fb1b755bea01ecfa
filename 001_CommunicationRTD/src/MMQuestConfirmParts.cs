/*
 * Holds screen parts shared by the quest confirm and party screens. SkillPage_Limit keeps per-slot
 * skill labels and detail buttons, plus a flag array recording which slots have a skill.
 * SetSkillText and HideButton set those flags, growing the array as needed. UpdateButtonActive
 * then applies the flags to the buttons, so the flags must be set before it is called.
 */
using System;
using UnityEngine;

/// <summary>
/// クエスト確認・パーティ編成画面で共有する画面部品
/// </summary>
public class MMQuestConfirmParts
{
	/// <summary>
	/// リミットスキル情報ページ.
	/// パーティの枠ごとにスキル名と説明のラベル、詳細ボタンを持つ. 詳細ボタンはスキルを持つ枠だけ表示する.
	/// </summary>
	[Serializable]
	public class SkillPage_Limit
	{
		public UILabel[]	m_SkillName;		// スキル名
		public UILabel[]	m_SkillDesc;		// スキル説明
		public GameObject[]	m_DetailButton;		// 詳細ボタン

		// 枠ごとのスキル有無. SetSkillText で決まり、HideButton で消える.
		private bool[]		m_HasSkill = new bool[0];

		/// <summary>
		/// 枠のスキル名と説明を設定する. 名前が空白だけの枠はスキル無しとして扱う.
		/// </summary>
		public void SetSkillText(int index, string name, string desc)
		{
			if (index < 0)
			{
				return;
			}
			SetLabel(m_SkillName, index, name);
			SetLabel(m_SkillDesc, index, desc);

			// Growing to index + 1 lets slots be set in any order; new entries start false. For
			// example, index 3 on an empty array gives length 4, with slots 0 to 2 false.
			EnsureSize(index + 1);
			m_HasSkill[index] = !string.IsNullOrWhiteSpace(name);
		}

		/// <summary>
		/// 枠の詳細ボタンを隠す.
		/// </summary>
		public void HideButton(int index)
		{
			if (index < 0)
			{
				return;
			}
			EnsureSize(index + 1);
			m_HasSkill[index] = false;
			SetButtonActive(index, false);
		}

		/// <summary>
		/// 先頭から num 枠の詳細ボタンをスキル有無に合わせて表示・非表示にする. それ以降の枠は隠す.
		/// ページが再表示されると子のボタンが全部表示されるので、その後にも呼ばれる.
		/// </summary>
		public void UpdateButtonActive(int num)
		{
			if (m_DetailButton == null)
			{
				return;
			}
			for (int i = 0; i < m_DetailButton.Length; ++i)
			{
				// With num 2 and flags [true, true, true], buttons 0 and 1 show and button 2 is
				// hidden.
				bool active = (i < num) && (i < m_HasSkill.Length) && m_HasSkill[i];
				SetButtonActive(i, active);
			}
		}

		/// <summary>
		/// 参照の解放
		/// </summary>
		public void Release()
		{
			m_SkillName = null;
			m_SkillDesc = null;
			m_DetailButton = null;
			// Resets to an empty array rather than null, so later Length checks and EnsureSize
			// keep working.
			m_HasSkill = new bool[0];
		}

		private void EnsureSize(int size)
		{
			if (m_HasSkill.Length < size)
			{
				Array.Resize(ref m_HasSkill, size);
			}
		}

		private static void SetLabel(UILabel[] labels, int index, string text)
		{
			// A missing or out-of-range label is skipped, but the slot's flag is still recorded by
			// the caller.
			if (labels == null || index >= labels.Length || labels[index] == null)
			{
				return;
			}
			labels[index].text = text;
		}

		private void SetButtonActive(int index, bool active)
		{
			if (m_DetailButton == null || index >= m_DetailButton.Length || m_DetailButton[index] == null)
			{
				return;
			}
			if (m_DetailButton[index].activeSelf != active)
			{
				m_DetailButton[index].SetActive(active);
			}
		}
	}
}
