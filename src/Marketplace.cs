/*
 * Routes a game's storage, social, analytics and in-app purchase calls to the platform proxies
 * listed in a named profile. ApiManager keeps one persistent scene object. Its static Init finds a
 * profile by name and builds one sub-manager per service from that profile's proxy lists. Each
 * sub-manager initializes its proxies when it is constructed and then forwards calls to them in
 * list order. Purchases run asynchronously: the Amazon and Google store proxies report back by
 * invoking delegates on the static ApiManager.PurchaseAPI, so Init must have completed before any
 * store callback fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using com.amazon.device.iap.cpt;
using Prime31;

public class ApiManager : MonoBehaviour {

    static ApiManager m_Singleton;

	// For circumventing scene load issues when compiling
	public List<ApiProfileList> ProfileLists;
	/// <summary>
	/// Init assigns this only when a profile name matches, so it is null until the first successful
	/// match.
	/// </summary>
	ApiProfileList SelectedProfile;

	// ApiManager instance that stays persistent
	static bool created = false;

	/// <summary>
	/// Set by the first Awake. Static Init reads ProfileLists through it, so an ApiManager must
	/// have awoken in a loaded scene before Init is called.
	/// </summary>
	static ApiManager instance;

	// The different APIs the ApiManager got access to
	public static ApiManagerStorage StorageAPI;
	public static ApiManagerSocial SocialAPI;
	public static ApiManagerAnalytics AnalyticsAPI;
	/// <summary>
	/// The store proxies also read PurchaseAPI directly to reach the completion delegates.
	/// </summary>
	public static ApiManagerPurchase PurchaseAPI;
	/// <summary>
	/// Becomes true only after Init has found a profile and built all four sub-managers.
	/// </summary>
	public static bool initiated = false;

	/// <summary>
	/// Holds the last name passed to Init, even when no profile matched it.
	/// </summary>
	public static string activeProfile = string.Empty;

	void Start() {
	}

    void Awake()
    {
        // created is static, so it survives scene loads, and an ApiManager in a later scene takes
        // the else branch.
        if (!created)
        {
            // First time we create instance keep track of it and the API object in hierarchy
            created = true;
            instance = this;
            // Keeps this object alive across scene loads, so instance stays valid for the static
            // members.
            DontDestroyOnLoad(this);
        }
        else
        {
            // If already created we destroy this duplicate, the original one stays active
            Destroy(gameObject);
        } 
    }

	public static void Init(string profileName)
	{
		activeProfile = profileName;

		// Find selected profile in script asset data
		int length = instance.ProfileLists.Count;
		// Linear search with case-sensitive comparison. If names are duplicated, the first match
		// wins.
		for (int i = 0; i < length; ++i){
			if(instance.ProfileLists[i].Name == activeProfile){
				instance.SelectedProfile = instance.ProfileLists[i];
				break;
			}
		}

		// If not found
		if(instance.SelectedProfile == null){
            if (Debug.isDebugBuild)
            {
                Debug.LogError("APIManager: No Profile is selected");
            }
			// Returns before the sub-managers are built, so they keep whatever an earlier
			// successful Init created, and initiated is unchanged.
			return;
		}

		// Initiate Sub APIs
		StorageAPI = new ApiManagerStorage(instance.SelectedProfile.StorageApiList);
		SocialAPI = new ApiManagerSocial(instance.SelectedProfile.SocialApiList);
		AnalyticsAPI = new ApiManagerAnalytics(instance.SelectedProfile.AnalyticApiList);
		PurchaseAPI = new ApiManagerPurchase(instance.SelectedProfile.PurchageApiList);

		initiated = true;
        Debug.Log("PurchaseAPI:" + PurchaseAPI);
	}
}

/// <summary>
/// Sends each analytics call to every proxy in the profile's analytics list. Nothing is returned,
/// so a proxy's failure is not reported back here.
/// </summary>
public class ApiManagerAnalytics : ApiManagerSub
{
	// CONSTRUCTOR
	public ApiManagerAnalytics(List<ApiProxyConfig> _apiList) : base(_apiList){
	}

	// Set a super property
	public void SetSuperProperty(string _key, object _value){
		foreach(var api in apiList){
			api.apiProxyClass.AnalyticsSetSuperProperty(_key, _value);
		}
	}

	public void RemoveSuperProperty(string _key, object _value){
		foreach(var api in apiList){
			api.apiProxyClass.AnalyticsRemoveSuperProperty(_key);
		}
	}

	// Track a specific event
	public void Track(string _eventName, Dictionary<string, object> _trackData){
		foreach(var api in apiList){
			api.apiProxyClass.AnalyticsTrack(_eventName, _trackData);
		}
	}

	// Track a specific event - shortcut for times we just want to track a value
	public void Track(string _eventName, float _value){
		foreach(var api in apiList){
			api.apiProxyClass.AnalyticsTrack(_eventName, _value);
		}
	}
}

/// <summary>
/// Carries a purchase result to OnBuyCompleted. On success the Amazon proxy fills externalUserId,
/// SKU and receipt, and on failure it fills message. The Google proxy fills SKU, receipt, orderId,
/// token, packageName and developerPayload, or only message on failure.
/// </summary>
public class PurchageResponds
{
    public string externalUserId;
    public string orderId;
    public string packageName;
    public string SKU;
    public string developerPayload;
    public string receipt;
    public string token;
    public string message;
}

/// <summary>
/// Store proxies return no purchase results directly; they call OnInitCompleted and OnBuyCompleted
/// on this object, which they reach through ApiManager.PurchaseAPI.
/// </summary>
public class ApiManagerPurchase : ApiManagerSub
{
    // Delegates asyncronious
    public delegate void delegateInitCompleted(bool success);
    public delegate void delegateBuyCompleted(bool success, PurchageResponds data);
    public delegate void delegateTransactionCancelled(string e);

    // Events to listen to, when we get some feedback async wise
    public delegateInitCompleted OnInitCompleted;
    /// <summary>
    /// These are plain delegate fields set with =, so a callback passed to Init or BuyItem replaces
    /// the previous one instead of being added to it.
    /// </summary>
    public delegateBuyCompleted OnBuyCompleted;
    public delegateTransactionCancelled OnTransactionCancelled;

    // CONSTRUCTOR
    public ApiManagerPurchase(List<ApiProxyConfig> _apiList)
        : base(_apiList) { }

    // Show a message
    public void ShowMessage(string title, string message)
    {
        foreach (ApiProxyConfig api in apiList)
        {
            api.apiProxyClass.PurchaseShowMessage(title, message);
        }
    }

    // Store price
    public string GetLocalizedPrice(string _itemId)
    {
        string result = string.Empty;
        // Asks proxies in order and stops at the first non-empty, non-null answer. If none gives
        // one, the last proxy's answer is returned, or an empty string when the list is empty. A
        // store proxy that has not loaded its products answers "0,-", which counts as found and
        // ends the search.
        foreach (ApiProxyConfig api in apiList)
        {
            result = api.apiProxyClass.PurchaseGetLocalizedPrice(_itemId);
            if (result != null && result != string.Empty)
            {
                break;
            }
        }

        return result;
    }

    // Do Initiate
    public void Init(delegateInitCompleted OnInitCompleted = null, List<string> products = null, string keyStorePublicKey = "")
    {
        Debug.Log("@@ <color=yellow> API MANAGER INIT </color>");
        // A null callback leaves any earlier OnInitCompleted in place, so a callback registered
        // before still fires.
        if (OnInitCompleted != null)
        {
            this.OnInitCompleted = OnInitCompleted;
        }

        foreach (ApiProxyConfig api in apiList)
        {
            // Every proxy gets the same product list and key. With several store proxies, each can
            // call OnInitCompleted, so the callback may run more than once.
            api.apiProxyClass.PurchaseInit(products, keyStorePublicKey);
        }
    }

    // Start a transaction
    public void BuyItem(string _itemId, string _Extradata, delegateBuyCompleted OnBuyCompleted = null)
    {
        if (OnBuyCompleted != null)
        {
            this.OnBuyCompleted = OnBuyCompleted;
        }

        foreach (ApiProxyConfig api in apiList)
        {
            // The Google proxy passes _Extradata on as the developer payload; the Amazon proxy
            // does not use it.
            api.apiProxyClass.PurchaseBuyItem(_itemId, _Extradata);
        }
    }

    // Consume
    public void Consume(string SKU)
    {
        foreach (ApiProxyConfig api in apiList)
        {
            api.apiProxyClass.Consume(SKU);
        }
    }

    // Info about consumables
    public void CheckConsumables()
    {
        foreach (ApiProxyConfig api in apiList)
        {
            api.apiProxyClass.CheckConsumables();
        }
    }
}

/// <summary>
/// This class only stores OnDataLoaded and forwards load, save and reset requests. Invoking the
/// callback is left to the proxies.
/// </summary>
public class ApiManagerStorage : ApiManagerSub
{
	// Delegates asyncronious
	public delegate void delegateDataLoaded(string eventName);

	// Events to listen to, when we get some feedback async wise
	public delegateDataLoaded OnDataLoaded;

	// CONSTRUCTOR
	public ApiManagerStorage(List<ApiProxyConfig> _apiList) : base(_apiList){ }

	// LOAD - load data, OnDataLoaded is kept for the async feedback
	public void LoadData(string type = null, delegateDataLoaded onDataLoaded = null){
		// A null callback keeps the previously stored one.
		if(onDataLoaded != null){
			OnDataLoaded = onDataLoaded;
		}
		foreach(var api in apiList){
			api.apiProxyClass.StorageLoadData(type);
		}
	}

	// SAVE - just save data
	public void SaveData(string type = null){
		foreach(var api in apiList){
			api.apiProxyClass.StorageSaveData(type);
		}
	}

	// RESET - just reset data
	public void ResetData(){
		foreach(var api in apiList){
			api.apiProxyClass.StorageResetData();
		}
	}
}

/// <summary>
/// Base of the sub-managers. It keeps the profile's proxy configs and, at construction, hands each
/// proxy its own settings through InitApiProxy.
/// </summary>
public class ApiManagerSub {
	protected List<ApiProxyConfig> apiList;

	// CONSTRUCTOR
	public ApiManagerSub(List<ApiProxyConfig> _apiList){
		// The list is kept by reference, so changes to the profile's list also show up here.
		apiList = _apiList;

		foreach(ApiProxyConfig cfg in apiList) {
			if(cfg.apiProxyClass == null) {
				debug("ApiProxyClass was not set!!!");
				// Returning leaves the loop, so configs after one with no proxy are not
				// initialized, although apiList still holds them.
				return;
			}
            cfg.apiProxyClass.InitApiProxy(cfg.settings);	
		}
	}
	
	// Write debug
	public void debug(string msg){
		Debug.Log("<color=orange>### ApiManagerSub WARNING! : " + msg + " #### </color>");
	}
}

/// <summary>
/// Base component for one platform integration. Every API method defaults to doing nothing or
/// returning an empty string, so a subclass overrides only what it supports.
/// </summary>
public class ApiProxy : MonoBehaviour {

	[HideInInspector]
	public bool activated = false;

	protected List<KeyValuePair> apiSettings;

	/// <summary>
	/// Stores the settings before calling Init, so a subclass's Init can already read them through
	/// GetSettingsValue.
	/// </summary>
	public void InitApiProxy(List<KeyValuePair> _settings = null)
	{
		apiSettings = _settings;
		Init();
	}

	// Use this for initialization
	protected virtual void Init () { }

	/// <summary>
	/// Looks up a setting without regard to case and returns the key itself when there are no
	/// settings or no match. For example, with no "licensekey" entry, the result is the text
	/// "licensekey".
	/// </summary>
	protected string GetSettingsValue(string key)
	{
		if(apiSettings == null){
			return key;
		}
		string lowerKey = key.ToLower();
		int length = apiSettings.Count;
        for (int i = 0; i < length; ++i)
		{
			if(apiSettings[i].key.ToLower() == lowerKey){
				return apiSettings[i].value;
			}
		}

		return key;
	}

	// API Methods (implemented for each API)
	public virtual void StorageLoadData(string type = null) { }
	public virtual void StorageSaveData(string type = null) { }
	public virtual void StorageResetData() { }

	public virtual void AnalyticsTrack(string _eventName, Dictionary<string, object> _trackData) { }
	public virtual void AnalyticsTrack(string _eventName, float _value) { }
	public virtual void AnalyticsSetSuperProperty(string _key, object _value) { }
	public virtual void AnalyticsRemoveSuperProperty(string _key) { }

	public virtual string PurchaseGetLocalizedPrice(string _itemId) { return string.Empty; }
	public virtual void PurchaseShowMessage(string title, string message) { }
	public virtual void PurchaseInit(List<string> products, string keyStorePublicKey) { }
	public virtual void PurchaseBuyItem(string _itemId, string _Extradata) { }

	public virtual void Consume(string SKU) { }
	public virtual void CheckConsumables() { }
	public virtual string GetPrice(string _itemId) { return string.Empty; }

	public virtual string GetTitle(string _itemId) { return string.Empty; }

	protected virtual List<Dictionary<string, object>> getProducts() { return null; }



	public virtual void ShowInterstitial(string location = "default") { }
	public virtual void ShowMoreApps() { }

	// Write debug
	public void debug(string msg){
		Debug.Log("<color=orange>### APIPROXY WARNING! : " + msg + " #### </color>");
	}
}

/// <summary>
/// Wraps the Amazon IAP v2 plugin. PurchaseInit requests product data, and the two handlers
/// registered in Init turn the plugin's responses into calls on ApiManager.PurchaseAPI's delegates.
/// </summary>
public class AmazonInAppsApiProxy : ApiProxy {

	private bool mInitialized = false;
	private bool mListenersSet = false;

	private List<ProductData> mProducts = new List<ProductData>();
	private List<PurchageResponds> mPurchases = new List<PurchageResponds>();
	

	// Start of proxy, make sure all responds are ready
	protected override void Init()
	{
		// The guard stops a repeated Init from registering the handlers twice, which would make
		// every response fire the callbacks twice.
		if(!mListenersSet){
			mListenersSet = true;
			AmazonIapV2Impl.Instance.AddGetProductDataResponseListener(GetProductDataHandler);
			AmazonIapV2Impl.Instance.AddPurchaseResponseListener(GetPurchaseResponseHandler);
		}
	}
	
	public override void PurchaseInit(List<string> _products, string _keyStorePublicKey)
	{		
		// Stays false until GetProductDataHandler reports success, so prices read as "0,-" in the
		// meantime.
		mInitialized = false;
		Debug.Log("### PurchaseInit: " + _products.Count);
		// An empty product list fails at once only when a callback is set. With no callback, the
		// request still goes out for zero SKUs.
		if(_products.Count == 0 && ApiManager.PurchaseAPI.OnInitCompleted != null){
			ApiManager.PurchaseAPI.OnInitCompleted(false);
			return;
		}
		SkusInput skus = new SkusInput();
		skus.Skus = _products;
	 	AmazonIapV2Impl.Instance.GetProductData(skus);
	}

	public override string PurchaseGetLocalizedPrice(string _itemId)
	{
		if(!mInitialized){
			return "0,-";
		}
		
		foreach(ProductData item in mProducts){
			if(item.Sku == _itemId){
				return item.Price;
			}
		}

		// Should not happen
		return "0,-";
	}


	// Do Trans
	public override void PurchaseBuyItem(string _itemId, string _Extradata)
	{
		SkuInput skuInput = new SkuInput();
		skuInput.Sku = _itemId;
		AmazonIapV2Impl.Instance.Purchase(skuInput);
	}



	// No auto consume with Unity IAB - Call manually after init
	public override void CheckConsumables()
	{
		for (int i = 0; i < mPurchases.Count; i++)
		{
			PurchageResponds _responseData = new PurchageResponds();

			if (ApiManager.PurchaseAPI.OnBuyCompleted != null)
			{
				ApiManager.PurchaseAPI.OnBuyCompleted(true, _responseData);
			}
		}
	}
	
	private void GetProductDataHandler(GetProductDataResponse _reponse)
	{
		Debug.Log("GetProductDataResponse: " + _reponse.Status + " (" + _reponse.ProductDataMap.Count +")");
		
		// Status is compared as the text "SUCCESSFUL". mProducts is only appended to, so after
		// repeated successes the first stored entry for a SKU is the one the price lookup finds.
		if(_reponse.Status == "SUCCESSFUL"){
			mInitialized = true;
			foreach (KeyValuePair<string, ProductData> pair in _reponse.ProductDataMap)
			{
				mProducts.Add(pair.Value);
			}
		}
		
		if (ApiManager.PurchaseAPI.OnInitCompleted != null) {
			// Runs on success and on failure alike, passing the current flag.
			ApiManager.PurchaseAPI.OnInitCompleted(mInitialized);
		}
	}
	
	private void GetPurchaseResponseHandler(PurchaseResponse _reponse)
	{
		Debug.Log("GetPurchaseResponseHandler: " + _reponse.Status);
		
		PurchageResponds _responseData = new PurchageResponds();
		bool success;
		if(_reponse.Status == "SUCCESSFUL"){
			success = true;

			_responseData.externalUserId = _reponse.AmazonUserData.UserId;
			_responseData.SKU = _reponse.PurchaseReceipt.Sku;
			_responseData.receipt = _reponse.PurchaseReceipt.ReceiptId;
		}
		else{
			success = false;
			// On failure the plugin's status text becomes the message, and SKU and receipt stay
			// null.
			_responseData.message = _reponse.Status;
		}
		
		if(ApiManager.PurchaseAPI.OnBuyCompleted != null){
			ApiManager.PurchaseAPI.OnBuyCompleted(success, _responseData);
		}
	}
}

/// <summary>
/// Wraps the Prime31 Google in-app billing plugin. PurchaseInit collects SKUs and starts billing.
/// OnBillingConnected then queries the inventory, and OnRetriveProductsFinised stores the products
/// and owned purchases, reports init, and replays each owned purchase as a successful buy.
/// </summary>
public class AndroidInAppsApiProxy : ApiProxy
{
	// Different properties
	bool initialized = false;

	string currProcessingProductId;
	List<GooglePurchase> mPurchases;
	List<GoogleSkuInfo> mProducts;
	bool listenersSet = false;

	/// <summary>
	/// SKUs gathered across PurchaseInit calls and kept free of duplicates by AddProduct. This is
	/// what queryInventory receives once billing connects.
	/// </summary>
	List<string> mProductsSKU = new List<string>();

	// Start of proxy, make sure all responds are ready
	protected override void Init()
	{
		AddListeners();
	}

	public override void PurchaseInit(List<string> products, string keyStorePublicKey)
	{
		UnityEngine.Debug.Log("@@-------------------------------- ANDROID INAPP PURCHASE INITED");
		initialized = false;
		DebugLogger.Instance.HelpshiftLog("Android In app Proxy PurchaseInit","Add products");
		if(products != null)
		{
			foreach(string product in products){
				AddProduct(product);
			}
		}
		AddProduct(TimeManager.Instance.getUnixTime().ToString());
		DebugLogger.Instance.HelpshiftLog("Android In app Proxy PurchaseInit","Load store");
		
		UnityEngine.Debug.Log("keyStorePublicKey:"+keyStorePublicKey);
		// An empty key argument falls back to the profile's licensekey setting.
		if(keyStorePublicKey != string.Empty)
		{
			UnityEngine.Debug.Log("LOAD STORE CORRECTLY");
			GoogleIAB.init(keyStorePublicKey);
		}
		else
		{
			GoogleIAB.init(base64EncodedPublicKey);
		}
	}


	// Add all the responders
	private void AddListeners()
	{
		// Same guard as the Amazon proxy: the plugin events are static, so subscribing twice would
		// deliver each event twice.
		if(!listenersSet)
		{
			listenersSet = true;
			// Listen to all the events from inapp purchase plugin
			GoogleIABManager.purchaseSucceededEvent += OnProductBought;
			GoogleIABManager.purchaseFailedEvent += OnProductBoughtFailed;
			
			GoogleIABManager.consumePurchaseSucceededEvent += OnProductConsumed;
			GoogleIABManager.consumePurchaseFailedEvent += OnProductConsumedFailed;
			
			GoogleIABManager.billingSupportedEvent += OnBillingConnected;
			GoogleIABManager.billingNotSupportedEvent += OnBillingConnectedFailed;
			
			GoogleIABManager.queryInventorySucceededEvent += OnRetriveProductsFinised;
			GoogleIABManager.queryInventoryFailedEvent += OnRetriveProductsFailed;
		}
	}
	
	public void OnBillingConnectedFailed(string error)
	{
		DebugLogger.Instance.HelpshiftLog("Android In app Proxy PurchaseInit","OnBillingConnectedFailed with error:"+error);
		// Notify API manager that purchase has completed
		if(ApiManager.PurchaseAPI.OnInitCompleted != null)
		{
			// A billing failure ends initialization with false, and no inventory query follows.
			ApiManager.PurchaseAPI.OnInitCompleted(false);
		}
	}
	
	public void OnRetriveProductsFailed(string error)
	{
		DebugLogger.Instance.HelpshiftLog("Android In app Proxy PurchaseInit","OnRetriveProductsFailed with error:"+error);
		// Notify API manager that purchase has completed
		if(ApiManager.PurchaseAPI.OnInitCompleted != null)
		{
			ApiManager.PurchaseAPI.OnInitCompleted(false);
		}
	}
	// Pretty simple helper function
	private void AddProduct(string _productName)
	{
		// Duplicates are skipped so that the inventory query asks for each SKU once.
		if(mProductsSKU.Contains(_productName))
		{
			return;
		}
		UnityEngine.Debug.Log("add product:"+_productName);
		mProductsSKU.Add(_productName);
	}

	// SettingsAPI
	public string base64EncodedPublicKey {
		get {
			return GetSettingsValue("licensekey");
		}
	}







	// We just construct our answer then redirect them to the received implementation
	private void OnBillingConnected()
	{
		DebugLogger.Instance.HelpshiftLog("Android In app Proxy PurchaseInit","Load store succes");
		string[] skus = mProductsSKU.ToArray();
		GoogleIAB.queryInventory(skus);
	}
	
	private void OnRetriveProductsFinised(List<GooglePurchase> _purchases, List<GoogleSkuInfo> _products)
	{
		DebugLogger.Instance.HelpshiftLog("Android In app Proxy PurchaseInit","received products");
		initialized = true;
		mPurchases = _purchases;
		mProducts = _products;
		if(ApiManager.PurchaseAPI.OnInitCompleted != null)
		{
			ApiManager.PurchaseAPI.OnInitCompleted(initialized);
		}
		// Runs after OnInitCompleted, so the game first sees init and then one
		// OnBuyCompleted(true, …) for each owned purchase in the inventory. A purchase that has
		// not been consumed is reported again on each inventory load.
		CheckConsumables();
	}

	// No auto consume with Unity IAB - Call manually after init
	public override void CheckConsumables()
	{		
		// Needs the inventory to have loaded, because mPurchases is assigned only in
		// OnRetriveProductsFinised.
		for (int i = 0; i < mPurchases.Count; i++)
		{
			PurchageResponds data = completePurchageRespondsObject(mPurchases[i]);
			
			if (ApiManager.PurchaseAPI.OnBuyCompleted != null)
			{
				ApiManager.PurchaseAPI.OnBuyCompleted(true, data);
			}
		}
	}


	// Do Transaction
	public override void PurchaseBuyItem(string _itemId, string _developerPayload)
	{
		// The result arrives later through OnProductBought or OnProductBoughtFailed.
		GoogleIAB.purchaseProduct(_itemId, _developerPayload);
	}

	// Product is successfully bought
	private void OnProductBought(GooglePurchase e)
	{
		PurchageResponds data = completePurchageRespondsObject(e);
		
		// Notify API manager that purchase has completed
		if(ApiManager.PurchaseAPI.OnBuyCompleted != null)
		{
			ApiManager.PurchaseAPI.OnBuyCompleted(true, data);
		}
	}
	
	// Product fails
	private void OnProductBoughtFailed(string _message, int _reponse)
	{
		// Only the message is passed on; the numeric response code is dropped.
		PurchageResponds data = new PurchageResponds();
		data.message = _message;
		
		// Notify API manager that purchase has failed
		if(ApiManager.PurchaseAPI.OnBuyCompleted != null)
		{
			ApiManager.PurchaseAPI.OnBuyCompleted(false, data);
		}
	}

	// Consume
	public override void Consume(string SKU)
	{
		// The outcome arrives in OnProductConsumed or OnProductConsumedFailed, which take no
		// action, so callers get no confirmation.
		GoogleIAB.consumeProduct(SKU);
	}

	// COMPLETE RESPONSE OBJECT
	private PurchageResponds completePurchageRespondsObject(GooglePurchase result)
	{
		PurchageResponds data = new PurchageResponds();
		data.SKU = result.productId;
		// receipt holds the purchase signature.
		data.receipt = result.signature;
		data.orderId = result.orderId;
		data.token = result.purchaseToken;
		data.packageName = result.packageName;
		data.developerPayload = result.developerPayload;
		return data;
	}

	// Consume success
	private void OnProductConsumed(GooglePurchase e)
	{
	}
	
	// Consume fails
	private void OnProductConsumedFailed(string _message)
	{
	}
	
	public override string PurchaseGetLocalizedPrice(string _itemId)
	{
		// "0,-" is returned until the inventory has loaded, and for any SKU that is not in it.
		if(!initialized) return "0,-";
		
		foreach(GoogleSkuInfo item in mProducts){
			if(item.productId == _itemId){
				return item.price;
			}
		}

		// Should not happen
		return "0,-";
	}

	public override string GetTitle(string _itemId)
	{
		// Returns the SKU itself rather than the store's product title.
		return _itemId;
	}

	public override void PurchaseShowMessage(string title, string message)
	{

	}	
}
