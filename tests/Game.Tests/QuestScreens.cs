using System;
using System.Collections.Generic;
using CommunicationRTD;
using GameStatusManager;
using UnityEngine;
using Xunit.Sdk;

namespace Game.Tests
{
	// The player's way through the main menu's quest screens as the screens take it: the map icons call the screens'
	// touch callbacks, a button sends PushButton (what NGUI hands the screen through InputManager), frames run between.
	internal static class QuestScreens
	{
		/// <summary>A new user in the main menu, the world map taking input (the day's first login bonus closed).</summary>
		public static void ToWorldMap(GameHarness h)
		{
			h.NewUser();
			TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
			h.RunUntil(() => { title.OnButton_Start(); return Application.loadedLevelName == "MainMenu"; }, "the main menu");
			h.Play("click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK");
			Wait<MMWorldMap>(h, UIMainMenu.MENU_MODE.WORLD_MAP);
		}

		/// <summary>The screen of the mode once it takes input.</summary>
		public static T Wait<T>(GameHarness h, UIMainMenu.MENU_MODE mode) where T : UIMenuCtrl
		{
			T screen = null;
			h.RunUntil(() =>
			{
				screen = UnityEngine.Object.FindObjectOfType<T>();
				return MainMenu.Instance.m_MenuMode == mode && screen != null && screen.menuActive;
			}, "the " + mode + " screen taking input");
			return screen;
		}

		/// <summary>Touches the field's icon on the world map and the area's icon on the field map: the area's quest list.</summary>
		public static MMQuest OpenArea(GameHarness h, uint fieldId, uint areaId)
		{
			Wait<MMWorldMap>(h, UIMainMenu.MENU_MODE.WORLD_MAP).OnFieldIcon(new GameObject("FieldIcon"), WorldMap.eIconEventType.TOUCH_FIELDICON, fieldId);
			Wait<MMFieldMap>(h, UIMainMenu.MENU_MODE.FIELD_MAP).OnAreaIcon(new GameObject("AreaIcon"), WorldMap.eIconEventType.TOUCH_AREAICON, areaId);
			return Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST);
		}

		/// <summary>Presses the quest's plate in the list.</summary>
		public static void PickQuest(MMQuest list, int questId)
		{
			UIQuestPlate plate = list.m_List.Find(p => p.GetQuestMaster().id == questId);
			if (plate == null) throw new XunitException("no plate of quest " + questId + " in the list");
			list.PushButton(plate.gameObject);
		}

		/// <summary>Presses the select button ("A") of the helper list's row (rows are named 000, 001, ... in list order).</summary>
		public static void PickHelper(GameHarness h, int row)
		{
			MMHelper helpers = Wait<MMHelper>(h, UIMainMenu.MENU_MODE.SELECT_HELPER);
			helpers.PushButton(helpers.m_OriginalButton.parent.Find(string.Format("{0:000}", row)).Find("A").gameObject);
		}

		/// <summary>Presses the confirm screen's start button ("Button"); the screen takes the party into the battle scene.</summary>
		public static void Start(GameHarness h)
		{
			MMQuestConfirm confirm = Wait<MMQuestConfirm>(h, UIMainMenu.MENU_MODE.QUEST_CONFIRM);
			foreach (Transform t in confirm.GetComponentsInChildren<Transform>(true))
			{
				if (t.name == "Button") { confirm.PushButton(t.gameObject); break; }
			}
			h.RunUntil(() => Application.loadedLevelName == "Main" && GameManager.Instance != null
				&& StatusManager.Instance.CurrentGameState == GameState.LoadingBundle, "the battle scene");
		}

		/// <summary>
		/// The quest's start in the battle scene: the level loads (LevelLoader), the game starts (the party, the panels,
		/// the comments, the restore save of the level's cells), GameManager's SaveFunck orders the quest, and the panels
		/// take the player's first move.
		/// </summary>
		public static PROC_CODE StartQuest(GameHarness h)
		{
			h.RunUntil(() => StatusManager.Instance.CurrentGameState == GameState.GameStateField && ClientData.m_LastGetEnemyInfo != null
				&& ComManager.IsEnd() && Singleton<SelectPanelManager>.Instance.CanSelect(), "the quest's start, order and first move");
			return ComManager.m_LastError;
		}
	}
}
