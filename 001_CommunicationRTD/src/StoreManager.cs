/*
 * Runs Google Play in-app billing through a singleton that persists across scenes. AndroidProduct
 * holds one store item. Awake subscribes StoreManager to the billing manager's static events, and
 * each callback turns into flags that callers poll. The server product array is set first;
 * GetProductData or Coroutine_GetProduct then query the store for those IDs, and the query
 * callback fills the pending-purchase list and the store item list. When that store list is
 * present, it filters saleProductList the next time the server array is set.
 * Coroutin_ConsumeProduct sends a pending purchase to the server through ComManager and consumes
 * it on Google Play only for accepted result codes, while receipt data is kept in static fields
 * and partly in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Googleプレイで購入可能なアイテム情報
/// </summary>
[System.Serializable]
public class AndroidProduct
{
    /// <summary>
    /// Serialized so the values show in the inspector; m_Price has no getter and is 0 for items
    /// built from store SKU data.
    /// </summary>
    [SerializeField]
    private string m_ID;
    [SerializeField]
    private string m_Title;
    [SerializeField]
    private int m_Price;
    [SerializeField]
    private string m_Description;

    public AndroidProduct(string id, string name, int price, int num, string desc)
    {
        m_ID = id;
        m_Title = name;
        m_Price = price;
        m_Description = desc;
    }

    /// <summary>
    /// The server price is cast to int, so any fractional part is dropped; the description is left
    /// null.
    /// </summary>
    public AndroidProduct(ProductData data)
    {
        m_ID = data.product_id;
        m_Title = data.name;
        m_Price = (int)data.price;
        m_Description = null;
    }

    /// <summary>
    /// SKU data supplies no price here, so m_Price is 0. queryInventorySucceededEvent builds the
    /// whole store item list through this constructor.
    /// </summary>
    public AndroidProduct(GoogleSkuInfo data)
    {
        m_ID = data.productId;
        m_Title = data.title;
        m_Price = 0;
        m_Description = data.description;
    }

    public string id
    {
        get { return m_ID; }
    }

    public string name
    {
        get { return m_Title; }
    }

    public string descr
    {
        get { return m_Description; }
    }
}

public class StoreManager : Singleton<StoreManager>
{
    /// <summary>
    /// Passed to every GoogleIAB.init call and read by GetEncodePkey.
    /// </summary>
    private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    [SerializeField]
    private string m_AppBandleName;
 
    /// <summary>
    /// The button that opened the purchase. The purchase callbacks reset its isClick and drop the
    /// reference, but only when isClick is still true.
    /// </summary>
    public UIBase m_ClickedButton = null;

    [SerializeField]
    private bool mb_PaymentSuccess;

    /// <summary>
    /// PlayerPrefs keys for the last stored purchase's signed data, signature and original JSON.
    /// They survive restarts until ClearReceiptData deletes them.
    /// </summary>
    private static readonly string RECEIPT_KEY = "PRE_RECEIPT";
    private static readonly string SIGNED_KEY = "PRE_SIGNED";
    private static readonly string ORIGINAL_JSON_KEY = "PRE_JSON";

    private static string m_PreSignedData = null;
    private static string m_PreReceiptData = null;
    private static string m_PreOriginalJsonData  = null;
    private static string m_PrePriceData = null;

    private bool mb_StoreConnection = false;
    private bool mb_PaymentBegin = false;

    [SerializeField]
    public bool mb_GetProductData;

    private string m_WaitProductID = null;

    [SerializeField]
    private string m_SecretKey;

    private ProductData[] m_ServerProductArray;

    [SerializeField]
    private AndroidProduct[] m_AndroidProductList = null;

    /// <summary>
    /// In-memory copies of the latest purchase data, set by the purchase-success and
    /// consume-success callbacks; those callbacks do not write them to PlayerPrefs.
    /// </summary>
    private static string m_SignedData = null;
    private static string m_Signature = null;
    private static string m_OriginalJson = null;

    /// <summary>
    /// Product IDs of the pending purchases from the last inventory query. A query that returns no
    /// purchase list sets it to a one-element array holding null, and a failed query sets it to
    /// null.
    /// </summary>
    private string[] m_WaitCousumeItemIDs = null;
    public List<GooglePurchase> m_WaitProductList;
    public List<GoogleSkuInfo> m_SkuProductList;
    public string m_EncodeData;

    /// <summary>
    /// Callers poll these after GetProductData: mb_WaitCallback goes false when either inventory
    /// callback fires, and m_QueryResult tells which one fired.
    /// </summary>
    public bool m_QueryResult;
    public bool m_ConsumeResult;
    public bool  mb_StoreInit;
    public bool mb_WaitCallback;

    // 以下IABコールバック用
    private bool mb_Connecting = false;
    /// <summary>
    /// mb_Connecting, declared above, is raised before each asynchronous billing call and lowered
    /// by that call's callback, and the coroutines poll it. These flags record whether init, the
    /// SKU query and the consume succeeded.
    /// </summary>
    private bool mb_InitSuccess = false;
    private bool mb_SkuCheckSuccess = false;
    private bool mb_ConsumeSuccess = false;

    [SerializeField]
    private string m_OS_Version;

    [SerializeField]
    private int m_RamSize;

    /// <summary>
    /// Setting the server array rebuilds saleProductList. If the store item list from the last
    /// inventory query exists, only server products whose ID appears in it are kept, in server
    /// order; otherwise every server product is kept. Example: server IDs A, B and C with store
    /// items B and C give B, C. Setting null leaves saleProductList as it was.
    /// </summary>
    public ProductData[] serverProductArray
    {
        get { return m_ServerProductArray; }
        set
        { 	
            m_ServerProductArray = value;
            if (value != null)
            {
                //すでにバッファがあるので、
                if (m_SaleProductList == null)
                {
                    //バッファは決め打ち(M数限界数)
                    m_SaleProductList = new List<ProductData>(10);
                }
                //クリアする
                m_SaleProductList.Clear();

                //Gオンリーストア作るのマンドクセ
                bool isGoogleOnly = (m_AndroidProductList != null);
                for (int i = 0; i < serverProductArray.Length; i++)
                {
                    //Google
                    if (isGoogleOnly)
                    {
                        for (int j = 0; j < m_AndroidProductList.Length; j++)
                        {
                            if (m_AndroidProductList[j].id == serverProductArray[i].product_id)
                            {
                                saleProductList.Add(serverProductArray[i]);
                                // break stops a server product from being added twice when the
                                // store list holds a duplicate ID.
                                break;
                            }
                        }
                    }
                    else
                    {
                        saleProductList.Add(serverProductArray[i]);
                    }
                }
            }
        }
 
    }

    private System.DateTime m_TimeGetProductData;
    /// <summary>
    /// Setting the server time also records Time.realtimeSinceStartup, so NowProductTime can
    /// advance that time by the real time that has passed.
    /// </summary>
    public System.DateTime productListTime
    {
        get
        {
            return m_TimeGetProductData;
        }
        set
        {
            m_PassedTime = Time.realtimeSinceStartup;
            m_TimeGetProductData = value;
        }
    }

    private float m_PassedTime;

    /// <summary>
    /// Example: the time was set to 12:00:00 when realtimeSinceStartup was 100; at 130 this returns
    /// 12:00:30. Before the setter is used, the base is the default DateTime and the offset counts
    /// from startup.
    /// </summary>
    public System.DateTime NowProductTime()
    {
        float passTime = Time.realtimeSinceStartup - m_PassedTime;
        System.DateTime now = m_TimeGetProductData.AddSeconds(passTime);
        return now;
    }
    #region 販売用アイテム実装
    private List<ProductData> m_SaleProductList;
    public List<ProductData> saleProductList
    {
        get { return m_SaleProductList; }

    }
    #endregion

    /// <summary>
    /// Set by Coroutin_ConsumeProduct to the server record of the product being consumed, or to an
    /// empty ProductData when its ID is not found.
    /// </summary>
    public static ProductData s_BuyingProduct;

    #region Unity system method
    /// <summary>
    /// Resets the payment flags, creates empty pending and SKU lists and subscribes the billing
    /// callbacks through EntryEvent. The serialized store item list is cleared so that
    /// serverProductArray keeps every server product until an inventory query succeeds.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();


        mb_PaymentSuccess = false;
        mb_StoreConnection = false;
        mb_PaymentBegin = false;
        m_WaitProductID = null;
        m_WaitCousumeItemIDs = null;

        m_WaitProductList = new List<GooglePurchase>();
        m_SkuProductList = new List<GoogleSkuInfo>();

        DontDestroyOnLoad(this.gameObject);

        m_OS_Version = SystemInfo.operatingSystem;
        m_RamSize = SystemInfo.systemMemorySize;

        EntryEvent();

        //Googleストア商品データクリア
        m_AndroidProductList = null;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Start and Init both initialise billing with PUBLIC_KEY and forget the clicked button; Init
    /// lets callers initialise billing again after start-up.
    /// </summary>
    void Start()
    {
        GoogleIAB.init(PUBLIC_KEY);
        m_ClickedButton = null;
    }

    public void Init()
    {
        GoogleIAB.init(PUBLIC_KEY);
        m_ClickedButton = null;
    }

    /// <summary>
    /// Disables the component on its first frame, so Update runs only once; the billing event
    /// handlers do not depend on Update.
    /// </summary>
    void Update()
    {
        this.enabled = false;
    }
    #endregion

    #region iOS初期化では重要、Androidでは今のところ不必要
    /// <summary>
    /// Raises mb_Connecting, starts billing init and polls every 0.01 s until billingSupportedEvent
    /// or billingNotSupportedEvent lowers the flag; isInitSuccess then tells which of the two
    /// fired.
    /// </summary>
    public IEnumerator Coroutin_Init()
    {
        //callback待ち処理
        mb_Connecting = true;

        GoogleIAB.init(PUBLIC_KEY);

        //Store接続Callback
        while (mb_Connecting)
        {
            yield return new WaitForSeconds(0.01f);
        }
    }
    /// <summary>
    /// Runs PUBLIC_KEY through SystemUtility.Encode and then ByteToString. GetDecodePkey applies
    /// StringToByte and then Decode to the serialized m_SecretKey.
    /// </summary>
    public string GetEncodePkey()
    {
        var EncodeData = SystemUtility.Encode(PUBLIC_KEY);
        string encodeString = SystemUtility.ByteToString(EncodeData);

        return encodeString;
    }

    public string GetDecodePkey()
    {
        var EncodeData = SystemUtility.StringToByte(m_SecretKey);
        string DecodeData = SystemUtility.Decode(EncodeData);

        return DecodeData;
    }

    /// <summary>
    /// Linear search by product ID. When nothing matches, a new empty ProductData comes back
    /// instead of null, so callers cannot use null to tell a miss from a match.
    /// </summary>
    public ProductData GetAcqProductData(string searchID)
    {
        ProductData product = new ProductData();

        for (int i = 0; i < serverProductArray.Length; i++)
        {
            if (serverProductArray[i].product_id == searchID)
            {
                product = serverProductArray[i];
                break;
            }
        }

        return product;
    }


    #endregion

    #region 商品情報取得、更新メソッド
    

    /// <summary>
    /// 各プラットホームに商品情報を更新指示
    /// </summary>
    public void GetProductData()
    {
        // Builds the SKU list from the server product IDs in server order and starts the inventory
        // query. mb_WaitCallback stays true and m_QueryResult stays false until an inventory
        // callback answers. Nothing is queried while the server array is null.
        mb_GetProductData = false;

        if (serverProductArray != null)
        {
            int product_count = serverProductArray.Length;

            if (m_SkuProductList != null)
            {
                string[] consume_sku_list = new string[product_count];
                for (int i = 0; i < product_count; i++)
                {
                    consume_sku_list[i] = serverProductArray[i].product_id;
                }

                mb_WaitCallback = true;
                m_QueryResult = false;

                GoogleIAB.queryInventory(consume_sku_list);
            }
        }
    }

    /// <summary>
    /// Coroutine form of GetProductData that waits on mb_Connecting instead of mb_WaitCallback;
    /// with no server array it ends at once.
    /// </summary>
    public IEnumerator Coroutine_GetProduct()
    {
        if (serverProductArray != null)
        {
            int product_count = serverProductArray.Length;
            string[] consume_sku_list = new string[product_count];
            for (int i = 0; i < product_count; i++)
            {
                consume_sku_list[i] = serverProductArray[i].product_id;
            }
            //callback待ち処理
            mb_Connecting = true;

            GoogleIAB.queryInventory(consume_sku_list);

            //Store接続Callback
            while (mb_Connecting)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }
        else
        {
            mb_Connecting = false;
        }
    }

    /// <summary>
    /// 各プラットホームで利用可能な商品数を返す
    /// </summary>
    /// <returns></returns>
    public int GetProductCount()
    {
        // Returns 0 while the server array is unset. This count, not the sale list's count, bounds
        // the loops in GetProductPrice and GetProductTitle.
        int i = 0;
        if (serverProductArray != null)
        {
            i = serverProductArray.Length;
        }
        return i;
    }
    #endregion

    #region 購買、レシートチェック
    #region 購入可能アイテムリスト 
    public AndroidProduct[] androidProductList
    {
        get { return m_AndroidProductList; }
    }
    #endregion

    #region 課金実装
    /// <summary>
    /// 購入処理へ
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void OpenPaymentDialog(int id, int num)
    {
        // mb_StoreConnection, read through isConnecting, stays true until a purchase success or
        // failure callback clears it.
        mb_PaymentSuccess = false;
        mb_StoreConnection = true;

        // An index past the end falls back to the first sale product: id 5 with 3 sale items buys
        // item 0.
        if (id >= saleProductList.Count)
        {
            id = 0;
        }

        string product_id = saleProductList[id].product_id;

        // The player's user ID goes as the developer payload, so player data must be loaded before
        // this call.
        GoogleIAB.purchaseProduct(product_id, ClientData.m_ComPlayerData.user_id.ToString());
    }

    #endregion

    #region レセイプ実装
    /// <summary>
    /// 最後の課金レシートデータ
    /// </summary>
    public void LastReceiptData()
    {

    }

    /// <summary>
    /// すべての課金レシートデータ
    /// </summary>
    public void AllReceiptData()
    {
        
    }

    #endregion

    #endregion

    #region 直接関係ない？
    void EntryEvent()
    {
        // Subscribes the nine lowercase handlers below to the billing manager's static events;
        // Awake is the only caller.
        GoogleIABManager.billingSupportedEvent += this.billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    #region イベントResult
    private void PaymentFailed(string error)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = false;

        m_PreReceiptData = null;


        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }
    }
    private void PaymentCancelled(string error)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = false;

        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }
    }

    private void ProductListFaild(string error)
    {
    }
    #endregion

    #region Storeコールバック

    private void RestoreTransactionsFailed(string error)
    {
        
    }

    private void RestoreTransactionsFinished()
    {
        
    }
    #endregion

    #endregion


    /// <summary>
    /// リストを読みすべて自身通知が来たかを返す
    /// </summary>
    public bool isRoadFinish()
    {
        // Returns true in every case.
        bool ret = false;

        ret = true;

        return ret;
    }

    /// <summary>
    /// Google版消費アイテムを返す
    /// </summary>
    /// <returns></returns>
    public GooglePurchase GetWaitConsumeProduct()
    {
        // Returns the oldest pending purchase from the last inventory query, or null when none is
        // pending. The purchase stays in the list; UseProduct removes it after consumption.
        GooglePurchase ret = null;

        if (m_WaitProductList.Count > 0)
        {
            ret = m_WaitProductList[0];
            if (ret.developerPayload == null)
            {
            }
        }

        return ret;
    }
    /// <summary>
    /// 課金できる商品リストが更新されているかを返す
    /// </summary>
    public  bool isProductLoadFinish
    {
        get{ return mb_GetProductData; }
    }

    #region 以下はGoogleStore用Callback定義

    #region 初期化
    private void BillingSupportedEvent(bool isSupported)
    {
    }

    /// <summary>
    /// Ends the Coroutin_Init wait with success.
    /// </summary>
    private void billingSupportedEvent()
    {
        mb_Connecting = false;
        mb_InitSuccess = true;
    }

    /// <summary>
    /// Ends the Coroutin_Init wait with failure; the error text is not kept.
    /// </summary>
    private void billingNotSupportedEvent(string error)
    {
        mb_Connecting = false;
        mb_InitSuccess = false;
    }
    #endregion

    #region 課金確認
    /// <summary>
    /// Lowers mb_Connecting for Coroutine_GetProduct and mb_WaitCallback for GetProductData. The
    /// purchases list replaces m_WaitProductList by reference. The SKUs replace the store item list
    /// that filters saleProductList on the next server array assignment.
    /// </summary>
    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        mb_Connecting = false;
        mb_SkuCheckSuccess = true;

        int waitPro = 0;

        if (purchases != null)
        {
            waitPro = purchases.Count;
            if (waitPro > 0)
            {
                m_WaitCousumeItemIDs = new string[purchases.Count];
                for (int i = 0; i < waitPro; i++)
                {
                    m_WaitCousumeItemIDs[i] = purchases[i].productId;
                }
            }
            m_WaitProductList = purchases;
        }
        else
        {
            // A null purchase list leaves m_WaitProductList unchanged and stores a single null ID.
            m_WaitCousumeItemIDs = new string[1];
        }

        if (skus != null)
        {
            m_SkuProductList = skus;
            // Rebuilt from scratch on each successful query, with one AndroidProduct priced 0 for
            // each SKU.
            m_AndroidProductList = new AndroidProduct[skus.Count];
            for (int i = 0; i < skus.Count; i++)
            {
                m_AndroidProductList[i] = new AndroidProduct(skus[i]);
            }
        }

        mb_WaitCallback = false;
        m_QueryResult = true;
        
    }

    /// <summary>
    /// Clears the pending IDs and reports failure; the previous pending list and store item list
    /// are kept.
    /// </summary>
    private void queryInventoryFailedEvent(string error)
    {
        mb_Connecting = false;
        mb_SkuCheckSuccess = false;
        m_WaitCousumeItemIDs = null;

        mb_WaitCallback = false;
        m_QueryResult = false;
    }
    #endregion

    #region 課金処理
    private void PurchaseSignatureVerifiedEvent(Hashtable payload)
    {
        string sigdata = payload["signedData"].ToString();
        string sign = payload["signature"].ToString();
        StoredSignature(sigdata,sign,null);
        
    }

    /// <summary>
    /// Persists the purchase data and the signature. As original JSON it stores whatever
    /// m_OriginalJson holds at that moment, which is the previous purchase's value or null.
    /// </summary>
    private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        mb_StoreConnection = true;

        StoredSignature(purchaseData,signature,m_OriginalJson);
    }
    /// <summary>
    /// Sets the in-memory values, writes all three PlayerPrefs keys and then calls Save so the data
    /// is written to disk at once instead of at quit.
    /// </summary>
    void StoredSignature( string SignedData,string Signature,string OriginalJSON)
    {
        m_SignedData = SignedData;
        m_Signature = Signature;
        m_OriginalJson = OriginalJSON;

        m_PreSignedData = SignedData;
        PlayerPrefs.SetString(SIGNED_KEY, m_PreSignedData);
        // signature here is the static property, which returns m_Signature as assigned above, so
        // the receipt key receives the Signature argument.
        m_PreReceiptData = signature;
        PlayerPrefs.SetString(RECEIPT_KEY, m_PreReceiptData);
        m_PreOriginalJsonData = OriginalJSON;
        PlayerPrefs.SetString(ORIGINAL_JSON_KEY, m_PreOriginalJsonData);
        PlayerPrefs.Save();
    }


    private void PurchaseSucceededEvent(string productId, string developerPayload)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = true;

        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }
    }

    private void PurchaseRefundedEvent(string productId, string developerPayload)
    {
    }

    /// <summary>
    /// Clears the connecting flag, marks the payment as a success and releases the pressed button.
    /// The signature, trimmed JSON and original JSON are kept in memory only.
    /// </summary>
    private void purchaseSucceededEvent(GooglePurchase purchase)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = true;

        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }

        m_Signature = purchase.signature;
        m_SignedData = GooglePachaseToJSON(purchase);
        m_OriginalJson = purchase.originalJson;
    }

    /// <summary>
    /// Failure path: both flags go false, and the pressed button's isClick is reset and its
    /// reference dropped.
    /// </summary>
    private void purchaseFailedEvent(string error, int param)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = false;

        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }
    }

    private void PurchaseFailedEvent(string productId, string developerPayload)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = false;

        m_PreReceiptData = null;


        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }
    }

    private void PurchaseCancelledEvent(string productId, string developerPayload)
    {
        mb_StoreConnection = false;
        mb_PaymentSuccess = false;

        if (m_ClickedButton != null && m_ClickedButton.isClick)
        {
            m_ClickedButton.isClick = false;
            m_ClickedButton = null;
        }
    }

    private void ConfirmationFailedEvent(string productId, string developerPayload)
    {

    }

    private void TransactionsRestoredEvent()
    {
    }

    private void TransactionRestoreFailedEvent(string error)
    {
    }

    #endregion

    
    #endregion

    #region コールバックで参照する変数の待ち合わせ

    public bool paymentSuccess
    {
        get { return mb_PaymentSuccess; }
    }

    /// <summary>
    /// isConnecting reflects mb_StoreConnection, which tracks a purchase in progress.
    /// isConnecting_IAB reflects mb_Connecting, which covers the init, query and consume waits.
    /// </summary>
    public bool isConnecting
    {
        get { return mb_StoreConnection; }
    }

    public bool paymentBegin
    {
        get { return mb_PaymentBegin; }
    }

    /// <summary>
    /// コールバックで参照する変数の待ち合わせが終わった
    /// </summary>
    public void PaymentBeginEnd()
    {
        mb_PaymentBegin = false;
    }
    #endregion

    public string GetWaitProductID()
    {
        return m_WaitProductID;
    }

    #region レセプトデータ取得プロキシ
    /// <summary>
    /// Reads the receipt key from PlayerPrefs on every get and overwrites the cached
    /// m_PreReceiptData, which becomes null when the key is missing. preSignature reads the same
    /// key without caching it.
    /// </summary>
    public static string receiptData
    {
        get
        {
            string ret = null;
            string key = RECEIPT_KEY;

            if (PlayerPrefs.HasKey(key))
            {
                ret = PlayerPrefs.GetString(key);
            }
            m_PreReceiptData = ret;

            return m_PreReceiptData;
        }
    }

    public static string signedData
    {
        get { return m_SignedData; }
    }

    /// <summary>
    /// These read PlayerPrefs on each get and return null when the key is absent, so they give what
    /// StoredSignature last persisted.
    /// </summary>
    public static string preSignedData
    {
        get 
        {
            string key = SIGNED_KEY;

            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            else
            {
                return null;
            }
        }
    }

    public static string signature
    {
        get { return m_Signature; }
    }

    public static string preSignature
    {
        get 
        {
            string key = RECEIPT_KEY;

            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            else
            {
                return null;
            }
        }
    }

    public static string orijinalJson
    {
        get { return m_OriginalJson; }
    }

    public static string preOrijinalJson
    {
        get 
        {
            string key = ORIGINAL_JSON_KEY;

            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            else
            {
                return null;
            }
        }
    }

    public static string priceData
    {
        get { return null; }
    }

    /// <summary>
    /// Deletes all three PlayerPrefs keys and clears the cached signed and receipt values.
    /// m_PreOriginalJsonData and the in-memory signedData, signature and orijinalJson keep their
    /// values.
    /// </summary>
    public static void ClearReceiptData()
    {
        string key = SIGNED_KEY;
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
        m_PreSignedData = null;

        key = RECEIPT_KEY;
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }

        key = ORIGINAL_JSON_KEY;
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
        m_PreReceiptData = null;
    }
    /// <summary>
    /// 最後に購入した商品IDを返す
    /// </summary>
    public string GetLastProductID()
    {
        string ret = null;

        return ret;
    }

    #endregion

    #region InAppBillingV3(以下はIAB用プロキシ変数群)
    /// <summary>
    /// Ends the consume wait in Coroutin_ConsumeProduct and removes the purchase from the pending
    /// list by signature. It then refreshes the in-memory receipt values and logs a Facebook
    /// purchase event with the formatted price.
    /// </summary>
    private void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        mb_Connecting = false;
        mb_ConsumeSuccess = true;
        mb_WaitCallback = false;
        m_ConsumeResult = true;
        UseProduct( purchase.signature );

        m_Signature = purchase.signature;
        m_SignedData = GooglePachaseToJSON(purchase);
        m_OriginalJson = purchase.originalJson;


        string product_price = GetProductPrice(purchase.productId);
        Singleton<SocialManager>.Instance.SendLogEvent_Purchase(purchase.productId, product_price);
    }

    /// <summary>
    /// Lowers mb_Connecting so the consume coroutine can finish; mb_WaitCallback is not changed
    /// here.
    /// </summary>
    private void consumePurchaseFailedEvent(string error)
    {
        m_ConsumeResult = false;
        mb_Connecting = false;
        mb_ConsumeSuccess = false;
    }

    /// <summary>
    /// Serialises the purchase with LitJson and keeps the text before the "signature" key, or
    /// before "developerPayload" when the payload is null. Example:
    /// {"productId":"x","signature":"s"} splits to {"productId":"x", and trimming the comma gives
    /// {"productId":"x"}. With a null payload, the purchaseToken pair and a closing brace are
    /// appended to the kept text.
    /// </summary>
    public string GooglePachaseToJSON(GooglePurchase purchase)
    {
        string ret = LitJson.JsonMapper.ToJson(purchase);

        string[] split_key = { "\"signature\"" };

        if (purchase.developerPayload == null)
        {
            split_key[0] = "\"developerPayload\"";
        }

        ret = ret.Split(split_key, System.StringSplitOptions.None)[0];
        if ( purchase.developerPayload == null )
        {
            ret = ret + "\"purchaseToken\":\"" + purchase.purchaseToken + "\"}";
        }
        else
        {
            ret = ret.TrimEnd(',');
            ret += "}";
        }

        return ret;
    }
#endregion

    #region IAB Callback判別用プロキシ
    public bool  isConnecting_IAB
    {
        get { return mb_Connecting; }
    }
    public bool isInitSuccess
    {
        get { return mb_InitSuccess; }
    }
    public bool isSkuCheckSuccess
    {
        get { return mb_SkuCheckSuccess; }
    }
    public bool isConsumeSuccess
    {
        get { return mb_ConsumeSuccess; }
    }
    #endregion 

    #region IAB用コンシュームをコルーチン化しておく
    /// <summary>
    /// Records the product being bought, then sends the trimmed JSON, signature and original JSON
    /// to the server through ComManager and waits while ComManager.IsEnd() returns true.
    /// </summary>
    public IEnumerator Coroutin_ConsumeProduct(GooglePurchase itemData)
    {
        s_BuyingProduct = GetAcqProductData(itemData.productId);

        string googlesignature = itemData.signature;
        string googledata = GooglePachaseToJSON(itemData);
        string googleJson = itemData.originalJson;


        StartCoroutine(Singleton<ComManager>.Instance.GooglePlayBillPoint(googledata, googlesignature, googleJson));

        //Store接続Callback
        while (ComManager.IsEnd())
        {
            yield return new WaitForSeconds(0.01f);
        }

        CommunicationRTD.PROC_CODE ret_code = ComManager.m_LastError;

        // The store consume happens only for SUCCESS, INVALID_PURCHASE or PURCHASE_DIFFERENT. Any
        // other code marks the consume as failed and leaves the purchase in the pending list.
        if (ret_code != CommunicationRTD.PROC_CODE.INVALID_PURCHASE &&
            ret_code != CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT &&
            ret_code != CommunicationRTD.PROC_CODE.SUCCESS)
        {
            mb_Connecting = false;
            mb_ConsumeSuccess = false;
        }
        else
        {
            //callback待ち処理
            mb_Connecting = true;
            // mb_Connecting was raised first, so the loop below waits until
            // consumePurchaseSucceededEvent or consumePurchaseFailedEvent lowers it.
            GoogleIAB.consumeProduct(itemData.productId);

            //Store接続Callback
            while (mb_Connecting)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }

    }

    /// <summary>
    /// Removes only the first purchase with this signature. break is needed because changing the
    /// list inside foreach would make the next iteration throw.
    /// </summary>
    public void UseProduct(string signature)
    {
        if (m_WaitProductList != null)
        {
            foreach (GooglePurchase _item in m_WaitProductList)
            {
                if (_item.signature.Equals(signature))
                {
                    m_WaitProductList.Remove(_item);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first pending purchase whose signature matches, or null when none does. It reads
    /// the player's user ID, so player data must be loaded whenever the list is non-null.
    /// </summary>
    public GooglePurchase GetWaitPurchase( string signature )
    {
        GooglePurchase ret = null;

        if (m_WaitProductList != null)
        {
            string userID = ClientData.m_ComPlayerData.user_id.ToString();

            foreach (GooglePurchase _item in m_WaitProductList)
            {
                if (_item.signature.Equals(signature))
                {
                    if (!_item.developerPayload.Equals(userID))
                    {
                    }
                    ret = _item;
                    break;
                }
            }
        }
        return ret;
    }
    #endregion

    #region 各プロダクトプロパティ取得用
    /// <summary>
    /// プロダクトプロパティ商品価格
    /// </summary>
    /// <returns></returns>
    public string GetProductPrice( string product_id )
    {
        // Prices are held in hundredths: 12000 becomes "120.00" through the f2 format, which uses
        // the current culture's decimal separator. "000" comes back when nothing matches or no
        // server array is set. The search runs over saleProductList when it exists and over the
        // raw server array otherwise.
        int product_count = GetProductCount();
        string price = "000";

        for (int i = 0; i < product_count; i++)
        {

            if (saleProductList != null)
            {
                // i is bounded by the server count, which can exceed the filtered sale list, so
                // the extra Count check is needed.
                if (i < saleProductList.Count && product_id == saleProductList[i].product_id)
                {
                    float p = (float)saleProductList[i].price * 0.01f;
                    price = p.ToString("f2");
                    break;
                }
            }
            else
            {
                if (product_id == m_ServerProductArray[i].product_id)
                {
                    float p = (float)m_ServerProductArray[i].price * 0.01f;
                    price = p.ToString("f2");
                    break;
                }
            }
        }
        return price;
    }

    /// <summary>
    /// プロダクトプロパティ商品名
    /// </summary>
    /// <returns></returns>
    public string GetProductTitle(string product_id)
    {
        // Branches on the store item list instead of on saleProductList. With a store list, only
        // sale products are searched; without one, the raw server array is searched. Returns null
        // when nothing matches.
        int product_count = GetProductCount();
        string title = null;
        Debug.LogWarning( ">Serch_ID : " + product_id );
        for (int i = 0; i < product_count; i++)
        {
            if (m_AndroidProductList != null)
            {
                if (i < saleProductList.Count && product_id == saleProductList[i].product_id)
                {
                    title = saleProductList[i].name;
                    break;
                }
            }
            else
            {
                if (product_id == m_ServerProductArray[i].product_id)
                {
                    Debug.LogWarning( ">Serch_ID : " + product_id + "ShopProduct." );

                    title = m_ServerProductArray[i].name;
                    break;
                }
            }
        }

        return title;
    }
    #endregion
}
