/*
 * Fills one quest button in the quest menu from a quest master record. Setup first decides whether
 * the quest's special-event unlock condition is met by comparing the player's event points from
 * login data, and stores the result in m_SpEventUnlock. It then calls SetupLabel and SetupSprite,
 * which walk the button's child UILabel and UISprite components, match them by GameObject name,
 * and set their text, colour, sprite name and visibility. Both helpers read m_SpEventUnlock and
 * m_Item, so they only give correct results after Setup has assigned both. Children whose names
 * match no branch are left as they were.
 */
namespace QuestMenu
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Marked serializable so Unity can serialize the public fields when a Quest is held in a field
    /// of a serialized object.
    /// </summary>
    [Serializable]
    public class Quest
    {
        public UnityEngine.Transform m_Transform;
        public int m_No;
        public string m_QuestName;
        public string m_SpecialMode;
        public DateTime m_RemainTime;
        /// <summary>
        /// Every UISprite under the button, inactive ones included; SetupSprite replaces this array
        /// on each call.
        /// </summary>
        public UISprite[] ls;
        /// <summary>
        /// The master record from the last Setup call; SetupSprite reads its ids, flag number,
        /// challenge ids and zbtn_kind.
        /// </summary>
        public MasterDataRTD.QuestMaster m_Item;
        public UILabel m_LabelBonus;
        public UIButtonMessage m_Button;
        public UILabel m_LabelQuestName;
        public UILabel m_LabelTimeLimit;
        public UISprite m_QuestIcon;
        public UISprite m_QuestStatus;

        /// <summary>
        /// True when the quest has no special-event requirement, or when the player's points for
        /// that event reach the required amount. False when the points fall short or no entry for
        /// the event exists in the player's list.
        /// </summary>
        public bool m_SpEventUnlock;

        /// <summary>
        /// Entry point for binding a record to a button. It stores the transform and record,
        /// computes the unlock flag, and only then fills labels and sprites, because both helpers
        /// branch on that flag.
        /// </summary>
        public void Setup(Transform trans, MasterDataRTD.QuestMaster questMaster)
        {
            // 各値Setup
            this.m_Transform = trans;
            // Assigned before the unlock check because that check reads open_sp_event_id and
            // open_sp_event_point through m_Item.
            this.m_Item = questMaster;

            // 抽出条件のpoint
            int setDistance = questMaster.distance;
            // スペシャルイベント解放条件
            if (this.m_Item.open_sp_event_id != 0 && this.m_Item.open_sp_event_point > 0)
            {
                // Starts locked. Only a matching event entry with enough points switches it to
                // unlocked, so a player with no entry for the event stays locked.
                this.m_SpEventUnlock = false;
                // Reads the player's event points from the login data; this list must be filled
                // before Setup runs.
                foreach (CommunicationRTD.SpEventPointList ptList in ClientData.m_PlayerLogin.sp_event_point_list)
                {
                    if (ptList.sp_event_id == this.m_Item.open_sp_event_id)
                    {
                        // The threshold is inclusive. For example, with open_sp_event_point 100, a
                        // player at 99 points stays locked and a player at 100 is unlocked.
                        if (ptList.point >= this.m_Item.open_sp_event_point)
                        {
                            this.m_SpEventUnlock = true;
                        }
                        // Stops at the first entry with a matching event id, so any later entry
                        // with the same id is ignored even if it has more points.
                        break;
                    }
                }
            }
            else
            {
                // There is no requirement when the event id is 0 or the required point value is 0
                // or less, so such quests are always unlocked.
                this.m_SpEventUnlock = true;
            }

            // ラベル関連
            this.SetupLabel(trans, questMaster, setDistance);

            // スプライト関連
            this.SetupSprite(trans, questMaster);
        }

        /// <summary>
        /// Sets text and colour on the named labels. Locked quests show localized lock placeholders
        /// and the close colour in place of name, stamina and distance. The distance shown comes
        /// from the caller's argument, not from the record.
        /// </summary>
        private void SetupLabel(Transform trans, MasterDataRTD.QuestMaster questMaster, int distance)
        {
            // ラベル関連
            UILabel[] labelComponents =
                trans.GetComponentsInChildren<UILabel>(true);

            // GetComponentsInChildren is called with true, so labels on inactive children are also
            // updated. Each label is handled by at most one branch, chosen by its exact name.
            for (var i = 0; i < labelComponents.Length; i++)
            {
                if (labelComponents[i].name == "Label_questName")
                {
                    // Unlocked quests show the record's name in the default colour. Locked quests
                    // show the lock name text in the close colour.
                    if (this.m_SpEventUnlock)
                    {
                        // スペシャルイベント開催期間内 & 開放済み

                        // Quest名
                        labelComponents[i].text = questMaster.name;
                        labelComponents[i].color = GlobalDefines.QuestButton_DefaultLabel;
                    }
                    else
                    {
                        // 未解放
                        labelComponents[i].text = GameText.Get("SP_EVENT_LOCK_NAME");
                        labelComponents[i].color = GlobalDefines.QuestButton_CloseLabel;
                    }
                }
                else if (labelComponents[i].name == "Label_questNameSub")
                {
                    // When locked, the sub-name is cleared rather than replaced, so only the main
                    // name label carries the lock text.
                    if (this.m_SpEventUnlock)
                    {
                        // スペシャルイベント開催期間内 & 開放済み

                        // Quest名(サブ)
                        labelComponents[i].text = questMaster.name_sub;
                        labelComponents[i].color = GlobalDefines.QuestButton_DefaultLabelSub;
                    }
                    else
                    {
                        // 未解放
                        labelComponents[i].text = string.Empty;
                        labelComponents[i].color = GlobalDefines.QuestButton_CloseLabel;
                    }
                }
                else if (labelComponents[i].name == "Label_APnumber")
                {
                    if (this.m_SpEventUnlock)
                    {
                        // スペシャルイベント開催期間内 & 開放済み
                        // Bonus
                        int stamina = questMaster.stamina;
                        DebugLogger.Log(">NeedStamina / " + stamina.ToString());

                        // クエストアクティブチェック
                        UtilQuest.QuestActiveCheckUpdate(true);

                        // クエスト属性チェック
                        int qstAttribute = UtilQuest.GetQuestAttribute(this.m_Item.id);
                        // Attribute 1 halves the displayed stamina, rounded down. For example, 5
                        // becomes 2 and 1 becomes 0. Only the text changes; questMaster.stamina is
                        // not modified.
                        if (qstAttribute == 1)
                        {
                            // KCategoryAttribute.Eventの場合はAP 1/2
                            stamina = (int)UnityEngine.Mathf.Floor((float)(questMaster.stamina) * 0.5f);
                        }

                        // The text defaults to "1" and is only replaced when stamina is at least
                        // 1. So a stamina of 0, for example from halving 1, still shows "1". The
                        // single exception is the quest whose id equals
                        // GlobalDefines.LAST_QUEST_ID, which shows "0".
                        labelComponents[i].text = "1";
                        if (stamina >= 1)
                        {
                            labelComponents[i].text = string.Empty + stamina;
                        }
                        // 拠点スキップ時にバグったので対処
                        if (stamina == 0 && GlobalDefines.LAST_QUEST_ID == questMaster.id)
                            labelComponents[i].text = "0";

                        labelComponents[i].color = GlobalDefines.QuestButton_DefaultStamina;
                    }
                    else
                    {
                        // 未解放
                        labelComponents[i].text = GameText.Get("SP_EVENT_LOCK_NUM");
                        labelComponents[i].color = GlobalDefines.QuestButton_CloseLabel;
                    }
                }
                else if (labelComponents[i].name == "Label_Distancenumber")
                {
                    // Unlocked quests show the distance in the distance colour. Locked quests show
                    // the same lock number text used for stamina.
                    if (this.m_SpEventUnlock)
                    {
                        // スペシャルイベント開催期間内 & 開放済み

                        // 距離
                        if (distance == 0)
                        {
                            // A distance of 0 is shown as a single space instead of "0", so the
                            // field looks empty.
                            labelComponents[i].text = " ";
                        }
                        else
                        {
                            labelComponents[i].text = string.Empty + distance;
                        }
                        labelComponents[i].color = GlobalDefines.QuestButton_DefaultDistance;
                    }
                    else
                    {
                        // 未解放
                        labelComponents[i].text = GameText.Get("SP_EVENT_LOCK_NUM");
                        labelComponents[i].color = GlobalDefines.QuestButton_CloseLabel;
                    }
                }
                else if (labelComponents[i].name == "Label_Distance")
                {
                    // Label_Distance and Label_AP only get their colour changed; their text is
                    // left as set in the prefab.
                    if (this.m_SpEventUnlock)
                    {
                        // スペシャルイベント開催期間内 & 開放済み
                        labelComponents[i].color = GlobalDefines.QuestButton_DefaultLabel;
                    }
                    else
                    {
                        // 未解放
                        labelComponents[i].color = GlobalDefines.QuestButton_CloseLabel;
                    }
                }
                else if (labelComponents[i].name == "Label_AP")
                {
                    if (this.m_SpEventUnlock)
                    {
                        // スペシャルイベント開催期間内 & 開放済み
                        labelComponents[i].color = GlobalDefines.QuestButton_DefaultLabel;
                    }
                    else
                    {
                        // 未解放
                        labelComponents[i].color = GlobalDefines.QuestButton_CloseLabel;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the optional quest plate, then shows or hides the lock icon, the completion
        /// badge, the clear/new status and three challenge medal slots, each paired with an
        /// empty-slot sprite.
        /// </summary>
        private void SetupSprite(Transform trans, MasterDataRTD.QuestMaster questMaster)
        {
            // QuestPlate
            UIQuestPlate pdQuestPlate = trans.GetComponent<UIQuestPlate>();
            // The UIQuestPlate component is optional; a button without one skips this step and
            // continues with its sprites.
            if (null != pdQuestPlate)
            {
                pdQuestPlate.Setup(questMaster);
            }

            // スプライト関連
            this.ls = trans.GetComponentsInChildren<UISprite>(true);

            // Like the label loop, this matches children by exact name and includes inactive ones.
            for (int i = 0; i < this.ls.Length; i++)
            {
                if (this.ls[i].name == "Icon_Lock")
                {
                    // 解放されてなかったら鍵アイコンを表示
                    if (this.m_SpEventUnlock == false)
                    {
                        bool isCompleteQuest = ClientData.GetQuestChallengeComplete(this.m_Item);
                        // For locked quests the lock icon is shown at pixel-perfect size with its
                        // scale tween turned off, so it stays still. For unlocked quests the icon
                        // is hidden.
                        TweenScale tweenLocked = (TweenScale)this.ls[i].GetComponent("TweenScale");
                        this.ls[i].enabled = true;
                        this.ls[i].MakePixelPerfect();
                        if (tweenLocked != null)
                        {
                            tweenLocked.enabled = false;
                        }
                    }
                    else
                    {
                        this.ls[i].enabled = false;
                    }
                }
                else if (this.ls[i].name == "quest_statusCom")
                {
                    // 達成チェック
                    bool isCompleteQuest = ClientData.GetQuestChallengeComplete(this.m_Item);
                    TweenScale tweenCom = (TweenScale)this.ls[i].GetComponent("TweenScale");
                    // The completion badge appears only when the quest is both unlocked and
                    // complete, and it appears without its scale tween.
                    if (this.m_SpEventUnlock == false || isCompleteQuest == false)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                        this.ls[i].MakePixelPerfect();
                        if (tweenCom != null)
                        {
                            tweenCom.enabled = false;
                        }
                    }
                }
                else if (this.ls[i].name == "quest_status")
                {
                    if (this.m_SpEventUnlock == true)
                    {
                        bool isNewQuest = ClientData.GetQuestNewFlag(this.m_Item.flag_no);
                        bool isClearQuest = ClientData.GetQuestClearFlag(this.m_Item.flag_no);
                        // 達成チェック
                        bool isCompleteQuest = ClientData.GetQuestChallengeComplete(this.m_Item);
                        TweenScale tweenNew =
                            (TweenScale)this.ls[i].GetComponent("TweenScale");
                        // Status priority is complete, then clear, then new. A complete quest
                        // hides this sprite because the completion badge takes its place. A quest
                        // that is both cleared and new shows menu_clear, and only the menu_new
                        // state runs its scale tween.
                        if (isCompleteQuest == true)
                        {
                            this.ls[i].enabled = false;
                        }
                        else if (isClearQuest == true)
                        {
                            this.ls[i].enabled = true;
                            this.ls[i].spriteName = "menu_clear";
                            this.ls[i].MakePixelPerfect();
                            if (tweenNew != null)
                            {
                                tweenNew.enabled = false;
                            }
                        }
                        else if (isNewQuest == true)
                        {
                            this.ls[i].enabled = true;
                            this.ls[i].spriteName = "menu_new";
                            this.ls[i].MakePixelPerfect();
                            if (tweenNew != null)
                            {
                                tweenNew.enabled = true;
                            }
                        }
                        else
                        {
                            this.ls[i].enabled = false;
                        }
                    }
                    else
                    {
                        // Locked quests never show the clear or new status.
                        this.ls[i].enabled = false;
                    }
                }
                else if (this.ls[i].name == "bronz")
                {
                    // The filled medal for challenge 0 depends only on the player's challenge flag
                    // for this quest, so it is not hidden for locked quests.
                    if (ClientData.m_PlayerLogin.GetQuesutChallengeFlag(this.m_Item.id, this.m_Item.challenge_id_0) == false)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                    }
                }
                else if (this.ls[i].name == "emp_bronz")
                {
                    // A challenge id of 0 means the slot does not exist, so the empty-slot sprite
                    // is hidden. Otherwise it is shown with the neo variant for special-event
                    // count items, the default variant for any other zbtn_kind, or the siro
                    // variant when the quest is locked.
                    if (this.m_Item.challenge_id_0 == 0)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                        if (this.m_SpEventUnlock)
                        {
                            switch (this.m_Item.zbtn_kind)
                            {
                                case (int)KItemManagementType.eType.TYPE_SPECIAL_EVENT_COUNT_ITEM:
                                    this.ls[i].spriteName = "menu_dora_empty_neo";
                                    break;
                                default:
                                    this.ls[i].spriteName = "menu_dora_empty";
                                    break;
                            }
                        }
                        else
                        {
                            this.ls[i].spriteName = "menu_dora_empty_siro";
                        }
                    }
                }
                else if (this.ls[i].name == "silver")
                {
                    // Same rule as the bronz sprite, using challenge_id_1.
                    if (ClientData.m_PlayerLogin.GetQuesutChallengeFlag(this.m_Item.id, this.m_Item.challenge_id_1) == false)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                    }
                }
                else if (this.ls[i].name == "emp_silver")
                {
                    // Same slot rule as emp_bronz, applied to challenge_id_1.
                    if (this.m_Item.challenge_id_1 == 0)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                        if (this.m_SpEventUnlock)
                        {
                            switch (this.m_Item.zbtn_kind)
                            {
                                case (int)KItemManagementType.eType.TYPE_SPECIAL_EVENT_COUNT_ITEM:
                                    this.ls[i].spriteName = "menu_dora_empty_neo";
                                    break;
                                default:
                                    this.ls[i].spriteName = "menu_dora_empty";
                                    break;
                            }
                        }
                        else
                        {
                            this.ls[i].spriteName = "menu_dora_empty_siro";
                        }
                    }
                }
                else if (this.ls[i].name == "gold")
                {
                    // Same rule as the bronz sprite, using challenge_id_2.
                    if (ClientData.m_PlayerLogin.GetQuesutChallengeFlag(this.m_Item.id, this.m_Item.challenge_id_2) == false)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                    }
                }
                else if (this.ls[i].name == "emp_gold")
                {
                    // Same slot rule as emp_bronz, applied to challenge_id_2. The filled gold
                    // medal is set in its own branch, so both the medal and its empty slot can be
                    // enabled at once.
                    if (this.m_Item.challenge_id_2 == 0)
                    {
                        this.ls[i].enabled = false;
                    }
                    else
                    {
                        this.ls[i].enabled = true;
                        if (this.m_SpEventUnlock)
                        {
                            switch (this.m_Item.zbtn_kind)
                            {
                                case (int)KItemManagementType.eType.TYPE_SPECIAL_EVENT_COUNT_ITEM:
                                    this.ls[i].spriteName = "menu_dora_empty_neo";
                                    break;
                                default:
                                    this.ls[i].spriteName = "menu_dora_empty";
                                    break;
                            }
                        }
                        else
                        {
                            this.ls[i].spriteName = "menu_dora_empty_siro";
                        }
                    }
                }
            }
        }
    }
}
