namespace MasterDataRTD
{
	/// <summary>
	/// Values of PanelSkillMaster.type that are not a skill kind. TYPE_NONE (0) marks a unit
	/// without a panel skill; PanelSkillManager.SkillType starts at 1.
	/// </summary>
	public static class PanelSkillTarget
	{
		public const int TYPE_NONE = 0;
	}
}
