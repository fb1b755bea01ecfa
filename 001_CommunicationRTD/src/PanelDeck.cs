/*
 * Builds and serves the stream of panels for a quest. InitDeck turns the quest's five per-class
 * weights, adjusted by party units' master bonuses, into a shuffled byte pool of classes. It then
 * picks a scripted tutorial sequence by quest id and points the PopPanel delegate at the matching
 * pop method. Callers get each panel by invoking PopPanel. The scripted pop methods walk m_Panels
 * with counter, and after the last entry they swap PopPanel to an endless generator and raise the
 * SelectPanelManager TutorialEnd flag. InitDeck must run before the first PopPanel call, and
 * running it again resets counter and the delegate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelDeck: Singleton<PanelDeck>
{
    /// <summary>
    /// Signature shared by every pop method, so any of them, or a closure, can be stored in
    /// PopPanel.
    /// </summary>
    public delegate Panel PanelDeckHandler();

    /// <summary>
    /// Reassigned by InitDeck and by the scripted pop methods themselves, so a copy of the delegate
    /// taken earlier keeps pointing at an outdated source.
    /// </summary>
    public PanelDeckHandler PopPanel;
	
    /// <summary>
    /// Scripted tutorial entries, consumed in order by PopPanel_Main and PopPanel_SetDeck_to_Random
    /// and filled by one of the Init_*_Deck methods.
    /// </summary>
    TutorialPanelData[] m_Panels;
    /// <summary>
    /// Index of the next m_Panels entry to hand out; InitDeck resets it to 0, Init_Tutorial2_Deck
    /// does not.
    /// </summary>
    int counter = 0;

    /// <summary>
    /// Weighted pool of class bytes 0 to 4, one byte per unit of final weight; draws do not remove
    /// entries, so it never runs out.
    /// </summary>
    List<byte> m_Generater = null;

    /// <summary>
    /// Per-class weights from the quest, in the order sword, lance, archer, cane, heart; the two
    /// arrays below and the pool bytes use the same index order.
    /// </summary>
    int [] m_Rate_Base = new int[5];

    /// <summary>
    /// Sum of party bonuses and penalties per class, cleared at every InitDeck.
    /// </summary>
    int [] m_Rate_Modifi = new int[5];

    /// <summary>
    /// Effective weights: base plus modifier floored at 0, or 0 whenever the base weight is 0.
    /// </summary>
    int [] m_Rate_Final = new int[5];

    /// <summary>
    /// Pool capacity, with -1 meaning not yet computed. It is summed only on the first InitPanelBox
    /// call and kept afterwards, and it serves only as a capacity hint because the fill loop reads
    /// m_Rate_Final directly.
    /// </summary>
    int m_BoxSize = -1;

    public void InitDeck()
    {
        m_Rate_Base[0] = ClientData.m_SelectedQuest.panel_sword;
        m_Rate_Base[1] = ClientData.m_SelectedQuest.panel_lance;
        m_Rate_Base[2] = ClientData.m_SelectedQuest.panel_archer;
        m_Rate_Base[3] = ClientData.m_SelectedQuest.panel_cane;
        m_Rate_Base[4] = ClientData.m_SelectedQuest.panel_heart;

        // Modifiers are rebuilt from zero each time, so bonuses from an earlier party do not carry
        // over.
        Array.Clear(m_Rate_Modifi, 0, m_Rate_Modifi.Length);
        Party.ForEachUnit(delegate(Character unit) {
			if(unit.CharaData.m_PtMaster != null)
			{
                // Only type 127 masters change weights: style names the 1-based class that gains
                // num, and num_01 the 1-based class that loses num_02. Both must be 1 to 5 for the
                // array index to be valid. Units stack, e.g. two units with style 1 and num 2 add
                // 4 to the sword modifier.
                if (unit.CharaData.m_PtMaster.type == 127)
                {
                    m_Rate_Modifi[unit.CharaData.m_PtMaster.style - 1] += unit.CharaData.m_PtMaster.num;
                    m_Rate_Modifi[unit.CharaData.m_PtMaster.num_01 - 1] -= unit.CharaData.m_PtMaster.num_02;
                }
			}
        });

        // A class the quest disables (base 0) stays at 0 whatever the bonus, and the others are
        // clamped at 0. Example: base 3 with modifier -5 gives 0; base 3 with modifier +2 gives 5.
        for (int i = 0; i < m_Rate_Base.Length; ++i)
        {
            if (m_Rate_Base[i] != 0)
                m_Rate_Final[i] = Mathf.Max(0, m_Rate_Base[i] + m_Rate_Modifi[i]);
            else
                m_Rate_Final[i] = 0;
        }

        // Must follow the loop above, because the pool is filled from m_Rate_Final.
        this.InitPanelBox();

        counter = 0;
        // Quest ids 80000, 80001, 80002 and 80005 play scripted sequences; any other id uses only
        // the weighted random generator. The first sequence ends in a fixed-way, leader-class
        // closure, and the other three end in PopPanel_Normal.
        switch (ClientData.m_SelectedQuest.id)
        {
            case 80000:
                this.Init_NewTutorial01_Deck();
                PopPanel = PopPanel_Main;
                break;
            case 80001:
                this.Init_NewTutorial02_Deck();
                PopPanel = PopPanel_SetDeck_to_Random;
                break;
            case 80002:
                this.Init_NewTutorial03_Deck();
                PopPanel = PopPanel_SetDeck_to_Random;
                break;
            case 80005:
                this.Init_NewTutorial04_Deck();
                PopPanel = PopPanel_SetDeck_to_Random;
                break;
            default:
                PopPanel = PopPanel_Normal;
                break;
        }
    }

    void InitPanelBox()
    {
        if (m_BoxSize == -1)
        {
            m_BoxSize = 0;
            for (int i =0; i < m_Rate_Final.Length; ++i)
            {
                m_BoxSize += m_Rate_Final[i];
            }
        }

        if (m_Generater == null)
        {
            m_Generater = new List<byte>(m_BoxSize);
        }
        else
        {
            m_Generater.Clear();
            // Count is 0 after Clear, so setting Capacity here cannot fall below Count.
            m_Generater.Capacity = m_BoxSize;
        }
        // The pool is cleared above, so calling InitDeck again rebuilds it from the current
        // weights only.
        for (int i = 0; i < m_Rate_Final.Length; ++i)
        {
            // Class index i contributes m_Rate_Final[i] copies of its byte. Example: final weights
            // 3,0,2,0,1 give the pool 0,0,0,2,2,4 before shuffling.
            for (int j = 0; j < m_Rate_Final[i]; ++j)
            {
                // Routes each index through the action-class enum to its byte; the default case
                // also writes 0.
                switch ((GlobalDefines.PANEL_ACTION_CLASS)(byte)i)
                {
                    case GlobalDefines.PANEL_ACTION_CLASS.Sword:
                        m_Generater.Add((byte)0);
                        break;
                    case GlobalDefines.PANEL_ACTION_CLASS.Lance:
                        m_Generater.Add((byte)1);
                        break;
                    case GlobalDefines.PANEL_ACTION_CLASS.Archer:
                        m_Generater.Add((byte)2);
                        break;
                    case GlobalDefines.PANEL_ACTION_CLASS.Magic:
                        m_Generater.Add((byte)3);
                        break;
                    case GlobalDefines.PANEL_ACTION_CLASS.Heal:
                        m_Generater.Add((byte)4);
                        break;
                    default:
                        m_Generater.Add((byte)0);
                        break;
                }
            }
        }

        // Random.Range with ints excludes the upper bound, so 50 to 199 random pair swaps are
        // made, and a swap may pick the same slot twice. At least one final weight must be
        // positive so there are slots to index.
        int rndBox = UnityEngine.Random.Range(50, 200);
        for (int i = 0; i < rndBox; ++i)
        {
            int ri = UnityEngine.Random.Range(0, m_Generater.Count);
            int rj = UnityEngine.Random.Range(0, m_Generater.Count);

            byte work = m_Generater[ri];
            m_Generater[ri] = m_Generater[rj];
            m_Generater[rj] = work;
        }
    }

    GlobalDefines.PANEL_ACTION_CLASS GetPanelClass()
    {
        // Draws a uniform index without removal, so a class's chance is its weight over the pool
        // size. With the pool 0,0,0,2,2,4, byte 0 comes up with probability 3/6.
        int rnd = UnityEngine.Random.Range(0, m_Generater.Count);
        return (GlobalDefines.PANEL_ACTION_CLASS)m_Generater[rnd];
    }

    //通常品のチュートリアルパネル抽選
    public Panel PopPanel_Main()
    {
        // Copies the counter-th scripted entry into a fresh Panel; counter stays below
        // m_Panels.Length here because the delegate is replaced as soon as the last entry is
        // handed out.
        Panel newPanel = new Panel();
        newPanel.Lock = m_Panels[counter].Lock;
        newPanel.LockCancelTurn = m_Panels[counter].lockCancelTurn;
        newPanel.CharacterClass = m_Panels[counter].Class;
        newPanel.SetWayIndex(m_Panels[counter].wayIndex);

        ++counter;
        // After the last entry the delegate becomes a closure that keeps returning the leader's
        // class on a way from Panel.GetNewTuto01_WayID(). It reads Party.PartyUnit[0] at each
        // call, not once.
        if (counter == m_Panels.Length)
        {
            //ラスト=>ノーマル
            this.PopPanel = delegate {
                GlobalDefines.PANEL_ACTION_CLASS selectClass = (GlobalDefines.PANEL_ACTION_CLASS)Party.PartyUnit[0].CharaData.ActClass;
                return PopPanel_Select(Panel.GetNewTuto01_WayID(), selectClass);
            };
            Singleton<SelectPanelManager>.Instance.TutorialEnd = true; //チュートリアル終わったフラグをたてる
        }

        return newPanel;
    }

    /// <summary>
    /// Builds a panel of the given class with the way clamped into 0 to 10; for example -3 becomes
    /// 0 and 14 becomes 10.
    /// </summary>
    public Panel PopPanel_Select(int way, GlobalDefines.PANEL_ACTION_CLASS type)
    {
        Panel newPanel = new Panel();

        if(way < 0) {
            way = 0;
        }
        else if(way >= 11) {
            way = 10;
        }
        newPanel.SetWayIndex(way);
        newPanel.CharacterClass = type;

        return newPanel;
    }

    /// <summary>
    /// Generator for ordinary quests and for the end of scripted sequences 2 to 4; it raises
    /// TutorialEnd on every call. Ways run from 0 to 10 because the int upper bound of Random.Range
    /// is exclusive.
    /// </summary>
    Panel PopPanel_Normal()
    {
        Singleton<SelectPanelManager>.Instance.TutorialEnd = true; //チュートリアル終わったフラグをたてる
        Panel newPanel = new Panel();
        int rndWay = UnityEngine.Random.Range(0, 11);
        newPanel.SetWayIndex(rndWay);
        newPanel.CharacterClass = GetPanelClass();
        // The pool draw above always happens, but while ActiveSkillManager reports a positive
        // m_PanelCallTurn, its m_PanelCallClass replaces the drawn class.
        if (Singleton<ActiveSkillManager>.Instance.m_PanelCallTurn > 0)
        {
            newPanel.CharacterClass = Singleton<ActiveSkillManager>.Instance.m_PanelCallClass;
        }

        return newPanel;
    }

    /// <summary>
    /// Every entry uses the leader's class. Entries without Lock keep the C# default false, so only
    /// the fifth entry, at way 5 with lockCancelTurn 8, is unlocked.
    /// </summary>
    void Init_NewTutorial01_Deck()
    {
        GlobalDefines.PANEL_ACTION_CLASS actClass = (GlobalDefines.PANEL_ACTION_CLASS)Party.PartyUnit[0].CharaData.ActClass;
        m_Panels = new TutorialPanelData[8]   // 生成する数は 8 マスのパネル
        {
            new TutorialPanelData() { Class = actClass, wayIndex = Panel.GetNewTuto01_WayID(), lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = Panel.GetNewTuto01_WayID(),  lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = Panel.GetNewTuto01_WayID(), lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = Panel.GetNewTuto01_WayID(), lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 5, lockCancelTurn = 8},
            new TutorialPanelData() { Class = actClass,  wayIndex = Panel.GetNewTuto01_WayID(), lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass,  wayIndex = Panel.GetNewTuto01_WayID(), lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass,  wayIndex = Panel.GetNewTuto01_WayID(), lockCancelTurn = 9, Lock = true},
        };
    }

    /// <summary>
    /// Entries that omit Class get the enum value 0, and entries that omit wayIndex get way 0. Only
    /// the seventh entry, a lance at way 5, is unlocked.
    /// </summary>
    void Init_NewTutorial02_Deck()
    {
        GlobalDefines.PANEL_ACTION_CLASS actClass = (GlobalDefines.PANEL_ACTION_CLASS)Party.PartyUnit[0].CharaData.ActClass;
        this.m_Panels = new TutorialPanelData[17]
        {
            new TutorialPanelData() { Class = actClass, wayIndex = 6, lockCancelTurn = 13, Lock = true },
            new TutorialPanelData() { wayIndex = 6,  lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Lance, wayIndex = 6, lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Lance, wayIndex = 6, lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { wayIndex = 5, lockCancelTurn = 10, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Magic, wayIndex = 5, lockCancelTurn = 13, Lock = true },
            new TutorialPanelData() {  Class = GlobalDefines.PANEL_ACTION_CLASS.Lance, wayIndex = 5, lockCancelTurn = 8},
            new TutorialPanelData() { wayIndex = 5, lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Lance, wayIndex = 5, lockCancelTurn = 11, Lock = true},
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Archer, wayIndex = 6, lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Lance, wayIndex = 5, lockCancelTurn = 15, Lock = true},
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Heal, wayIndex = 5, lockCancelTurn = 12, Lock = true },
            new TutorialPanelData() {  Class = GlobalDefines.PANEL_ACTION_CLASS.Archer, wayIndex = 5, lockCancelTurn = 15, Lock = true},
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Magic, wayIndex = 5, lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Magic, wayIndex = 5, lockCancelTurn = 14, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Magic, wayIndex = 6, lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Magic, wayIndex = 6, lockCancelTurn = 15, Lock = true },
        };
    }

    /// <summary>
    /// GetRandomClass picks any class except the leader's for the alternating entries. The sixth
    /// entry omits wayIndex and so uses way 0, and only the fourth entry is unlocked.
    /// </summary>
    void Init_NewTutorial03_Deck()
    {
        GlobalDefines.PANEL_ACTION_CLASS actClass = (GlobalDefines.PANEL_ACTION_CLASS)Party.PartyUnit[0].CharaData.ActClass;
        this.m_Panels = new TutorialPanelData[9]
        {
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 10, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = actClass, wayIndex = 7, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 6, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = actClass, wayIndex = 4, lockCancelTurn = 8 },
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 5, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = actClass, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = actClass, wayIndex = 2, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 5, lockCancelTurn = 9, Lock = true },
            new TutorialPanelData() { Class = actClass, wayIndex = 4, lockCancelTurn = 9, Lock = true },
        };
    }

    /// <summary>
    /// Its first nine entries repeat tutorial 3's classes and ways with different lockCancelTurn
    /// values. Seven more entries follow, ending with a fixed Magic panel.
    /// </summary>
    void Init_NewTutorial04_Deck()
    {
        GlobalDefines.PANEL_ACTION_CLASS actClass = (GlobalDefines.PANEL_ACTION_CLASS)Party.PartyUnit[0].CharaData.ActClass;
        this.m_Panels = new TutorialPanelData[16]
        {
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 10, lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 7,  lockCancelTurn = 10, Lock = true},
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 6, lockCancelTurn = 12, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 4, lockCancelTurn = 8},
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 5, lockCancelTurn = 11, Lock = true },
            new TutorialPanelData() { Class = actClass, lockCancelTurn = 14, Lock = true },
            new TutorialPanelData() { Class = actClass, wayIndex = 2, lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = GetRandomClass(actClass), wayIndex = 5, lockCancelTurn = 13, Lock = true },
            new TutorialPanelData() { Class = actClass, wayIndex = 4,  lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 10,  lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 7,  lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 7,  lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 4,  lockCancelTurn = 13, Lock = true},
            new TutorialPanelData() { Class = actClass, lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = actClass, wayIndex = 6,  lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Magic, wayIndex = 6, lockCancelTurn = 15,Lock = true },
        };
    }

    /// <summary>
    /// Not reached from InitDeck's switch. It only replaces m_Panels and leaves counter and
    /// PopPanel as they are, so popping from it relies on the caller resetting counter and pointing
    /// PopPanel at a scripted pop method.
    /// </summary>
    public void Init_Tutorial2_Deck()
    {
        GlobalDefines.PANEL_ACTION_CLASS actClass = (GlobalDefines.PANEL_ACTION_CLASS)Party.PartyUnit[0].CharaData.ActClass;
        GlobalDefines.PANEL_ACTION_CLASS clsWeak;
        GlobalDefines.PANEL_ACTION_CLASS clsStrong;
        GlobalDefines.PANEL_ACTION_CLASS clsCaution;
        {
            // Assigns three roles relative to the leader's class. The default case, which covers
            // Heal and any unlisted value, gives the same trio as a Sword leader.
            switch(actClass) {
                case GlobalDefines.PANEL_ACTION_CLASS.Sword: {
                    clsWeak     = GlobalDefines.PANEL_ACTION_CLASS.Lance;
                    clsStrong   = GlobalDefines.PANEL_ACTION_CLASS.Archer;
                    clsCaution  = GlobalDefines.PANEL_ACTION_CLASS.Magic;
                } break;
                case GlobalDefines.PANEL_ACTION_CLASS.Lance: {
                    clsWeak     = GlobalDefines.PANEL_ACTION_CLASS.Sword;
                    clsStrong   = GlobalDefines.PANEL_ACTION_CLASS.Archer;
                    clsCaution  = GlobalDefines.PANEL_ACTION_CLASS.Magic;
                } break;
                case GlobalDefines.PANEL_ACTION_CLASS.Archer: {
                    clsWeak     = GlobalDefines.PANEL_ACTION_CLASS.Lance;
                    clsStrong   = GlobalDefines.PANEL_ACTION_CLASS.Sword;
                    clsCaution  = GlobalDefines.PANEL_ACTION_CLASS.Magic;
                } break;
                case GlobalDefines.PANEL_ACTION_CLASS.Magic: {
                    clsWeak     = GlobalDefines.PANEL_ACTION_CLASS.Lance;
                    clsStrong   = GlobalDefines.PANEL_ACTION_CLASS.Archer;
                    clsCaution  = GlobalDefines.PANEL_ACTION_CLASS.Sword;
                } break;
                default: // NONE / HEAL
                {
                    clsWeak     = GlobalDefines.PANEL_ACTION_CLASS.Lance;
                    clsStrong   = GlobalDefines.PANEL_ACTION_CLASS.Archer;
                    clsCaution  = GlobalDefines.PANEL_ACTION_CLASS.Magic;
                }
                break;
            }
        }

        // Of the 21 entries, only the seventh (strong class, way 9, lockCancelTurn 8) leaves Lock
        // unset. Entries without wayIndex use way 0.
        this.m_Panels = new TutorialPanelData[21]
        {
            new TutorialPanelData() { Class = clsStrong,        wayIndex = 4, lockCancelTurn = 16, Lock = true},
            new TutorialPanelData() { Class = clsWeak,          wayIndex = 7, lockCancelTurn = 10, Lock = true },
            new TutorialPanelData() { Class = actClass,         wayIndex = 5, lockCancelTurn = 9, Lock = true},
            new TutorialPanelData() { Class = clsCaution,       wayIndex = 8, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = clsCaution,       wayIndex = 2, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = clsStrong,        lockCancelTurn = 15, Lock = true },
            new TutorialPanelData() { Class = clsStrong,        wayIndex = 9, lockCancelTurn = 8 },
            new TutorialPanelData() { Class = actClass,         wayIndex = 5, lockCancelTurn = 11, Lock = true},
            new TutorialPanelData() { Class = actClass,         wayIndex = 4, lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = clsWeak,          wayIndex = 2, lockCancelTurn = 11, Lock = true},
            new TutorialPanelData() { Class = actClass,         wayIndex = 5, lockCancelTurn = 14, Lock = true},
            new TutorialPanelData() { Class = clsCaution,       wayIndex = 8, lockCancelTurn = 13, Lock = true},
            new TutorialPanelData() { Class = clsStrong,        wayIndex = 8, lockCancelTurn = 12, Lock = true},
            new TutorialPanelData() { Class = actClass,         wayIndex = 4, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = actClass,         wayIndex = 4, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = clsStrong,        wayIndex = 2, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = clsStrong,        wayIndex = 8, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = clsWeak,          lockCancelTurn = 18, Lock = true },
            new TutorialPanelData() { Class = clsCaution,       wayIndex = 4, lockCancelTurn = 17, Lock = true},
            new TutorialPanelData() { Class = clsWeak,          wayIndex = 5, lockCancelTurn = 18, Lock = true},
            new TutorialPanelData() { Class = GlobalDefines.PANEL_ACTION_CLASS.Lance, wayIndex = 5, lockCancelTurn = 16, Lock = true},
        };
    }

    /// <summary>
    /// Steps through m_Panels the same way as PopPanel_Main, but after the last scripted entry the
    /// delegate falls through to the weighted random generator.
    /// </summary>
    Panel PopPanel_SetDeck_to_Random()
    {
        Panel newPanel = new Panel();
        newPanel.Lock = m_Panels[counter].Lock;
        newPanel.LockCancelTurn = m_Panels[counter].lockCancelTurn;
        newPanel.CharacterClass = m_Panels[counter].Class;
        newPanel.SetWayIndex(m_Panels[counter].wayIndex);

        ++counter;
        if (counter == m_Panels.Length)
        {
            //ラスト=>ノーマル
            this.PopPanel = PopPanel_Normal;
            Singleton<SelectPanelManager>.Instance.TutorialEnd = true; //チュートリアル終わったフラグをたてる
        }

        return newPanel;
    }

    /// <summary>
    /// Retries uniform draws over 0 to 4 until the result differs from not_class. With one of five
    /// values excluded, each try succeeds with probability 4/5; if not_class lies outside 0 to 4,
    /// the first draw is returned.
    /// </summary>
    GlobalDefines.PANEL_ACTION_CLASS GetRandomClass(GlobalDefines.PANEL_ACTION_CLASS not_class)
    {
        GlobalDefines.PANEL_ACTION_CLASS newClass;
        do {
            newClass = (GlobalDefines.PANEL_ACTION_CLASS)((byte)UnityEngine.Random.Range(0, 5));
        }
        while (newClass == not_class);

        return newClass;
    }
}

/// <summary>
/// Plain record for one scripted panel; fields left out of an initialiser take C# defaults (0, the
/// enum's zero value, false).
/// </summary>
public class TutorialPanelData
{
    public int wayIndex;
    public int lockCancelTurn;
    public GlobalDefines.PANEL_ACTION_CLASS Class;
    public bool Lock;
}
