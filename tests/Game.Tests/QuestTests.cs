using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CommunicationRTD;
using GameStatusManager;
using UnityEngine;
using Xunit;
using static Game.Tests.SocialSteps;

namespace Game.Tests
{
	// Jobs of the main menu's quest screens: the quest list, the helper list and the party confirm take the player into
	// the battle; the battle scene orders the quest.
	public class QuestTests
	{
		/// <summary>A boss always leaves a book, and a full unit box takes it all the same: over its limit, not to the presents.</summary>
		[Fact]
		public void AQuestsBooksTakeAFullBoxOverItsLimit()
		{
			using (GameHarness h = new GameHarness("max_unit", 3))
			{
				// The box filled by play: the server starts it with room for 3, Olga's starter and two friend gacha draws.
				Other o = NewOther(h, "Olga");
				Draw(h, o);
				Draw(h, o);
				Assert.Equal(3, ((JsonArray)Call(h, o, "get_units", new JsonObject())["units"]).Count);

				JsonObject clear = ClearOnServer(h, o, 10001);

				Assert.NotEmpty((JsonArray)clear["get_units"]);
				Assert.Equal(3 + ((JsonArray)clear["get_units"]).Count, ((JsonArray)Call(h, o, "get_units", new JsonObject())["units"]).Count);
				Assert.Empty((JsonArray)Call(h, o, "get_presents", new JsonObject()));
			}
		}

		/// <summary>The tutorial's last lesson opens the accessories (tutorial flag 15) at its first clear; another quest does not.</summary>
		[Fact]
		public void TheLastLessonsFirstClearOpensTheAccessories()
		{
			using (GameHarness h = new GameHarness())
			{
				Other o = NewOther(h, "Olga");
				Func<JsonObject, bool> open = clear => ((int)clear["user"]["tutorial_flags"][15 / 8] & (1 << 15 % 8)) != 0;
				Assert.False(open(ClearOnServer(h, o, 80001)));
				Assert.True(open(ClearOnServer(h, o, 80005)));
			}
		}

		[Fact]
		public void QuestHelperAndPartyConfirmTakeTheChosenPartyIntoTheBattle()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				h.Play(QuestScreens.ToFrontier);
				// The Frontier lists its first quest; the next opens once it is cleared.
				Assert.Equal(new List<int> { 10001 }, QuestScreens.Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST).m_List.ConvertAll(p => p.GetQuestMaster().id));
				h.Play(QuestScreens.Row(h, 10001) + "," + QuestScreens.HelperAndStart);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));

				Assert.Equal(new List<string> { "get_helpers 1000", "get_level_master 1000", "form_units 1000", "order_quest 1000" }, h.TakeServerLog());
				HelperData helper = ClientData.m_Helpers[1];
				Assert.Same(helper, MainMenu.m_HelperData);
				Assert.Equal(10001, ClientData.m_SelectedQuest.id);
				Assert.True(ClientData.m_Battling);
				// The battle party: the leader first, the helper in the quest's last slot (4 members).
				Assert.Equal(ClientData.GetUnitActiveParty(0).unit_id, Party.PartyUnit[0].CharaData.m_UnitData.unit_id);
				Assert.Equal(helper.unit_id, Party.PartyUnit[3].CharaData.m_UnitData.unit_id);
				Assert.Equal(helper.unit_level, Party.PartyUnit[3].CharaData.m_UnitData.level);
				Assert.True(Party.PartyUnit[3].CharaData.m_UnitData.isHelper);
				// The level's enemies come from the level data the confirm screen fetched.
				Assert.Equal(SaveDataManager.LoadLevelDataMasterDB("10001").enemy_table_master.enemy_list.Length, ClientData.m_EnemyTable.enemy_list.Length);
			}
		}

		// A second saved party is formed on the party screen (a flick to its page, a unit for its first slot). On the quest
		// confirm a flick turns back to the first party; a look at a member's detail and back keeps that change, so leaving
		// for the helper list sends the party now chosen (form_units).
		[Fact]
		public void APartyFlickedToOnTheQuestConfirmIsSentOnLeavingAfterAMembersDetail()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits.Find(u => u.instance_id != ClientData.m_PartyInfo.GetLeaderInstanceID());
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitPartyBase>(h, "click:Button_01");
				h.Play("flick:m_MultiPartySelector;-100,wait:10");
				UnitKit.Open<MMUnitPartyList>(h, "click:unitIcon1,click:Button_sele_fav");
				h.Play("click:" + UnitKit.Row(unit) + ",click:Button_sele_fav");
				UnitKit.Open<MMUnitPartyBase>(h, "wait:1");
				Assert.Equal(1, ClientData.m_PartyInfo.ActivePartyNum());
				Assert.Equal(unit.instance_id, ClientData.m_PartyInfo.party[1].instanceIds[0]);

				h.Play("click:m_TabColliders0,wait:60");
				QuestScreens.OpenFrontier(h);
				h.Play(QuestScreens.Row(h, 10001) + ",click:001/A");
				QuestScreens.Wait<MMQuestConfirm>(h, UIMainMenu.MENU_MODE.QUEST_CONFIRM);
				h.Play("flick:m_MultiPartySelector;100,wait:10");
				Assert.Equal(0, ClientData.m_PartyInfo.ActivePartyNum());
				h.TakeServerLog();

				h.Play("click:unitIcon_01,click:Button_detail");
				QuestScreens.Wait<MMUnitDetail>(h, UIMainMenu.MENU_MODE.UNIT_DETAIL);
				h.Play("click:m_Bg");
				QuestScreens.Wait<MMQuestConfirm>(h, UIMainMenu.MENU_MODE.QUEST_CONFIRM);
				h.Play("click:m_BackButton");
				QuestScreens.Wait<MMHelper>(h, UIMainMenu.MENU_MODE.SELECT_HELPER);
				Assert.Equal(new List<string> { "form_units 1000" }, h.TakeServerLog());
				JsonObject player;
				Assert.Equal(0, (int)UnitKit.Held(h, out player)["party"]["active"]);
			}
		}

		// Each run of the Green Meadow (3 action points) is ordered by its battle and retired from the battle menu; with fewer
		// than 3 points left the list stops the quest with a dialog that offers the shop or another quest.
		[Fact]
		public void AQuestCostingMoreActionPointsThanLeftIsStoppedAtTheListAndRefusedByTheServer()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int start = ClientData.m_ComPlayerData.action_point;
				int runs = 0;
				QuestScreens.OpenFrontier(h);
				while (ClientData.m_ComPlayerData.action_point >= 3)
				{
					h.Play(QuestScreens.Row(h, 10001) + "," + QuestScreens.HelperAndStart);
					Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
					h.Play("click:m_MenuBtnTrans,click:QuestMenu/Button_retire,click:DialogButton2/ButtonOK,scene:MainMenu");
					runs++;
					QuestScreens.OpenFrontier(h);
				}
				Assert.Equal(start / 3, runs);
				Assert.Equal(start % 3, ClientData.m_ComPlayerData.action_point);
				h.TakeServerLog();

				h.Play(QuestScreens.Row(h, 10001));
				h.RunUntil(() => GameHarness.Shown(DlgType.Button2) != null, "the dialog of too few action points");
				Assert.Equal(GameText.Get("DLG_NOST"), GameHarness.Shown(DlgType.Button2).Messages[0].text);
				h.Play("click:DialogButton2/ButtonCancel");
				QuestScreens.Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST);
				Assert.Empty(h.TakeServerLog());

				// Ordered anyway (as the battle scene orders it), the server refuses it and takes nothing.
				ClientData.m_SelectedQuest = ClientData.GetQuestMaster(10001);
				ComManager.Instance.OrderQuest(10001, 0, 0);
				h.RunUntil(ComManager.IsEnd, "order_quest");
				Assert.Equal(PROC_CODE.QUEST_BAD_CONDITION, ComManager.m_LastError);
				Assert.Equal(new List<string> { "order_quest 2102" }, h.TakeServerLog());
				JsonObject auth = h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID });
				Assert.Equal(start % 3, (int)auth["result"]["action_point"]);
			}
		}

		// The field map's event icons: the merchant (a reward event) gives its gift to the present box; the caravan (a quest
		// event) lists its quest, whose run it counts when its battle orders it.
		[Fact]
		public void AMapEventGivesItsRewardAndAnotherOpensItsQuestWhoseRunsItCounts()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				h.Play("click:FieldIcon_00_1,wait:60");
				h.TakeServerLog();

				h.Play("click:event_icon_01(00),click:UIMapEventDialog/m_ButtonOK");
				h.RunUntil(() => ComManager.IsEnd() && ClientData.GetMapEventCount(1) != 0 && ClientData.m_Presents.Exists(p => p.present_param_0 == 500), "the present box updated");
				Assert.Equal(new List<string> { "post_map_event 1000", "get_presents 1000" }, h.TakeServerLog());
				Assert.Equal(1, ClientData.GetMapEventCount(1));
				Assert.Single(ClientData.m_Presents, p => p.present_type == 1 && p.present_param_0 == 500 && p.message == "A gift from the wandering merchant.");

				h.Play("wait:60,click:event_icon_02(01),click:UIMapEventDialog/m_ButtonOK");
				Assert.Equal(new List<int> { 10005 }, QuestScreens.Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST).m_List.ConvertAll(p => p.GetQuestMaster().id));
				int ap = ClientData.m_ComPlayerData.action_point;
				h.Play(QuestScreens.Row(h, 10005) + "," + QuestScreens.HelperAndStart);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				Assert.Equal(1, ClientData.GetMapEventCount(2));
				Assert.Equal(ap - 2, ClientData.m_ComPlayerData.action_point);

				string session = h.ServerSession();
				JsonArray box = (JsonArray)h.Api("get_presents", new JsonObject(), session)["result"];
				Assert.Single(box, p => (int)p["present_type"] == 1 && (string)p["message"] == "A gift from the wandering merchant.");
				JsonArray counts = (JsonArray)h.Api("login", new JsonObject(), session)["result"]["map_event_count"];
				Assert.Equal(new[] { "1:1", "2:1" }, counts.Select(c => (uint)c["event_id"] + ":" + (uint)c["count"]).OrderBy(c => c));
			}
		}

		// Dusty Road, a quest of six, opens once the Frontier's first three quests are cleared by play; its list tells of the
		// party of six, and the helper leads to the six-slot confirm. Its first visit shows its tips; Go with the leader alone
		// is refused (five members are needed); each empty slot opens the party list, whose unit joins the party on that slot.
		// Go then takes the five and the helper into the battle, played to its clear and its result. The units come by play
		// too: the rare gacha draws fighters (the server starts the player with more quartz).
		[Fact]
		public void DustyRoadStartsFromItsSixSlotConfirmWithTheMembersPickedOnItsSlots()
		{
			using (GameHarness h = new GameHarness("free_paid_point", 20))
			{
				h.NewPlayer();
				for (int i = 0; i < 3; i++)
				{
					UnitKit.GachaMenu(h);
					h.Play("click:m_ButtonOriginal_05,click:DialogButton1T3/ButtonOK,wait:60,tap,click:MMUnitDetail/m_Bg");
				}
				h.Play("click:m_TabColliders0");
				foreach (int quest in new[] { 10001, 10002, 10003 }) QuestScreens.Clear(h, quest);
				h.Play("click:AreaIcon_01_area_icon_02");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the notice of the quest of six");
				Assert.Equal(GameText.Get("DLG_DINOSAUR_INST_QUEST"), GameHarness.Shown(DlgType.Button1).Messages[0].text);
				h.Play("click:DialogButton1/ButtonOK");
				h.Play(QuestScreens.Row(h, 10004) + ",click:001/A,click:DialogButton1/ButtonOK,click:m_BtnGoQuestTrans/Button");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the refusal of too few members");
				Assert.Equal(GameText.Get("DLG_ERR_UNDER_SELECT"), GameHarness.Shown(DlgType.Button1).Messages[0].text);
				h.Play("click:DialogButton1/ButtonOK");
				h.TakeServerLog();

				List<ulong> picked = new List<ulong>();
				for (int slot = 2; slot <= 5; slot++)
				{
					h.Play("click:unitIcon_0" + slot);
					QuestScreens.Wait<MMUnitPartyList>(h, UIMainMenu.MENU_MODE.UNIT_PARTY_LIST);
					int row = 0;
					UnitPanel panel;
					while ((panel = GameObject.Find("m_UnitList/m_Default/" + row.ToString("000")).GetComponentInChildren<UnitPanel>()).selected || panel.unit.master.kind != 1) row++;
					picked.Add(panel.unit.instance_id);
					h.Play("click:m_UnitList/m_Default/" + row.ToString("000") + ",click:Button_sele_fav");
					QuestScreens.Wait<MMQuestConfirm_6>(h, UIMainMenu.MENU_MODE.QUEST_CONFIRM_6);
					Assert.Equal(panel.unit.instance_id, GameObject.Find("unitIcon_0" + slot).GetComponent<UnitPanel>().unit.instance_id);
				}
				h.Play("click:m_BtnGoQuestTrans/Button,scene:Main");
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				Assert.Equal(new List<string> { "get_level_master 1000", "form_units 1000", "get_field_crash_master 1000", "order_quest 1000" }, h.TakeServerLog());
				// The battle's party: the five in their slots, the helper last.
				Assert.Equal(6, Party.PartyUnit.Length);
				Assert.Equal(picked, Party.PartyUnit.Skip(1).Take(4).Select(u => u.CharaData.m_UnitData.instance_id));
				Assert.True(Party.PartyUnit[5].CharaData.m_UnitData.isHelper);

				QuestScreens.PlayToFieldMap(h);
				Assert.True(ClientData.GetQuestClearFlag(ClientData.GetQuestMaster(10004).flag_no));
				Assert.Empty(EngineHost.Exceptions);
				// The server holds them in the active party (form_units).
				JsonObject party = (JsonObject)ShopSteps.ServerCall(h, "get_units")["result"]["party"];
				Assert.Equal(picked, ((JsonArray)party["party"][(int)party["active"]]["instanceIds"]).Skip(1).Take(4).Select(id => (ulong)id));
			}
		}

		// The event icon of the map opens the list of the event areas, whose row opens its quests; the festival's quest is
		// started from it as any other.
		[Fact]
		public void TheEventIconOpensTheEventQuestListWhoseQuestIsStarted()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				h.Play("click:UIEventFieldIcon");
				QuestScreens.Wait<MMAreaEvent>(h, UIMainMenu.MENU_MODE.SELECT_AREA_EVENT);
				h.Play("click:000");
				Assert.Equal(new List<int> { 10006 }, QuestScreens.Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST).m_List.ConvertAll(p => p.GetQuestMaster().id));
				Assert.Equal(3u, ClientData.m_QuestAreaID);
				h.Play(QuestScreens.Row(h, 10006) + "," + QuestScreens.HelperAndStart);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				Assert.Equal(10006, ClientData.m_SelectedQuest.id);
				Assert.Contains("order_quest 1000", h.TakeServerLog());
				Assert.Empty(EngineHost.Exceptions);
			}
		}
	}
}
