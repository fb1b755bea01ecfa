/// <summary>
/// Items of the debug menu: what each entry does (Dmode), which control group it shows
/// (Group) and the name of the button that selects it.
/// </summary>
public class DebugMenuDefine
{
	public enum Dmode
	{
		Info,
		Stamina,
		DeleteAssetBundle,
		Library,
		AllQuestUnlock,
		PlayerInv,
		Recover,
		EnemyInv,
		KillEnemy,
		QuestClear,
		QuestFailed,
		ShufflePanel,
		SoulNum,
		DeleteSaveData,
		DeleteKeyChain,
		FpsSwitchng,
		SERVER_SELECT,
		SERVER_109,
		SERVER_115,
		SERVER_116,
		SERVER_Staging,
		GO_TO_BOSS,
		STATUS_UI_FULL,
		CHANGE_GAME_SPEED,
		CHANGE_PARTY_NUM,
		GOOGLE_PLUS_SIGNOUT,
		RESET_ACHIEVEMENT,
		RESET_LEADERBOARD,
		CHANGE_SP_PANEL_ALL,
		UNIT_MOTION_DIALOG,
		DEBUG_TALK_SYSTEM,
		LAST_QUEST_CHECK,
		LIMIT_POINT_MAX,
		RESTLESSNESS_CHECK,
		EditYoriTreeTime,
		YorishiroLibrary,
		DEBUG_BATTEL,
		STAR_DUST_SAMPLE,
		LAST_BATTLE_CHECK,
		DELETE_EVENTAREABANNER,
		FIRSTTIME_FORCE_TIMEOUT,
		DELETE_GACHABANNER,
		SELECT_QUEST_AREA,
		SHOW_DVG_PANEL_BACK,
		SHOW_ASSETBUNDLE_INFO,
		SHOW_DEBUG_LOGGER,
		CHANGE_DLC_SERVER,
		Dummy,
	}

	/// <summary>The set of controls a menu item shows.</summary>
	public enum Group
	{
		EditString,		// 文字列編集
		EditNum,		// 数値編集
		OnOff,			// 切り替え
		Button2,		// ボタン2つ
	}

	public class MenuItem
	{
		public Dmode dmode;
		public string buttonName;
		public Group group;

		public MenuItem( Dmode mode, string name, Group itemGroup )
		{
			dmode = mode;
			buttonName = name;
			group = itemGroup;
		}
	}
}
