using System;
using System.Collections.Generic;
using CommunicationRTD;
using GameStatusManager;
using UnityEngine;
using Xunit.Sdk;

namespace Game.Tests
{
	// The player's way through the quest screens and the battle by input, with the names the README gives: the map's
	// icons, the list's rows, the helper's row, the confirm's start; in the battle taps and drags on the panels.
	internal static class QuestScreens
	{
		/// <summary>From the world map to the Frontier's quest list (the field's icon, then the area's).</summary>
		public const string ToFrontier = "click:FieldIcon_00_1,wait:60,click:AreaIcon_01_area_icon_02,wait:60";

		/// <summary>The Frontier's quest list from the map on screen: the world map (after the title) or the field map (after a quest).</summary>
		public static void OpenFrontier(GameHarness h)
		{
			h.RunUntil(() => MainMenu.Instance != null && MainMenu.Instance.IsMenuChangeEnable() && ComManager.IsEnd()
				&& Array.Exists(MainMenu.Instance.m_MenuCtrls, c => (c is MMWorldMap || c is MMFieldMap) && c.menuActive), "a map taking input");
			h.Play(MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP ? ToFrontier : "click:AreaIcon_01_area_icon_02,wait:60");
		}

		/// <summary>The helper list's second row, then the confirm's start: the battle scene.</summary>
		public const string HelperAndStart = "click:001/A,click:m_BtnGoQuestTrans/Button,scene:Main";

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

		/// <summary>The list's row of the quest, as the player finds it on screen: "click:NNN".</summary>
		public static string Row(GameHarness h, int questId)
		{
			UIQuestPlate plate = Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST).m_List.Find(p => p.GetQuestMaster().id == questId);
			if (plate == null) throw new XunitException("no row of quest " + questId + " in the list");
			return "click:" + plate.name;
		}

		/// <summary>A new player's Green Meadow with the second helper: the battle, ordered and taking the first move.</summary>
		public static void EnterBattle(GameHarness h)
		{
			h.NewPlayer();
			h.Play(ToFrontier);
			h.Play(Row(h, 10001) + "," + HelperAndStart);
			StartQuest(h);
		}

		/// <summary>
		/// The Frontier's quest played from the map on screen to its clear (with the second helper) and through its result to
		/// the field map (PlayToFieldMap).
		/// </summary>
		public static void Clear(GameHarness h, int questId)
		{
			OpenFrontier(h);
			h.Play(Row(h, questId) + "," + HelperAndStart);
			StartQuest(h);
			PlayToFieldMap(h);
		}

		/// <summary>
		/// The battle played to its clear, then its result (PlayToReward), the first clear's reward closed, the helper's dialog
		/// declined: the field map.
		/// </summary>
		public static void PlayToFieldMap(GameHarness h)
		{
			PlayToReward(h);
			h.Play((GameObject.Find("m_DialogReward/ButtonOK") != null ? "click:m_DialogReward/ButtonOK," : "") + "click:m_HelpersDialog/ButtonCancel");
			Wait<MMFieldMap>(h, UIMainMenu.MENU_MODE.FIELD_MAP);
		}

		/// <summary>The battle played to its clear, the tips dialog closed, the main menu's result (clear_quest3 served) and its pages.</summary>
		public static void PlayToReward(GameHarness h)
		{
			Fight(h, () => InState(GameState.GameStateGameClear));
			h.Play("click:DialogButton1/ButtonOK,scene:MainMenu");
			h.RunUntil(() => h.TakeServerLog().Contains("clear_quest3 1000"), "the result's clear_quest3");
			ResultPages(h);
		}

		/// <summary>
		/// The result's pages up to the first clear's reward (or a later clear's helper dialog): a tap each (unit exp, the
		/// quest's exp, money and books); a book of a unit new to the player shows the unit, whose detail goes back on a touch
		/// of its background.
		/// </summary>
		public static void ResultPages(GameHarness h)
		{
			for (int i = 0; i < 30 && GameObject.Find("m_DialogReward/ButtonOK") == null && GameObject.Find("m_HelpersDialog/ButtonCancel") == null; i++)
			{
				h.Play((MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.UNIT_DETAIL ? "click:MMUnitDetail/m_Bg" : "tap") + ",wait:30");
			}
		}

		/// <summary>
		/// The quest's start in the battle scene: the level loads, the game starts (the party, the panels, the restore save),
		/// GameManager orders the quest and the panels take the player's first move. Gives order_quest's result.
		/// </summary>
		public static PROC_CODE StartQuest(GameHarness h)
		{
			h.RunUntil(() => Application.loadedLevelName == "Main" && StatusManager.Instance != null && StatusManager.Instance.CurrentGameState == GameState.GameStateField
				&& ClientData.m_LastGetEnemyInfo != null && ComManager.IsEnd() && Singleton<SelectPanelManager>.Instance.CanSelect(), "the quest's start, order and first move");
			return ComManager.m_LastError;
		}

		/// <summary>
		/// Plays the battle until done() holds: on the road a tap on the top row's right panel (it moves the party along
		/// it), in a fight the move given (a drag along the bottom row chains what links; a tap sends one panel); then
		/// the next turn.
		/// </summary>
		public static void Fight(GameHarness h, Func<bool> done, string fightMove = "drag:80;72;560;72", int maxTurns = 300)
		{
			for (int i = 0; i < maxTurns; i++)
			{
				Still(h, done);
				if (done()) return;
				// The move's touches take a frame each (a drag 20 pixels a frame); the battle takes it after them.
				h.Play((Singleton<SelectPanelManager>.Instance.IsFieldMode() ? "tap:560;216" : fightMove) + ",wait:30");
			}
			throw new XunitException("the battle not over after " + maxTurns + " turns (life " + Party.Life + ", state " + StatusManager.Instance.CurrentGameState + ")");
		}

		/// <summary>Runs until the panels take the next move (or done() holds).</summary>
		public static void Still(GameHarness h, Func<bool> done = null)
		{
			h.RunUntil(() => (done != null && done()) || Singleton<SelectPanelManager>.Instance.CanSelect(), "the panels taking a move", 6000);
		}

		public static bool InState(GameState state)
		{
			return Application.loadedLevelName == "Main" && StatusManager.Instance != null && StatusManager.Instance.CurrentGameState == state;
		}
	}
}
