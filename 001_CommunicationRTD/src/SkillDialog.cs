using UnityEngine;

/// <summary>
/// アクティブスキル発動ダイアログ.
/// ActiveSkillManager.Dialog が持つバトル画面上のダイアログで、動作は UISkillDialog のもの.
/// </summary>
public class SkillDialog : UISkillDialog
{
}
