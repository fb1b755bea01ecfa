// What the unit tests share: units given to the player through the present box (the staff's presents), what the
// server holds, and the unit screens of the main menu. The start's scene content has none of these screens: they are
// made here as the scene holds them (their widgets and the parts listed below as children, a UnitPanel under each
// list's original button) and joined to the main menu's menus before it sets them up.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	static class UnitKit
	{
		/// <summary>
		/// Units (id, level pairs) sent by the staff to the present box, the box opened (with what else it holds) and the
		/// unit list fetched again; gives the new units as ClientData holds them, in the order given.
		/// </summary>
		public static List<MasterDataRTD.UnitData> Give(GameHarness h, params int[] idLevel)
		{
			HashSet<ulong> before = new HashSet<ulong>();
			foreach (MasterDataRTD.UnitData u in ClientData.m_PlayerUnits) before.Add(u.instance_id);
			uint user = ClientData.m_ComPlayerData.user_id;
			for (int i = 0; i < idLevel.Length; i += 2) h.Server.SendPresent(user, 4, idLevel[i], idLevel[i + 1], "unit");
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetPresents()));
			List<ulong> serials = new List<ulong>();
			foreach (PresentData p in ClientData.m_Presents) serials.Add(p.serial_number);
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.OpenPresent(serials.ToArray())));
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));
			List<MasterDataRTD.UnitData> got = new List<MasterDataRTD.UnitData>();
			foreach (MasterDataRTD.UnitData u in ClientData.m_PlayerUnits)
			{
				if (!before.Contains(u.instance_id)) got.Add(u);
			}
			// In the order given: the server numbers the units as it opens the presents.
			got.Sort((a, b) => a.instance_id.CompareTo(b.instance_id));
			return got;
		}

		/// <summary>A new user with the master tables downloaded, as the main menu's download leaves them.</summary>
		public static void UserWithMaster(GameHarness h)
		{
			h.NewUser();
			ComManager.StartDownloadCoroutine();
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.Coroutine_Download(new[] { ComManager.COMQ.MASTER }, false)));
			ComManager.EndDownloadCoroutine();
		}

		/// <summary>
		/// The main menu after the title's start, the download and the login bonus, with the unit menu, the fusion screen
		/// and the screens of the types given among its menus; runs until a menu change is possible.
		/// </summary>
		public static void MainMenuWith(GameHarness h, params Type[] screens)
		{
			// A player past the tutorial: the device keeps the count of its finished parts.
			LocalStorage.SetKeyChainItem(GlobalDefines.TUTO_KEY, GlobalDefines.PREFS_TUTO_COMP.ToString(), GlobalDefines.APP_NAME);
			TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
			h.RunUntil(() => { title.OnButton_Start(); return MainMenu.Instance != null; }, "the main menu");
			List<UIMenuCtrl> ctrls = new List<UIMenuCtrl>(MainMenu.Instance.m_MenuCtrls);
			// The unit menu, and the fusion screen whose materials it clears, are always there.
			List<Type> types = new List<Type> { typeof(MMUnitMenu), typeof(MMUnitUnion) };
			foreach (Type t in screens) if (!types.Contains(t)) types.Add(t);
			foreach (Type t in types) ctrls.Add(AddScreen(MainMenu.Instance, t));
			MainMenu.Instance.m_MenuCtrls = ctrls.ToArray();
			foreach (UnitPanel p in MainMenu.Instance.GetComponentsInChildren<UnitPanel>(true)) Badges(p);
			// The day's first login shows its bonus; the player closes it.
			h.RunUntil(() => (MainMenu.Instance.IsMenuChangeEnable() && MainMenu.Instance.m_MenuMode != UIMainMenu.MENU_MODE.LOGIN) || GameObject.Find("m_UILoginBonusDialog") != null, "the main menu or the login bonus");
			if (GameObject.Find("m_UILoginBonusDialog") != null) h.Play("click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK");
			h.RunUntil(() => MainMenu.Instance.IsMenuChangeEnable(), "the main menu ready for a change " + State());
			// The fusion tips (shown once, on the first visits) seen.
			SaveDataManager.Tutorial_Union = 4;
		}

		/// <summary>
		/// What the server holds for the game's account: the player (auth_user's result) and get_units' result (units,
		/// accessories, party). The game's own session ends with it.
		/// </summary>
		public static JsonObject Held(GameHarness h, out JsonObject player)
		{
			JsonObject auth = h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID });
			player = (JsonObject)auth["result"];
			return (JsonObject)h.Api("get_units", new JsonObject(), (string)auth["session_id"])["result"];
		}

		/// <summary>The unit of the instance id in get_units' result, or null.</summary>
		public static JsonObject HeldUnit(JsonObject held, ulong instanceId)
		{
			foreach (JsonNode n in (JsonArray)held["units"])
			{
				if ((ulong)n["instance_id"] == instanceId) return (JsonObject)n;
			}
			return null;
		}

		/// <summary>The main menu's screen of the type.</summary>
		public static T Screen<T>() where T : UIMenuCtrl
		{
			foreach (UIMenuCtrl c in MainMenu.Instance.m_MenuCtrls)
			{
				if (c is T) return (T)c;
			}
			return null;
		}

		/// <summary>A tap on a unit's panel in the screen's list, delivered as the input manager does (to the panel's callback object).</summary>
		public static void Tap(UIMenuCtrl screen, MasterDataRTD.UnitData unit)
		{
			foreach (UnitPanel p in screen.GetComponentsInChildren<UnitPanel>())
			{
				if (p.unit != null && p.unit.instance_id == unit.instance_id && p.touchCallbackObj != null)
				{
					p.touchCallbackObj.SendMessage("PushButton", p.gameObject);
					return;
				}
			}
			throw new Xunit.Sdk.XunitException("no panel of unit " + unit.instance_id + " on " + screen.GetType().Name);
		}

		/// <summary>A tap on the button of that name of a screen or dialog, as the input manager delivers the hit.</summary>
		public static void Press(UIBase target, string button)
		{
			Transform t = target.transform.Find(button);
			if (t == null)
			{
				t = new GameObject(button).transform;
				t.parent = target.transform;
			}
			target.PushButton(t.gameObject);
		}

		/// <summary>What keeps the main menu from a menu change, for a failure's message.</summary>
		public static string State()
		{
			string r = "mode " + MainMenu.Instance.m_MenuMode + " chg " + MainMenu.Instance.mb_ChangeEnable + " first " + MainMenu.m_FirstDownload + " talk " + (UITalkManager.Instance == null ? "-" : UITalkManager.Instance.IsEnd().ToString()) + " close " + UIMenuCtrl.m_CloseMenuCount + " open " + UIMenuCtrl.m_OpenMenuCount + " fx " + ResidentManager.Instance.isEffectEnd + " com " + ComManager.IsEnd();
			foreach (UIMenuCtrl c in MainMenu.Instance.m_MenuCtrls) r += "\n " + c.GetType().Name + " act " + c.menuActive + " self " + c.gameObject.activeSelf + " cr " + c.closeRequest + " or " + c.openRequest + " wc " + c.waitClose;
			return r;
		}

		// Parts of the game's own classes that a screen's scene object held (others stay null: links to other screens,
		// effects).
		static readonly HashSet<Type> s_Parts = new HashSet<Type> { typeof(MMUnitList), typeof(Dialog), typeof(UnitPanel), typeof(Dialog_Sell), typeof(SellUnitIcon), typeof(UIFlickPanel),
			typeof(Dialog_AcceConvUnitToAcce) };

		// Arrays of parts the game reads by index ("Class.field": count).
		static readonly Dictionary<string, int> s_Elements = new Dictionary<string, int>
		{
			{ "Dialog_Sell.SellIcons", 10 }, { "UIFlickPanelBase.m_Page", 3 }, { "MMUnitPartyBase.m_UnitPanels", 3 },
			{ "MMUnitPartyBase.m_PartySkill", 3 }, { "MMUnitPartyBase.m_PartySkillDesc", 3 }, { "MMUnitPartyBase.m_ActiveSkill", 3 },
			{ "MMUnitPartyBase.m_ActiveSkillDesc", 3 }, { "MMUnitPartyBase.m_ActiveSkillSoul", 3 }, { "MMUnitPartyBase.m_PanelSkill", 3 },
			{ "MMUnitPartyBase.m_PanelSkillDesc", 3 }, { "MMUnitPartyBase.m_InfomationPages", 3 },
		};

		static UIMenuCtrl AddScreen(MainMenu menu, Type type)
		{
			GameObject go = new GameObject(type.Name);
			go.transform.parent = menu.transform;
			go.SetActive(false);
			UIMenuCtrl screen = (UIMenuCtrl)go.AddComponent(type);
			MMUnitUnion union = screen as MMUnitUnion;
			if (union != null)
			{
				union.m_UnitPanels = new UnitPanel[6];
				for (int i = 0; i < union.m_UnitPanels.Length; i++) union.m_UnitPanels[i] = Panel(go.transform, "unitIcon" + i);
			}
			Fill(screen, 0);
			MMUnitPartyBase party = screen as MMUnitPartyBase;
			if (party != null)
			{
				// The party's panels are those of the selector's first page, named by slot.
				party.m_PageLabelNames = new[] { "PARTY_PAGE_SKILL", "PARTY_PAGE_ACTIVE", "PARTY_PAGE_PANEL" };
				GameObject[] pages = (GameObject[])typeof(UIFlickPanelBase).GetField("m_Page", BindingFlags.Instance | BindingFlags.NonPublic)
					.GetValue(typeof(MMUnitPartyBase).GetField("m_MultiPartySelector", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(party));
				for (int i = 0; i < party.m_UnitPanels.Length; i++)
				{
					party.m_UnitPanels[i].name = "unitIcon" + (i + 1);
					party.m_UnitPanels[i].gameObject.AddComponent<BoxCollider>();
					party.m_UnitPanels[i].transform.parent = pages[0].transform;
				}
			}
			// The unit list is the sub-menu of the screens that show one.
			FieldInfo list = type.GetField("m_UnitList") ?? type.GetField("m_AccessoryList");
			if (list != null) screen.m_SubMenuCtrl = (UIMenuCtrl)list.GetValue(screen);
			go.SetActive(true);
			return screen;
		}

		static UnitPanel Panel(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.AddComponent<BoxCollider>();
			UnitPanel panel = go.AddComponent<UnitPanel>();
			Fill(panel, 1);
			return panel;
		}

		const int MaxDepth = 5;

		// Unity serializes a hidden public field too; the input state of the base classes is left as it starts.
		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(HideInInspector), false) && (f.DeclaringType == typeof(UIBase) || f.DeclaringType == typeof(UIMenuCtrl))) return false;
			return f.IsPublic ? (f.Attributes & FieldAttributes.NotSerialized) == 0 : f.IsDefined(typeof(SerializeField), false);
		}

		static Component Part(Component owner, Type type, string name, int depth)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = owner.transform;
			Component part = type == typeof(GameObject) ? null : type == typeof(Transform) ? go.transform : go.AddComponent(type);
			// Objects the screens animate (dialogs, cursors, pages: any plain object) carry an Animation.
			if (part is Dialog || part is UIScrollBar || part is Dialog_Sell || type == typeof(GameObject)) go.AddComponent<Animation>();
			if (part is MMUnitList) go.AddComponent<BoxCollider>();
			if (part is UIDraggablePanel) go.AddComponent<UIPanel>();
			if (owner is MMUnitList && (name == "m_DefaultOriginalButton" || name == "m_PagingOriginalButton"))
			{
				go.AddComponent<BoxCollider>();
				Fill(go.AddComponent<UnitPanel>(), depth + 1);
			}
			if (part != null && part != go.transform) Fill(part, depth + 1);
			return part != null ? part : go.transform;
		}

		// Fields that hold what the screen sets while it runs, empty in the scene.
		static readonly HashSet<string> s_RunState = new HashSet<string> { "MMUnitPartyBase.m_InAnimationObject", "MMUnitPartyBase.m_OutAnimationObject" };

		static bool Wanted(Type ft)
		{
			if (ft == typeof(GameObject)) return true;
			if (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return false;
			return ft.Assembly != typeof(MainMenu).Assembly || s_Parts.Contains(ft);
		}

		/// <summary>
		/// Fills the null references of the serialized fields with new children: engine and widget parts always, the
		/// game's own classes only when s_Parts has them; a list's original buttons carry a UnitPanel.
		/// </summary>
		static void Fill(Component owner, int depth)
		{
			if (depth >= MaxDepth) return;
			for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || s_RunState.Contains(t.Name + "." + f.Name)) continue;
					Type ft = f.FieldType;
					object value = f.GetValue(owner);
					int count;
					if (ft.IsArray && s_Elements.TryGetValue(t.Name + "." + f.Name, out count) && (value == null || ((Array)value).Length == 0))
					{
						Array array = Array.CreateInstance(ft.GetElementType(), count);
						for (int i = 0; i < count; i++)
						{
							Component part = Part(owner, ft.GetElementType(), f.Name + i, depth);
							array.SetValue(ft.GetElementType() == typeof(GameObject) ? (object)part.gameObject : part, i);
						}
						f.SetValue(owner, array);
					}
					else if (value == null && Wanted(ft))
					{
						Component part = Part(owner, ft, f.Name, depth);
						f.SetValue(owner, ft == typeof(GameObject) ? (object)part.gameObject : part);
					}
				}
			}
			if (owner is UnitPanel) Badges((UnitPanel)owner);
		}

		/// <summary>The atlas of a panel's number badge, with the two badges the panel switches between.</summary>
		static void Badges(UnitPanel panel)
		{
			if (panel.numberBase == null) return;
			GameObject go = GameObject.Find("MenuAtlas");
			if (go == null)
			{
				go = new GameObject("MenuAtlas");
				go.transform.parent = MainMenu.Instance.transform;
				UIAtlas menuAtlas = go.AddComponent<UIAtlas>();
				menuAtlas.spriteList.Add(new UIAtlas.Sprite { name = "menu_party_selectnumber" });
				menuAtlas.spriteList.Add(new UIAtlas.Sprite { name = "menu_favorite" });
			}
			panel.numberBase.atlas = go.GetComponent<UIAtlas>();
		}
	}
}
