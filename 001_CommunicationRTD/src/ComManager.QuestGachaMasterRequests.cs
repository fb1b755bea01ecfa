/*
 * Builds and sends server requests for quest start, info, clear and continue, for capacity and
 * action point purchases, for purchase cancel, for gacha draws and for master data and hash
 * checks. Each public coroutine follows one pattern: it polls the shared m_SeqEnd flag until no
 * other sequence is running, clears it to claim the channel, stores any arguments in static
 * fields, selects an endpoint with SetAddress, points m_CreateRequestJsonFunc at a matching
 * builder, runs SequenceCoroutine_Common, then sets m_SeqEnd back to true. The builders read the
 * static fields and ClientData, set m_DelayDialogText, and leave their serialized request in
 * m_ReqJson. Arguments must therefore be written before SequenceCoroutine_Common calls the
 * builder, and the shared flag serializes every request made through these methods.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 414

public partial class ComManager : Singleton<global::ComManager>
{
    // ==============================================================================

    private static void CreateRequest_OrderQuest()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        // The retry count and token go to the constructor, and the token is set again as a field
        // before serialization.
        CommunicationRTD.RequestOrderQuest request = new CommunicationRTD.RequestOrderQuest(
                RetryCount, m_Token);

        // The quest id goes through uint and is concatenated onto an empty string, so the server
        // receives it as a decimal string, for example 12 becomes "12".
        request.quest_id = "" + (uint)m_QuestID;
        request.floor = ClientData.m_QuestHierarchy;
        request.helper_user_id = "" + m_HelperID;

        // Without a friend unit, the helper unit id and level are sent as 0 rather than left out.
        MasterDataRTD.UnitData frindUnit = ClientData.GetFriendUnit();
        if (frindUnit != null)
        {
            request.helper_unit_id = frindUnit.master.id;
            request.helper_unit_lv = frindUnit.level;
        }
        else
        {
            request.helper_unit_id = 0;
            request.helper_unit_lv = 0;
        }

        // A resume id and a 0/1 flag for halved stamina go with the quest start, taken from state
        // the caller set beforehand.
        request.resume_id = m_ResumeID;
        request.bonus_stamina = ClientData.m_StaminaHalf ? 1 : 0;

        // Each key is a MASTERDB enum value as an integer string and each value is the locally
        // stored hash for that master, so the server can compare the two. Dictionary.Add throws on
        // a repeated key, so each master may appear once.
        request.hashes = new Dictionary<string, string>();

        // Only for a selected quest whose id is 80000 are most hashes sent as "0". The limit
        // skill, talk dialog, area, field and world masters keep their real hashes on both
        // branches.
        if (ClientData.m_SelectedQuest.id != 80000)
        {
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.UNIT_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.UNIT_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER).ToString());
            // The level data hash is a separate field built from the quest id rather than an entry
            // in the dictionary.
            request.level_data_hash = SaveDataManager.GetLevelDataMasterHash(m_QuestID).ToString();

            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ACCESSORY_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.ACCESSORY_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER).ToString());

            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_AREA_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_AREA_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER).ToString());

            request.hashes.Add(((int)MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER).ToString());
  
        }
        else
        {
            // This branch adds the same keys as the first branch in the same order, so the server
            // receives an identical key set whichever branch runs.
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.UNIT_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER).ToString(),
                "0");
            // The level data hash is also forced to "0" here, matching the other zeroed entries.
            request.level_data_hash = "0";

            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.ACCESSORY_MASTER).ToString(),
                "0");
            // These five masters get real hashes even on the zeroed branch.
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER).ToString());

            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_AREA_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_AREA_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER).ToString());
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER).ToString(),
                SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER).ToString());

            // Both asset bundle masters are zeroed on this branch, like the quest and unit masters
            // above.
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER).ToString(),
                "0");
            request.hashes.Add(((int)MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER).ToString(),
                "0");
        }

        request.token = m_Token;

        // The serialized request is left in m_ReqJson, where the common send sequence reads it.
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================

    public IEnumerator GetQuestInfo()
    {
        // m_SeqEnd works as a shared busy flag: while another sequence holds it (false), this
        // coroutine re-checks every 0.01 seconds.
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // Claiming the flag before the first yield that follows keeps a second waiting coroutine
        // from starting its own request at the same time.
        m_SeqEnd = false;

        // The builder is stored as a delegate rather than called here, so the request JSON is
        // built inside SequenceCoroutine_Common, which reads the current RetryCount and m_Token.
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_GetQuestInfo);

        SetAddress(PHP.ADRS_GET_QUEST_INFO);
        yield return StartCoroutine(SequenceCoroutine_Common());

        // The flag is released only after the common sequence ends, which lets the next queued
        // request continue.
        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式のクエスト情報リクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_GetQuestInfo()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        // These plain requests are flat string dictionaries. Every value, including the numbers,
        // is converted to a string before serialization.
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ver", "6.0.2");
        request.Add("retry", RetryCount.ToString());
        request.Add("token", m_Token);
        // The user id comes from the player data held in ClientData, so that data must be loaded
        // before this request is built.
        request.Add("user_id", ClientData.m_ComPlayerData.user_id.ToString());

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================

    public IEnumerator QuestClear()
    {
        // Same wait-and-claim protocol as the other sequences, so this request waits behind any
        // request already in flight.
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_QuestClear);

        SetAddress(PHP.ADRS_CLEAR_QUEST);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式のクエストクリアリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_QuestClear()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        // Sends the reward totals for one quest: experience, money, quest id, a derived soul
        // value, and the unit and challenge lists.
        CommunicationRTD.RequestClearQuest request = new CommunicationRTD.RequestClearQuest(
                RetryCount, m_Token);

        request.exp = ClientData.m_GotExp;
        request.game_money = ClientData.m_GotMoney;
        request.quest_id = (uint)ClientData.m_SelectedQuest.id;
        // Soul is the gathered soul times the quest's reward_soul, raised to the power 0.65,
        // floored, then multiplied by 15. For example, 100 gives 100^0.65 ≈ 19.95, floored to 19,
        // and 19 × 15 = 285.
        float soul = (float)(ClientData.m_GotSoul * ClientData.m_SelectedQuest.reward_soul);
        soul = Mathf.Pow(soul, 0.65f);
        soul = Mathf.Floor(soul);
        // The cast to uint happens before the multiplication, so the product is computed as an
        // unsigned integer.
        request.yorisiro_exp = (uint)soul * 15u;

        // The lists are always created, so a null source sends an empty array rather than a
        // missing field.
        request.units = new List<CommunicationRTD.RequestClearQuest.GotBook>();
        if (ClientData.m_Books != null)
        {
            // Each collected unit is copied as an id and level pair in its original order.
            for (int i = 0; i < ClientData.m_Books.Count; ++i)
            {
                CommunicationRTD.RequestClearQuest.GotBook book =
                        new CommunicationRTD.RequestClearQuest.GotBook();

                book.unit_id = ClientData.m_Books[i].id;
                book.level = ClientData.m_Books[i].level;
                request.units.Add(book);
            }
        }

        // Challenge ids are copied one by one into a new list, so later changes to
        // ClientData.m_ChallengeID do not reach the request.
        request.challenge_id_list = new List<int>();
        if (ClientData.m_ChallengeID != null)
        {
            for (int i = 0; i < ClientData.m_ChallengeID.Count; i++)
            {
                request.challenge_id_list.Add(ClientData.m_ChallengeID[i]);
            }
        }

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================

    public IEnumerator QuestClear2()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_QuestClear2);

        SetAddress(PHP.ADRS_CLEAR_QUEST2);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式のクエストクリアリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_QuestClear2()
    {
        // 保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        CommunicationRTD.RequestClearQuest2 request = new CommunicationRTD.RequestClearQuest2(
                RetryCount, m_Token);

        // Batch form: the array holds one entry per stored quest result, in the same order as
        // ClientData.m_QuestResult.
        request.list = new CommunicationRTD.RequestClearQuest2.Quest[ClientData.m_QuestResult.Count];

        for (int i = 0; i < ClientData.m_QuestResult.Count; ++i)
        {
            CommunicationRTD.RequestClearQuest2.Quest data
                    = new CommunicationRTD.RequestClearQuest2.Quest();

            // The quest master array is fetched again on every result and scanned linearly. The
            // first entry whose id matches the result's quest id supplies reward_soul.
            MasterDataRTD.QuestMaster[] questMaster = ClientData.GetQuestMaster();
            MasterDataRTD.QuestMaster selectedQuestMaster = null;
            for (int j = 0; j < questMaster.Length; ++j)
            {
                if (questMaster[j].id == ClientData.m_QuestResult[i].m_QuestID)
                {
                    selectedQuestMaster = questMaster[j];
                    break;
                }
            }

            data.exp = ClientData.m_QuestResult[i].m_GetExp;
            data.game_money = ClientData.m_QuestResult[i].m_GetMoney;
            data.quest_id = (uint)ClientData.m_QuestResult[i].m_QuestID;
            {
                // Uses the same soul formula as the single clear, but with the party soul stored
                // in this result.
                float soul = (float)(ClientData.m_QuestResult[i].m_PartySoul * selectedQuestMaster.reward_soul);
                soul = Mathf.Pow(soul, 0.65f);
                soul = Mathf.Floor(soul);
                data.yorisiro_exp = (uint)soul * 15u;
            }


            // Add some books.
            data.units = new List<CommunicationRTD.RequestClearQuest2.Quest.GotBook>(5);
            if (ClientData.m_QuestResult[i].m_Books != null)
            {
                for (int j = 0; j < ClientData.m_QuestResult[i].m_Books.Count; ++j)
                {
                    var book = new CommunicationRTD.RequestClearQuest2.Quest.GotBook();

                    book.unit_id = ClientData.m_QuestResult[i].m_Books[j].id;
                    book.level = ClientData.m_QuestResult[i].m_Books[j].level;
                    data.units.Add(book);
                }
            }


            // Add some challenge IDs.
            data.challenge_id_list = new List<int>(8);
            if (ClientData.m_QuestResult[i].m_ChallengeID != null)
            {
                for (int j = 0; j < ClientData.m_QuestResult[i].m_ChallengeID.Count; ++j)
                {
                    data.challenge_id_list.Add(ClientData.m_QuestResult[i].m_ChallengeID[j]);
                }
            }


            data.sp_event_point = ClientData.m_QuestResult[i].m_GetEventPoint;
            // Per-element experience is read from m_AttributeExp indexed by the EleCharacter enum
            // values, so that array must have a slot for each of the five elements.
            data.attribute_exp_none = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_NONE];
            data.attribute_exp_fire = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_FIRE];
            data.attribute_exp_water = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_WATER];
            data.attribute_exp_shine = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_SHINE];
            data.attribute_exp_dark = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_DARK];


            // Entries are written by index into the preallocated array, so every slot from 0 to
            // Count-1 is filled.
            request.list[i] = data;
        }

        // The instance id array is copied into request.party_instance_id slot by slot, using the
        // source array's length as the bound.
        if (ClientData.m_UnitParty != null)
        {
            for (int i = 0; i < ClientData.m_uBattleUnitInstanceIds.Length; ++i)
            {
                request.party_instance_id[i] = ClientData.m_uBattleUnitInstanceIds[i];
            }
        }

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================

    public IEnumerator QuestClear3()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_QuestClear3);

        SetAddress(PHP.ADRS_CLEAR_QUEST3);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式のクエストクリアリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_QuestClear3()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        CommunicationRTD.RequestClearQuest3 request = new CommunicationRTD.RequestClearQuest3(
                RetryCount, m_Token);

        // Same batch layout as the previous clear request, but without the soul calculation and
        // with per-result unit experience added.
        request.list = new CommunicationRTD.RequestClearQuest3.Quest[ClientData.m_QuestResult.Count];

        for (int i = 0; i < ClientData.m_QuestResult.Count; ++i)
        {
            CommunicationRTD.RequestClearQuest3.Quest data
                    = new CommunicationRTD.RequestClearQuest3.Quest();

            data.exp = ClientData.m_QuestResult[i].m_GetExp;
            data.game_money = ClientData.m_QuestResult[i].m_GetMoney;
            data.quest_id = (uint)ClientData.m_QuestResult[i].m_QuestID;

            // Add some books.
            data.units = new List<CommunicationRTD.RequestClearQuest3.Quest.GotBook>(5);
            if (ClientData.m_QuestResult[i].m_Books != null)
            {
                for (int j = 0; j < ClientData.m_QuestResult[i].m_Books.Count; ++j)
                {
                    var book = new CommunicationRTD.RequestClearQuest3.Quest.GotBook();

                    book.unit_id = ClientData.m_QuestResult[i].m_Books[j].id;
                    book.level = ClientData.m_QuestResult[i].m_Books[j].level;
                    data.units.Add(book);
                }
            }


            // Add some challenge IDs.
            data.challenge_id_list = new List<int>(8);
            if (ClientData.m_QuestResult[i].m_ChallengeID != null)
            {
                for (int j = 0; j < ClientData.m_QuestResult[i].m_ChallengeID.Count; ++j)
                {
                    data.challenge_id_list.Add(ClientData.m_QuestResult[i].m_ChallengeID[j]);
                }
            }


            data.sp_event_point = ClientData.m_QuestResult[i].m_GetEventPoint;
            data.attribute_exp_none = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_NONE];
            data.attribute_exp_fire = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_FIRE];
            data.attribute_exp_water = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_WATER];
            data.attribute_exp_shine = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_SHINE];
            data.attribute_exp_dark = ClientData.m_QuestResult[i].m_AttributeExp[(int)AppStaticValue.EleCharacter.ELEMENT_DARK];
            // unit_exp is the field this request carries in addition to the previous batch clear's
            // fields.
            data.unit_exp = ClientData.m_QuestResult[i].m_GetUnitExp;

            request.list[i] = data;
        }

        // Party instance ids are copied the same way as in the previous clear request.
        if (ClientData.m_UnitParty != null)
        {
            for (int i = 0; i < ClientData.m_uBattleUnitInstanceIds.Length; ++i)
            {
                request.party_instance_id[i] = ClientData.m_uBattleUnitInstanceIds[i];
            }
        }

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================

    public IEnumerator ContinueQuest(int count)
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        // The continue count is held in a static field so the static builder can read it, and it
        // is reset to 0 once the sequence finishes.
        m_ContinueCount = count;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_ContinueQuest);

        SetAddress(PHP.ADRS_CONTINUE_QUEST);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
        // Resetting here means a later build that skips setting the count sends 0 rather than a
        // leftover value.
        m_ContinueCount = 0;
    }

    /// <summary>
    /// Json形式のクエスト続ける選択リクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_ContinueQuest()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ver", "6.0.2");
        request.Add("retry", RetryCount.ToString());
        request.Add("token", m_Token);
        request.Add("floor", ClientData.m_QuestHierarchy.ToString());
        // The floor and continue count are both sent as strings, for example a count of 2 becomes
        // "2".
        request.Add("quest_continue", m_ContinueCount.ToString());

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }


    // ==============================================================================

    public IEnumerator BuyActionPoint()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        // This purchase uses the shared CreateRequest_Common builder instead of a request-specific
        // one.
        SetAddress(PHP.ADRS_BUY_ACTION_POINT);
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_Common);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }


    // ==============================================================================

    public IEnumerator BuyMaxUnit()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(PHP.ADRS_BUY_MAX_UNIT);
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_BuyMaxUnit);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式の所持数を増やすリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_BuyMaxUnit()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ver", "6.0.2");
        request.Add("retry", RetryCount.ToString());
        request.Add("token", m_Token);
        // The request carries the current capacity value held in the player data, not a change
        // amount, so the caller must keep that data current.
        request.Add("max_unit", ClientData.m_ComPlayerData.max_unit.ToString());

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }


    // ==============================================================================

    public IEnumerator BuyMaxFriend()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(PHP.ADRS_BUY_MAX_FRIEND);
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_BuyMaxFriend);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式の所持数を増やすリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_BuyMaxFriend()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ver", "6.0.2");
        request.Add("retry", RetryCount.ToString());
        request.Add("token", m_Token);
        // Same shape as the unit capacity request, with the friend limit taken from the player
        // data.
        request.Add("max_friend", ClientData.m_ComPlayerData.max_friend.ToString());

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }


    // ==============================================================================

    public IEnumerator BuyMaxAccessory()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(PHP.ADRS_BUY_MAX_ACCESSORY);
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_BuyMaxAccessory);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式の所持数を増やすリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_BuyMaxAccessory()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ver", "6.0.2");
        request.Add("retry", RetryCount.ToString());
        request.Add("token", m_Token);
        // Same shape again, with the accessory capacity taken from the player data.
        request.Add("max_accessory", ClientData.m_ComPlayerData.max_accessory.ToString());

        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================

    public IEnumerator PurchaseCancel()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(PHP.ADRS_PURCHASE_CANCEL);
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_PurchaseCancel);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// Json形式のガチャチケット購入キャンセルリクエストを作成し、リクエスト文字列を作成する
    /// </summary>
    private static void CreateRequest_PurchaseCancel()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("ver", "6.0.2");
        request.Add("retry", RetryCount.ToString());
        request.Add("token", m_Token);
        // The value is overwritten on the next line, so the platform field is always sent as "1".
        string request_status = "0";
        request_status = "1";
        request.Add("platform", request_status);
 
        // Request Jsonを作成する
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }



    // ==============================================================================
    private static Dictionary<string, string> GetGachaCheckMasterHashes()
    {
        // Hashes are collected through AddHashes over the MDB_HASHES_CHECK_DL_MAIN_MENU set with
        // isClear set to false, so each gacha request carries the same hash set.
        var request = new Dictionary<string, string>();
        AddHashes(ref request, MDB_HASHES_CHECK_DL_MAIN_MENU, isClear: false);
        return request;
    }

    /// <summary>
    /// ガチャを引く
    /// </summary>
    public IEnumerator BuyGacha(int gacha_id,bool tutorial_flag=false)
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(ComManager.PHP.ADRS_BUY_GACHA);

        // The gacha id and tutorial flag stay in static fields until the builder reads them inside
        // the common sequence.
        m_GachaID = gacha_id;
        m_TutorialFlag = tutorial_flag;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_BuyGacha);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }
    /// <summary>
    /// ガチャを引く
    /// </summary>
    private static void CreateRequest_BuyGacha()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_GACHA");

        CommunicationRTD.RequestBuyGacha request = new CommunicationRTD.RequestBuyGacha(
                RetryCount, m_Token);

        request.gacha_id = m_GachaID;
        request.tutorial_flag = m_TutorialFlag;
        // The player's total paid points go with each draw request.
        request.paid_point = ClientData.m_ComPlayerData.total_paid_point;
        System.DateTime nowTime = ClientData.GetNowTimeUTC();
        // The client time is taken in UTC and formatted as a ten-digit year, month, day and hour
        // string, with no minutes or seconds.
        request.client_date = nowTime.ToString("yyyyMMddHH");
        request.hashes = GetGachaCheckMasterHashes();
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }

    /// <summary>
    /// ガチャを引く
    /// </summary>
    public IEnumerator BuyGacha_10(int gacha_id, bool tutorial_flag = false)
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        // Apart from this endpoint, the flow and stored fields match the single draw.
        SetAddress(ComManager.PHP.ADRS_BUY_GACHA_SPECIAL);
        m_GachaID = gacha_id;
        m_TutorialFlag = tutorial_flag;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_BuyGacha_10);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    /// <summary>
    /// ガチャを引く
    /// </summary>
    private void  CreateRequest_BuyGacha_10()
    {
        //保存用のデータをセットしていく。
        m_DelayDialogText = GameText.Get("LD_GACHA");

        // Builds the same request shape as the single draw. This builder is an instance method, so
        // the delegate created for it is bound to the current ComManager.
        CommunicationRTD.RequestBuyGacha request = new CommunicationRTD.RequestBuyGacha(
                RetryCount, m_Token);

        request.gacha_id = m_GachaID;
        request.tutorial_flag = m_TutorialFlag;
        request.paid_point = ClientData.m_ComPlayerData.total_paid_point;
        System.DateTime nowTime = ClientData.GetNowTimeUTC();
        request.client_date = nowTime.ToString("yyyyMMddHH");
        request.hashes = GetGachaCheckMasterHashes();
        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }

    // ==============================================================================

    public static void GetMasterDB(MasterDataRTD.MASTERDB masterID, string hashCode)
    {
        // The target is stored first, then the sequence is started on the singleton instance,
        // because this static method has no instance of its own to start a coroutine on.
        Ready_GetMasterDB(masterID, hashCode);
        Singleton<global::ComManager>.Instance.StartCoroutine(
                Singleton<global::ComManager>.Instance.Sequence_GetMasterDB());
    }

    /// <summary>
    /// Prepares a full-data fetch without starting it, for callers that run Sequence_GetMasterDB
    /// themselves. The values stay in static fields until CreateRequest_GetMasterDB reads them, so
    /// a later Ready_ call made before then replaces them.
    /// </summary>
    public static void Ready_GetMasterDB(MasterDataRTD.MASTERDB masterID, string hashCode)
    {
        m_MasterID = (int)masterID;
        m_MasterHashCode = hashCode;
        m_MasterHashOnly = false;
    }

    public static void GetMasterDBHash(MasterDataRTD.MASTERDB masterID, string hashCode)
    {
        Ready_GetMasterDBHash(masterID, hashCode);
        // Differs from GetMasterDB only in the flag set by the Ready_ call, which becomes
        // compare_hash_only in the request.
        Singleton<global::ComManager>.Instance.StartCoroutine(
                Singleton<global::ComManager>.Instance.Sequence_GetMasterDB());
    }

    /// <summary>
    /// Same fields as Ready_GetMasterDB, but with hash-only comparison turned on.
    /// </summary>
    public static void Ready_GetMasterDBHash(MasterDataRTD.MASTERDB masterID, string hashCode)
    {
        m_MasterID = (int)masterID;
        m_MasterHashCode = hashCode;
        m_MasterHashOnly = true;
    }

    /// <summary>
    /// Runs one master data request on the endpoint shared with the hash check sequence. Only the
    /// builder differs.
    /// </summary>
    public IEnumerator Sequence_GetMasterDB()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(PHP.ADRS_GET_MASTER);

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_GetMasterDB);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    private static void CreateRequest_GetMasterDB()
    {
        m_DelayDialogText = GameText.Get("LD_DOWNLOAD");

        CommunicationRTD.RequestGetMaster request = new CommunicationRTD.RequestGetMaster(
                RetryCount, m_Token);

        // compare_hash_only comes from whichever Ready_ call ran last.
        request.compare_hash_only = m_MasterHashOnly;

        // This builder always asks for exactly one master, taking its type and hash from the
        // stored fields.
        request.get_data_list = new CommunicationRTD.RequestGetMaster.ClientMaster[1];
        request.get_data_list[0] = new CommunicationRTD.RequestGetMaster.ClientMaster();
        request.get_data_list[0].type = m_MasterID;
        request.get_data_list[0].hash = m_MasterHashCode;
        // The response format flag is decided per master through MasterDBFormat.IsUseJSON.
        request.response_use_json = MasterDataRTD.MasterDBFormat.IsUseJSON((MasterDataRTD.MASTERDB)m_MasterID);

        m_ReqJson = LitJson.JsonMapper.ToJson(request);
    }

    //レベルで変わるデータの一括取ってくる入口
    public void GetLevelDataMasterAll(bool saveStatic)
    {
        // The flag is stored before the coroutine starts so that _getLevelDataMasterAll can read
        // it.
        m_LevelMasterStatic = saveStatic;
        StartCoroutine(_getLevelDataMasterAll());
    }

    public static void CheckMasterHash(MasterDataRTD.MASTERDB[] masterArray, string[] hashArray)
    {
        // Only the master array is stored. The hash array argument is not read, and the builder
        // takes each hash from SaveDataManager instead.
        m_tempMasters = masterArray;
        Singleton<global::ComManager>.Instance.StartCoroutine(
                Singleton<global::ComManager>.Instance.Sequence_GetMasterData());
    }

    //メインメニュー入ったときのマスター確認用
    public IEnumerator Sequence_GetMasterData()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        SetAddress(PHP.ADRS_GET_MASTER);

        // The hash-only flag is forced on here, replacing any value left by an earlier
        // Ready_GetMasterDB call.
        m_MasterHashOnly = true;
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_GetMasterData);

        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    private static void CreateRequest_GetMasterData()
    {
        m_DelayDialogText = GameText.Get("LD_LEVEL");

        CommunicationRTD.RequestGetMaster request = new CommunicationRTD.RequestGetMaster(
                RetryCount, m_Token);

        // A null master array gives an empty get_data_list instead of throwing.
        int masterCnt = (m_tempMasters == null) ? 0 : m_tempMasters.Length;

        request.compare_hash_only = m_MasterHashOnly;
        request.get_data_list = new CommunicationRTD.RequestGetMaster.ClientMaster[masterCnt];
        for (int i = 0; i < masterCnt; i++)
        {
            MasterDataRTD.MASTERDB mdb = m_tempMasters[i];
            request.get_data_list[i] = new CommunicationRTD.RequestGetMaster.ClientMaster();
            //IDやで
            request.get_data_list[i].type = (int)mdb;
            // Each entry pairs the master enum value with the hash SaveDataManager currently holds
            // for it, so the server can report which masters differ.
            request.get_data_list[i].hash = SaveDataManager.GetMasterHash(mdb);
        }

        m_ReqJson = LitJson.JsonMapper.ToJson(request);                     //JSONへの変換
    }
}
