/*
 * Queues the client's server requests for party formation, unit sale, composition, evolution,
 * friends, store purchases, presents, field-crash data and quest start. Each public coroutine
 * polls m_SeqEnd until it is true, then sets it false to hold a single request slot shared by
 * every sequence in ComManager. While holding the slot, the coroutine copies its arguments into
 * shared fields. It also points m_CreateRequestJsonFunc at its matching CreateRequest_ builder,
 * sets the address through SetAddress and runs SequenceCoroutine_Common. The builders read those
 * shared fields, pick the loading text in m_DelayDialogText and write the request body to
 * m_ReqJson through LitJson. The coroutine then sets m_SeqEnd back to true and resets some of the
 * fields it filled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml.XPath;
using System.Xml.Serialization;
using LitJson;

public partial class ComManager : Singleton<ComManager>
{
	/// <summary>
	/// Builds a minimal body from a string dictionary, so retry goes out as text: with RetryCount 2
	/// the JSON holds "retry":"2", not a number.
	/// </summary>
	static void CreateRequest_Common()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		Dictionary<string, string> temp = new Dictionary<string, string>();
		temp.Add("ver", "6.0.2");
		temp.Add("retry", RetryCount.ToString());
		temp.Add("token", m_Token);
		m_ReqJson = JsonMapper.ToJson(temp);
	}

    public System.Collections.IEnumerator FormUnit()
    {
        // Between this loop's exit and the next line there is no yield, so on Unity's main thread
        // no other coroutine can claim the slot in between.
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

        // The builder is only stored here, not run; it must be in place before
        // SequenceCoroutine_Common starts, because its JSON is read from the shared fields at that
        // point.
        m_CreateRequestJsonFunc = CreateRequest_FormUnit;
        SetAddress(ComManager.PHP.ADRS_FORM_UNIT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        // The slot is released only here, after the sequence has completed. If this coroutine is
        // stopped before reaching this line, m_SeqEnd stays false and every later request keeps
        // polling.
        m_SeqEnd = true;
    }
    
    static void CreateRequest_FormUnit()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
        var data = new CommunicationRTD.RequestUnitForm(RetryCount, m_Token);
        data.members = new CommunicationRTD.RequestUnitForm.Member();
		// The loop maps party index c to a numbered member field through c+1. For a party [A,
		// null, B], unit_instance_id_1 gets A's id and unit_instance_id_3 gets B's id.
		// unit_instance_id_2 keeps whatever Member() set. Indices from 3 upward match no case and
		// are ignored.
		for (int c = 0; c < ClientData.m_UnitParty.Count; c++) {
			if (ClientData.m_UnitParty[c] != null && ClientData.m_UnitParty[c].unit != null) {
				switch(c+1){
				case 1:
	                data.members.unit_instance_id_1 = ClientData.m_UnitParty[c].unit.instance_id;
	                // Inside the switch, continue moves on to the next party index.
	                continue;
	            case 2:
	                data.members.unit_instance_id_2 = ClientData.m_UnitParty[c].unit.instance_id;
	                continue;
	            case 3:
	                data.members.unit_instance_id_3 = ClientData.m_UnitParty[c].unit.instance_id;
	                continue;
				}
			}
		}
        m_ReqJson = JsonMapper.ToJson(data);
    }
    
	/// <summary>
	/// Uses the same address as FormUnit but sends the whole ClientData.m_PartyInfo instead of
	/// three slot ids.
	/// </summary>
	public System.Collections.IEnumerator FormUnits()
    {
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

        m_CreateRequestJsonFunc = CreateRequest_FormUnits;
        SetAddress(ComManager.PHP.ADRS_FORM_UNIT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }
    
    static void CreateRequest_FormUnits()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		var data = new CommunicationRTD.RequestFormUnits(RetryCount, m_Token);
		data.party = ClientData.m_PartyInfo;
        m_ReqJson = JsonMapper.ToJson(data);
    }
    
    // 売る
    public System.Collections.IEnumerator SaleUnit(ulong[] units)
    {
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

		// The ids stay in m_SaleUnits only for the duration of the sequence; the builder reads
		// them from there.
		m_SaleUnits = units;
        m_CreateRequestJsonFunc = CreateRequest_SaleUnit;
        SetAddress(ComManager.PHP.ADRS_SALE_UNIT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
        // Reset after the slot is released, with no yield in between, so no other request can
        // observe the stale array.
        m_SaleUnits = null;
    }

    // 売る
    static void CreateRequest_SaleUnit()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		var data = new CommunicationRTD.RequestSaleUnit(RetryCount, m_Token);
		data.unit_instance_id = m_SaleUnits;
        m_ReqJson = JsonMapper.ToJson(data);
    }

    // 合成
	public System.Collections.IEnumerator ComposeUnit(ulong baseInstance, List<ulong> materialInstances)
	{
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

		// Both fields are read by CreateRequest_ComposeUnit; the base is sent as
		// dst_unit_instance_id and the materials as src_unit_instance_id.
		m_ComposeBaseInstance = baseInstance;
		m_ComposeMaterialInstances  = materialInstances;
        m_CreateRequestJsonFunc = CreateRequest_ComposeUnit;
        SetAddress(ComManager.PHP.ADRS_COMPOSE_UNIT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
        // Zero and null mark "no compose pending" once the call has finished.
        m_ComposeBaseInstance = 0;
        m_ComposeMaterialInstances = null;
	}

    // 合成
    static void CreateRequest_ComposeUnit()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		var data = new CommunicationRTD.RequestComposeUnit(RetryCount, m_Token);
		data.dst_unit_instance_id = m_ComposeBaseInstance;
		data.src_unit_instance_id = m_ComposeMaterialInstances;
        m_ReqJson = JsonMapper.ToJson(data);
    }

    // 進化
    public System.Collections.IEnumerator EvolveUnit(ulong baseInstance, List<ulong> materialInstances, int point, bool tuto_flag = false)
    {
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

        m_EvolveBaseInstance = baseInstance;
		m_EvolveMaterialInstances = materialInstances;
		// m_EvolvePoint and m_EvolveTutoFlag are not reset below, so they keep this call's values
		// until the next EvolveUnit overwrites them.
		m_EvolvePoint = point;
		m_EvolveTutoFlag = tuto_flag;
        m_CreateRequestJsonFunc = CreateRequest_EvolveUnit;
        SetAddress(ComManager.PHP.ADRS_EVOLVE_UNIT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
        m_EvolveBaseInstance = 0;
        m_EvolveMaterialInstances = null;
    }

    // 進化
    static void CreateRequest_EvolveUnit()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		var data = new CommunicationRTD.RequestEvolveUnit(RetryCount, m_Token);
		data.dst_unit_instance_id = m_EvolveBaseInstance;
		data.src_unit_instance_id = m_EvolveMaterialInstances;
		data.add_point = m_EvolvePoint;
		data.tutorial_flag = m_EvolveTutoFlag;
		// The dictionary must exist before AddHashes, which receives it by ref together with
		// MDB_HASHES_CHECK_DL_MAIN_MENU and false.
		data.hashes = new Dictionary<string, string>();

		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		
        m_ReqJson = JsonMapper.ToJson(data);
    }
    
    // 極限進化
    public IEnumerator UltimateEvolve(ulong baseInstance, List<ulong> materialInstances, int EvoAttribute)
    {
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

        m_EvolveBaseInstance = baseInstance;
		m_EvolveMaterialInstances = materialInstances;
		// Stored for CreateRequest_UltimateEvolve, which sends it as ultimate_evolve_attribute; it
		// is reset to 0 once the sequence ends.
		m_EvoAttribute = EvoAttribute;
        m_CreateRequestJsonFunc = CreateRequest_UltimateEvolve;
        // Shares m_EvolveBaseInstance and m_EvolveMaterialInstances with EvolveUnit. The m_SeqEnd
        // slot keeps the two from overwriting each other's values mid-request.
        SetAddress(ComManager.PHP.ADRS_ULTIMATE_EVOLVE);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
        m_EvolveBaseInstance = 0;
        m_EvolveMaterialInstances = null;
        m_EvoAttribute = 0;
    }

    // 極限進化
    static void CreateRequest_UltimateEvolve()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		var data = new CommunicationRTD.RequestUltimateEvo(RetryCount, m_Token);
		data.dst_unit_instance_id = m_EvolveBaseInstance;
		data.src_unit_instance_id = m_EvolveMaterialInstances;
		data.ultimate_evolve_attribute = m_EvoAttribute;
		data.hashes = new Dictionary<string, string>();

		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		
        m_ReqJson = JsonMapper.ToJson(data);
    }

    // 必殺技限界突破
    public System.Collections.IEnumerator SpComposeUnit(ulong dstInstance, ulong srcInstance)
    {
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

        // Both ids are single values, unlike compose and evolve, which take a list of materials.
        m_SpComposeDstInstance = dstInstance;
		m_SpComposeSrcInstance = srcInstance;

        m_CreateRequestJsonFunc = CreateRequest_SpComposeUnit;
        SetAddress(ComManager.PHP.ADRS_SP_COMPOSE_UNIT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
        m_SpComposeDstInstance = 0;
        m_SpComposeSrcInstance = 0;
    }

    // 必殺技限界突破
    static void CreateRequest_SpComposeUnit()
    {
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		var data = new CommunicationRTD.RequestSpComposeUnit(RetryCount, m_Token);
		data.dst_unit_instance_id = m_SpComposeDstInstance;
		data.src_unit_instance_id = m_SpComposeSrcInstance;
		
        m_ReqJson = JsonMapper.ToJson(data);
    }

	/// <summary>
	/// Same request body as GetFriends; only the address differs.
	/// </summary>
	public IEnumerator GetHelpers()
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

		m_CreateRequestJsonFunc = CreateRequest_GetHelpers;
		SetAddress(ComManager.PHP.ADRS_GET_HELPERS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		
		m_SeqEnd = true;
	}

	static void CreateRequest_GetHelpers()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		// Reuses the RequestGetFriends body type, which carries just retry, token and the hashes
		// dictionary set here.
		var data = new CommunicationRTD.RequestGetFriends(RetryCount, m_Token);
		data.hashes = new Dictionary<string, string>();
		
		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		
		m_ReqJson = JsonMapper.ToJson(data);
	}
	
	public IEnumerator GetFriends()
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		m_CreateRequestJsonFunc = CreateRequest_GetFriends;
		SetAddress(ComManager.PHP.ADRS_GET_FRIENDS);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}
	
	static void CreateRequest_GetFriends()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		var data = new CommunicationRTD.RequestGetFriends(RetryCount, m_Token);
		data.hashes = new Dictionary<string, string>();
		
		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		
		m_ReqJson = JsonMapper.ToJson(data);
	}
	
	public IEnumerator SearchFriend(uint userCode)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		// Kept as a uint and converted to a decimal string only when the body is built.
		m_FindUserCode = userCode;
		
		m_CreateRequestJsonFunc = CreateRequest_SearchFriend;
		SetAddress(ComManager.PHP.ADRS_SELECT_USER_CODE);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}

	static void CreateRequest_SearchFriend()
	{
		// Friend-related builders show the LD_FRIEND loading text instead of LD_UPDATE.
		m_DelayDialogText = GameText.Get("LD_FRIEND");
		
		var data = new CommunicationRTD.RequestSearchFriend(RetryCount, m_Token);
		// A user code of 12345 goes out as "12345".
		data.user_id = m_FindUserCode.ToString();
		data.hashes = new Dictionary<string, string>();
		
		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		
		m_ReqJson = JsonMapper.ToJson(data);
	}

	public IEnumerator SendFriendRequest(uint userCode)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

		m_RequestedFriendCode = userCode;

		m_CreateRequestJsonFunc = CreateRequest_SendFriendRequest;
		SetAddress(ComManager.PHP.ADRS_SEND_FRIEND_REQUEST);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}

	static void CreateRequest_SendFriendRequest()
	{
		m_DelayDialogText = GameText.Get("LD_FRIEND");
		
		var data = new CommunicationRTD.RequestSendFriendRequest(RetryCount, m_Token);
		data.hashes = new Dictionary<string, string>();
		// This single target is sent as a string, while accept and delete send their uint arrays
		// as they are.
		data.friend_user_id = m_RequestedFriendCode.ToString();
		
		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);

		m_ReqJson = JsonMapper.ToJson(data);
	}
	
	public IEnumerator AcceptFriendRequest(uint[] userCodes)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

		// Cleared after the sequence, before the slot is released; with no yield in between, the
		// order of those two steps makes no difference.
		m_AcceptFriendCode = userCodes;

		m_CreateRequestJsonFunc = CreateRequest_AcceptFriendRequest;
		SetAddress(ComManager.PHP.ADRS_ACCEPT_FRIEND_REQUEST);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_AcceptFriendCode = null;
		m_SeqEnd = true;
	}

	static void CreateRequest_AcceptFriendRequest()
	{
		m_DelayDialogText = GameText.Get("LD_FRIEND");
		
		var data = new CommunicationRTD.RequestAcceptFriendRequest(RetryCount, m_Token);
		data.friend_user_id = m_AcceptFriendCode;

		m_ReqJson = JsonMapper.ToJson(data);
	}
	
	public IEnumerator DeleteFriend(uint[] userCodes)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

		m_DeleteFriendCode = userCodes;
		
		m_CreateRequestJsonFunc = CreateRequest_DeleteFriend;
		SetAddress(ComManager.PHP.ADRS_DELETE_FRIEND);
		yield return StartCoroutine(SequenceCoroutine_Common());
		
		m_DeleteFriendCode = null;
		m_SeqEnd = true;
	}

	static void CreateRequest_DeleteFriend()
	{
		m_DelayDialogText = GameText.Get("LD_FRIEND");
		
		var data = new CommunicationRTD.RequestDeleteFriend(RetryCount, m_Token);
		data.friend_user_id = m_DeleteFriendCode;
		
		m_ReqJson = JsonMapper.ToJson(data);
	}
	
	public IEnumerator FavoriteFriend(uint friend_user_id, bool isFavorite)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		m_FriendUserId = friend_user_id;
		// Stored until the builder turns it into the 1 or 0 the request uses.
		m_IsFavorite = isFavorite;
		
		m_CreateRequestJsonFunc = CreateRequest_FavoriteFriend;
		SetAddress(ComManager.PHP.ADRS_FAVORITE_FRIEND);
		yield return StartCoroutine(SequenceCoroutine_Common());
		
		m_SeqEnd = true;
	}
	
	static void CreateRequest_FavoriteFriend()
	{
		m_DelayDialogText = GameText.Get("LD_FRIEND");
		
		var data = new CommunicationRTD.RequestFavoriteFriend(RetryCount, m_Token);
		data.friend_user_id = m_FriendUserId;
		// The bool becomes 1 for favourite and 0 otherwise.
		data.favorite = (uint)((m_IsFavorite) ? 1 : 0);
		
		m_ReqJson = JsonMapper.ToJson(data);
	}
	
    // Appstoreポイント課金POST
	public IEnumerator AppStorePurchasePoint(string receipt, string price)
	{
        // Unlike the other coroutines, it sets the shared fields before claiming the slot. There
        // is no yield between the poll ending and the claim, so nothing else runs in between.
        while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);

        m_Receipt = receipt;
        float resF;
        // float.TryParse without a culture argument follows the device's current culture for the
        // decimal separator. A string it cannot parse is sent unchanged.
        if (float.TryParse(price, out resF))
        {
            // The price is scaled to hundredths and rounded: "1.99" parses to about 198.99998
            // after multiplying, which RoundToInt makes 199, sent as "199". Unity's RoundToInt
            // returns the even integer on an exact .5.
            int tempPrice = Mathf.RoundToInt(float.Parse(price) * 100f);
            price = tempPrice.ToString();
        }
		m_Price = price;
		
		m_SeqEnd = false;

        m_CreateRequestJsonFunc = CreateRequest_AppStorePurchasePoint;
        SetAddress(ComManager.PHP.ADRS_APP_STORE_PURCHASE_POINT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        // Receipt and price are reset after the sequence, before the slot is released.
        m_Receipt = null;
        m_Price = null;
        m_SeqEnd = true;
	}

	static void CreateRequest_AppStorePurchasePoint()
	{
		// Purchase builders set m_DelayDialogText to null rather than to a GameText entry.
		m_DelayDialogText = null;
        
        var data = new CommunicationRTD.RequestAppStorePurchasePoint(RetryCount, m_Token);
        data.encoded_receipt = m_Receipt;
        data.price = m_Price;
        m_ReqJson = JsonMapper.ToJson(data);
	}

    // GooglePlayブリリング
    public IEnumerator GooglePlayBillPoint(string signedData, string signature, string orijinalJson)
	{
        while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

		m_Signature = signature;
		// Only signature and orijinalJson are stored for the builder; they have no reset after the
		// sequence.
		m_OrijinalJson = orijinalJson;
		
        m_CreateRequestJsonFunc = CreateRequest_GooglePlayBillPoint;
        SetAddress(ComManager.PHP.ADRS_GOOGLE_PLAY_BILL_POINT);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
	}
	
	static void CreateRequest_GooglePlayBillPoint()
	{
		m_DelayDialogText = null;
        
        var data = new CommunicationRTD.RequestGooglePlayBillPoint(RetryCount, m_Token);
        // The request's signedData field is filled from m_OrijinalJson, which holds the
        // orijinalJson argument.
        data.signedData = m_OrijinalJson;
        data.signature = m_Signature;
        m_ReqJson = JsonMapper.ToJson(data);
	}
    
	public IEnumerator AppStorePurchaseBegin(ProductData product)
	{
		
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		// m_BuyProduct is not reset afterwards; the builder reads product_id and product_event_id
		// from it, so product must not be null.
		m_BuyProduct = product;
		
        m_CreateRequestJsonFunc = CreateRequest_AppStorePurchaseBegin;
        SetAddress(ComManager.PHP.ADRS_APP_STORE_PURCHASE_BEGIN);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
	}
	
	static void CreateRequest_AppStorePurchaseBegin()
	{
		m_DelayDialogText = null;
        
        var data = new CommunicationRTD.RequestAppStorePurchaseBegin(RetryCount, m_Token);
        data.product_id = m_BuyProduct.product_id;
        data.product_event_id = m_BuyProduct.product_event_id;
        m_ReqJson = JsonMapper.ToJson(data);
	}

    // GooglePlayブリリング
	public IEnumerator GooglePlayBillBegin(ProductData product)
	{
        while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

        // Shares m_BuyProduct with AppStorePurchaseBegin; the slot keeps the two from overlapping.
        m_BuyProduct = product;
		
        m_CreateRequestJsonFunc = CreateRequest_GooglePlayBillBegin;
        SetAddress(ComManager.PHP.ADRS_GOOGLE_PLAY_BILL_BEGIN);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
	}
	
	static void CreateRequest_GooglePlayBillBegin()
	{
		m_DelayDialogText = null;
        
        var data = new CommunicationRTD.RequestGooglePlayBillBegin(RetryCount, m_Token);
        data.product_id = m_BuyProduct.product_id;
        data.product_event_id = m_BuyProduct.product_event_id;
        m_ReqJson = JsonMapper.ToJson(data);
	}
	
	// プロダクト情報一覧取得　GET
	public IEnumerator GetProductList()
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

        // The store's server product array is set to null before the request starts. It holds no
        // list from an earlier call while this one runs.
        Singleton<StoreManager>.Instance.serverProductArray = null;
        m_CreateRequestJsonFunc = CreateRequest_GetProductList;
        SetAddress(ComManager.PHP.ADRS_GET_PRODUCT_LIST);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
	}
	
	// プロダクト情報一覧取得　GET
	static void CreateRequest_GetProductList()
	{
		m_DelayDialogText = null;
		
        var data = new CommunicationRTD.RequestGetProductList(RetryCount, m_Token);
        m_ReqJson = JsonMapper.ToJson(data);
	}
	
	// プレゼントを取得する GET
	public IEnumerator GetPresents()
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		m_CreateRequestJsonFunc = CreateRequest_GetPresents;
		SetAddress(ComManager.PHP.ADRS_GET_PRESENTS);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}
	
	// プレゼントを取得する GET
	static void CreateRequest_GetPresents()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		// Presents are fetched with the RequestGetFriends body type, using the same hashes as the
		// friend lists.
		var data = new CommunicationRTD.RequestGetFriends(RetryCount, m_Token);
		data.hashes = new Dictionary<string, string>();
		
		AddHashes(ref data.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		
		m_ReqJson = JsonMapper.ToJson(data);
	}
	
	// プレゼント送信　POST
	public IEnumerator SendPresent(uint user_id, ulong unit_instance_id)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		m_SendPresentUserID = user_id;
		m_SendPresentUnitInstanceID = unit_instance_id;
		
		m_CreateRequestJsonFunc = CreateRequest_SendPresent;
		SetAddress(ComManager.PHP.ADRS_SEND_PRESENT);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}
	
	// プレゼント送信　POST
	static void CreateRequest_SendPresent()
	{
		// Built by hand like CreateRequest_Common, with every value a string. Two extra keys are
		// added, so a user id of 7 and unit id of 900 go out as "7" and "900". The keys are fixed
		// and distinct, so Dictionary.Add never meets a duplicate here.
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
        Dictionary<string, string> temp = new Dictionary<string, string>();
        temp.Add("ver", "6.0.2");
        temp.Add("retry", RetryCount.ToString());
        temp.Add("token", m_Token);
        temp.Add("friend_user_id", m_SendPresentUserID.ToString());
		temp.Add("unit_instance_id", m_SendPresentUnitInstanceID.ToString());
        m_ReqJson = JsonMapper.ToJson(temp);
	}
	
	public IEnumerator OpenPresent(ulong[] no)
	{
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;
		
		// The serial numbers are kept only for the sequence and reset to null before the slot is
		// released.
		m_OpenPresentNo = no;
		
		m_CreateRequestJsonFunc = CreateRequest_OpenPresent;
		SetAddress(ComManager.PHP.ADRS_OPEN_PRESENT);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_OpenPresentNo = null;
		m_SeqEnd = true;
	}
	
	static void CreateRequest_OpenPresent()
	{
		// Opening presents shows its own LD_PRESENT loading text.
		m_DelayDialogText = GameText.Get("LD_PRESENT");
		
		var data = new CommunicationRTD.RequestOpenPresent(RetryCount, m_Token);
		data.serial_number_list = m_OpenPresentNo;

		m_ReqJson = JsonMapper.ToJson(data);
	}

	/// <summary>
	/// フィールド崩壊中確定データの取得
	/// </summary>
	public void GetFieldCrashMaster(){
		// Starts the coroutine and returns at once; the caller gets no handle to yield on, so it
		// cannot wait for the result through this method.
		StartCoroutine(Coroutine_GetFieldCrashMaster());
	}
	private IEnumerator Coroutine_GetFieldCrashMaster()
    {
        while(m_SeqEnd==false)
            yield return new WaitForSeconds(0.01f);
        m_SeqEnd = false;

		m_CreateRequestJsonFunc = CreateRequest_GetFieldCrashMaster;
        SetAddress(ComManager.PHP.ADRS_GET_FIELD_CRASH_MASTER);
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
	}
	/// <summary>
	/// Unlike the other builders this one is an instance method. It reads
	/// ClientData.m_SelectedQuest when the body is built, so a quest must already be selected.
	/// </summary>
	private void CreateRequest_GetFieldCrashMaster(){
        m_DelayDialogText = GameText.Get("LD_UPDATE");
		var data = new CommunicationRTD.RequestGetFieldCrashMaster(RetryCount, m_Token);
		data.field_crash_id = ClientData.m_SelectedQuest.field_crash_id;

		m_ReqJson = JsonMapper.ToJson(data);
	}

	// クエスト開始
	public void OrderQuest(int questID, uint helperID, int resumeID)
	{
        // The ids are stored before any wait for the slot. A call made while another request holds
        // the slot overwrites them at once.
        m_QuestID = questID;
        m_HelperID = helperID;
        m_ResumeID = resumeID;

        // Each new quest order starts with a continue count of zero.
        m_ContinueCount = 0;
        
        StartCoroutine(Coroutine_OrderQuest());
	}
	
	// クエスト開始
	public IEnumerator Coroutine_OrderQuest()
	{
		// Public, so it can be started directly. Doing that skips the id setup and the
		// continue-count reset in OrderQuest and sends whatever the fields last held.
		while(m_SeqEnd==false)
			yield return new WaitForSeconds(0.01f);
		m_SeqEnd = false;

		m_CreateRequestJsonFunc = CreateRequest_OrderQuest;
		SetAddress(ComManager.PHP.ADRS_ORDER_QUEST);
		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}
}
