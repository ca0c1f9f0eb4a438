/*
 * Runs the in-app purchase flow through one MonoBehaviour, reached via the static instance. Start
 * creates an IAPListener, and Update polls it each frame to finish initialization, refresh prices,
 * apply queued restored items and hand out a pending free bonus. BuySku either spends a free bonus
 * credit or asks the listener to buy, and results arrive through OnIAPPurchaseResult,
 * OnIAPRestored and OnIAPRestoreFinished. OnPurchasedItem is the shared path that grants an item,
 * records non-consumables and arms the free bonus. The flags waitingForInitialize,
 * waitingForRestore and requestingPurchase gate one another, and one info window shows every
 * progress message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable] public class IAPManager : MonoBehaviour{
	
	public GameObject infoWindow;
	public TextMesh infoWindowText;
	public GameObject infoWindowButtonClose;
	
	[System.NonSerialized] protected static IAPManager instance;
	protected IAPListener iapListener = null;
	protected bool waitingForInitialize = false;
	protected bool waitingForRestore = false;
	protected bool restored = false;
	protected bool showRestoredInfo = false;
	/// <summary>
	/// Pending queue of restored SKUs still to be granted; StepRestorePurchasedItems empties it.
	/// </summary>
	protected List<string> currRestoreItems = new List<string>();
	/// <summary>
	/// Every non-consumable bought or restored SKU seen so far, kept once each; OnLevelLoaded uses
	/// it to refill currRestoreItems.
	/// </summary>
	protected List<string> restorePurchasedItems = new List<string>();
	protected bool requestingPurchase = false;
	protected Boo.Lang.ICallable purchaseCallback = null;
	protected bool addFreeBonusItem = false;
	/// <summary>
	/// Credits for free items; while above zero, BuySku grants the chosen SKU instead of charging
	/// for it.
	/// </summary>
	protected int addNextFreeBonusItemsCnt = 0;
	bool checkingAddItemsFromCloud = false;
	
	
	/// <summary>
	/// True when config names a bonus SKU not yet claimed. It returns false for an empty SKU, for a
	/// non-negative id that Player marks as used, or for a known non-consumable that is already
	/// purchased; an unknown SKU or "*" still counts as available.
	/// </summary>
	static public bool HaveFreeBonusItem(){
		string sku = GetFreeBonusItemSku();
		int id = GetFreeBonusItemId();
		if(sku.Length == 0){
			return false;
		}
		
		if(id >= 0 && Player.HaveUsedFreeBonusItem(id)){
			return false;
		}
		
		IAPSkuItem item = IAPSku.FindItem(sku);
		if(item != null && !item.consumable){
			if(IAPSku.IsNonConsumablePurchased(sku)){
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The config value is "id sku" split on one space, and the CafeBazaar key overrides the
	/// default when present; for example "3 gold_pack" gives "gold_pack". Fewer than two parts
	/// gives an empty string, which disables the bonus.
	/// </summary>
	static public string GetFreeBonusItemSku(){
		string GameConfigPropertyValue = GameConfig.GetConfigValue("IAPFreeBonusItem");
		if(Platform.cafeBazaar && GameConfig.HaveConfigValue("IAPFreeBonusItem_CafeBazaar")){
			GameConfigPropertyValue = GameConfig.GetConfigValue("IAPFreeBonusItem_CafeBazaar");
		}
		if(GameConfigPropertyValue.Length == 0){
			return string.Empty;
		}
		string[] splitted = GameConfigPropertyValue.Split(" "[0]);
		if(splitted.Length < 2){
			return string.Empty;
		}
		string sku = splitted[1];
		return sku;
	}
	
	/// <summary>
	/// Parses the same "id sku" value: 0 when it is missing or malformed, -1 when the id is "*" so
	/// nothing is ever marked used, otherwise the first part, e.g. "3 gold_pack" gives 3. int.Parse
	/// throws on a non-numeric id.
	/// </summary>
	static public int GetFreeBonusItemId(){
		string GameConfigPropertyValue = GameConfig.GetConfigValue("IAPFreeBonusItem");
		if(Platform.cafeBazaar && GameConfig.HaveConfigValue("IAPFreeBonusItem_CafeBazaar")){
			GameConfigPropertyValue = GameConfig.GetConfigValue("IAPFreeBonusItem_CafeBazaar");
		}
		if(GameConfigPropertyValue.Length == 0){
			return 0;
		}
		string[] splitted = GameConfigPropertyValue.Split(" "[0]);
		if(splitted.Length < 2){
			return 0;
		}
		if(splitted[0] == ("*")){
			return -1;
		}
		return int.Parse(splitted[0]);
	}
	
	public static IAPManager Instance(){
		return instance;
	}
	
	/// <summary>
	/// The body is empty, so the Log calls throughout the class produce no output.
	/// </summary>
	public static void Log(string str){
	}
	
	public virtual void  Awake (){
		// Tell unity to call the OnLevelLoaded function when a new level is loaded.
		SceneManager.sceneLoaded += OnLevelLoaded;
		// When this script awakes it gives itself to INSTANCE if
		// no INSTANCE is set yet. If there is an INSTANCE set,
		// delete myself because there can be only one
		// INSTANCE at a time.
		if(instance == null){
			instance = this;
		}else if(transform.parent){
			// A duplicate with a parent destroys the whole parent object, not just itself.
			Destroy(transform.parent.gameObject);
		}else{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Clears the static instance only when it is this object, so a destroyed duplicate does not
	/// null out the surviving manager.
	/// </summary>
	public virtual void OnDestroy(){
		SceneManager.sceneLoaded -= OnLevelLoaded;
		GameConfig.UnregisterConfigValuesDownloadedCallback(OnGameConfigUpdated);
		if(instance == this){
			instance = null;
		}
	}

	// When the script starts, instantiates the IAP listener
	public virtual IEnumerator Start (){
		Log("IAP: Start");

		// OnGameConfigUpdated sets these rates again, so values downloaded later replace the ones
		// read here.
		if(GameConfig.HaveConfigValue("ExchangeRateToman")){
			SoomlaIAPStore.exchangeRateToman = GameConfig.GetConfigValueAsInt("ExchangeRateToman");
		}
		if(GameConfig.HaveConfigValue("ExchangeRateEGB")){
			OnetNKIAPStore.exchangeRateEGB = GameConfig.GetConfigValueAsInt("ExchangeRateEGB");
		}
		// Set before the one-frame yield so that Update and BuySku treat the manager as busy until
		// the listener reports; Update clears it only once iapListener exists and IsInitialized is
		// true.
		waitingForInitialize = true;
		yield return null;
		
		iapListener = new IAPListener();
		iapListener.Init();
		GameConfig.RegisterConfigValuesDownloadedCallback(OnGameConfigUpdated);
		HideInfoWindow();
	}
	
	/// <summary>
	/// On entering the base level, retries the cloud grant. On automatic-restore platforms, it
	/// requeues the known SKUs when nothing is pending, so Update grants them again.
	/// </summary>
	public virtual void OnLevelLoaded(Scene scene, LoadSceneMode mode){
		if(LoadingLevel.IsCurrentLoadedLevelBase()){
			StartCoroutine(CheckAddItemsFromCloud());
			if(!IsManualRestore() && restorePurchasedItems.Count > 0 && currRestoreItems.Count == 0){
				currRestoreItems.AddRange(restorePurchasedItems);
			}
		}
	}
	
	public virtual void Update(){
		// Prices are refreshed only on successful initialization, but the cloud check starts on
		// any completion.
		if(waitingForInitialize && iapListener != null && iapListener.IsInitialized()){
			waitingForInitialize = false;
			if(iapListener.IsInitializedSuccess()){
				UpdateIAPItemsPrices();
			}
			if(iapListener.IsInitialized()){
				StartCoroutine(CheckAddItemsFromCloud());
			}
		}
		
		if(waitingForRestore && restored){
			waitingForRestore = false;
		}
		
		if(showRestoredInfo){
			showRestoredInfo = false;
			if(currRestoreItems.Count > 0){
				StartCoroutine(ShowRestoredItemsInfo(currRestoreItems));
			}else{
				ShowInfoWindow(Trl.Get("tIAPManualRestoreMsgNoItems"), true);
			}
		}
		
		// Restored SKUs are granted only when no initialization, restore or purchase is running
		// and the base level is loaded.
		if(!waitingForInitialize && !waitingForRestore && currRestoreItems.Count > 0 && !requestingPurchase && LoadingLevel.IsCurrentLoadedLevelBase()){
			StepRestorePurchasedItems();
		}
		
		// A bonus armed after a real purchase waits until the info window is closed or absent, so
		// the purchased message is seen first. Marking the id as used makes HaveFreeBonusItem
		// false afterwards. For "*", a credit is added that the next BuySku spends; otherwise that
		// SKU is granted directly.
		if(addFreeBonusItem){
			if(!infoWindow || !infoWindow.activeSelf){
				addFreeBonusItem = false;
				if(HaveFreeBonusItem()){
					string sku = GetFreeBonusItemSku();
					int id = GetFreeBonusItemId();
					if(id >= 0){
						Player.SetUsedFreeBonusItem(id);
					}
					if(sku == "*"){
						Log("IAP: Adding next free bonus item id=" + id);
						addNextFreeBonusItemsCnt++;
						
						ShowInfoWindow(Trl.Get("tIAPInfoGetBonusAnyItemNow"), true);
					}else{
						Log("IAP: Adding free bonus item id=" + id + " sku=" + sku);
						OnPurchasedItem(sku, false);
						ShowInfoWindow(Trl.GetFormat("tIAPReceivedFreeBonusItem", Trl.Get("tName_" + sku)), true);
					}
					UpdateIAPItemsPrices();
				}
			}
		}
	}
	
	public virtual void UpdateIAPItemsPrices(){
		// Refreshes price labels on the active purchase and upgrade buttons found in the loaded
		// scenes.
		IAP_click_Purchase[] iapClickPurchaseArray = GameObject.FindObjectsOfType(typeof(IAP_click_Purchase)) as IAP_click_Purchase[];
		for(int i = 0; i < iapClickPurchaseArray.Length; i++){
			if(iapClickPurchaseArray[i].gameObject.activeInHierarchy){
				iapClickPurchaseArray[i].UpdatePrice();
			}
		}

		UpgradeButton[] upgradeButtonArray = GameObject.FindObjectsOfType(typeof(UpgradeButton)) as UpgradeButton[];
		for(int i = 0; i < upgradeButtonArray.Length; i++){
			if(upgradeButtonArray[i].gameObject.activeInHierarchy){
				upgradeButtonArray[i].UpdatePrice();
			}
		}
	}
	
	public virtual void AddFreeBonusItemFromOtherSource(){
		addNextFreeBonusItemsCnt++;
		UpdateIAPItemsPrices();
	}
	
	public virtual bool IsNextPurchaseFreeBonusItem(){
		if(addNextFreeBonusItemsCnt > 0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Manual restore applies on iOS, Steam and macOS standalone; on other platforms Update grants
	/// restored items on its own.
	/// </summary>
	public virtual bool IsManualRestore(){
		if(Platform.iOS || Platform.steam || Platform.macOsStandalone){
			return true;
		}
		return false;
	}
	
	public virtual string GetSteamItemDescription(string sku){
		return Trl.Get("tName_"+sku);
	}
	
	public virtual string GetSteamItemCategory(string sku){
		return "items";
	}
	
	public virtual void OnManualRestore(){
		RestoreItems();
		restored = true;
	}
	
	/// <summary>
	/// Offered only after a successful initialization, with no restore pending or already done.
	/// </summary>
	public virtual bool CanShowManualRestoreButton(){
		if(!waitingForInitialize && !waitingForRestore && !restored && iapListener.IsInitializedSuccess() && IsManualRestore()){
			return true;
		}
		return false;
	}
	
	public virtual bool IsInitializationFinished(){
		return !waitingForInitialize;
	}
	
	public virtual bool IsInitializationFinishedValid(){
		if(!IsInitializationFinished()){
			return false;
		}
		if(!iapListener.IsInitializedSuccess()){
			return false;
		}
		return true;
	}
	
	public virtual bool IsRequestingPurchase(){
		return requestingPurchase;
	}
	
	public virtual void BuySku(string sku){
		StartCoroutine(BuySku(sku, null));
	}

	/// <summary>
	/// Ignores the call while a purchase is pending or when the SKU is unknown. With a credit, it
	/// grants the item with afterBuy false, so nothing is logged and no new bonus is armed.
	/// Otherwise requestingPurchase stays true until OnIAPPurchaseResult clears it, which blocks
	/// further purchases and restore steps.
	/// </summary>
	public virtual IEnumerator BuySku(string sku, Boo.Lang.ICallable _purchaseCallback){
		if(requestingPurchase){
			yield break;
		}

		var item = IAPSku.FindItem(sku);
		if(item == null){
			yield break;
		}
		
		yield return null;

		if(addNextFreeBonusItemsCnt > 0){
			addNextFreeBonusItemsCnt--;
			Log("IAP -> addNextFreeBonusItemsCnt "+sku);
			
			OnPurchasedItem(sku, false);
			
			ShowInfoWindow(Trl.GetFormat("tIAPInfoChosenBonusAnyItem", Trl.Get("tName_"+sku)), true);
			
			UpdateIAPItemsPrices();
		}else{
			Log("IAP: Buy " + sku);
			requestingPurchase = true;
			purchaseCallback = _purchaseCallback;
			
			ShowPurchasingInfo(sku);
			
			// Caps the wait at 30 seconds so a stalled initialization or restore cannot hold the
			// purchase forever; IsInitializationFinishedValid then decides whether to proceed.
			DateTime nextWait = DateTime.Now.AddSeconds(30);
			while((waitingForInitialize || waitingForRestore) && DateTime.Now < nextWait){
				yield return null;
			}
			if(!IsInitializationFinishedValid()){
				ShowInfoWindow(Trl.Get("tIAPNotInitializedProperly"), true);
				requestingPurchase = false;
				purchaseCallback = null;
				yield break;
			}
			
			iapListener.PurchaseSku(sku);
		}
	}

	/// <summary>
	/// Moves the window to the camera position plus 0.5 along world z so it sits just in front. It
	/// does nothing without a window or camera. The TextChanged message uses DontRequireReceiver,
	/// so a text object without a handler raises no error.
	/// </summary>
	public virtual void ShowInfoWindow(string text, bool closeButton){
		if(infoWindow && MUI_Input.GetCamera()){
			infoWindowText.text = text;
			infoWindow.SetActive(true);
			infoWindow.gameObject.transform.position = MUI_Input.GetCamera().gameObject.transform.position;
			Vector3 position = infoWindow.gameObject.transform.position;
			position.z = (position.z + 0.5f);
			infoWindow.gameObject.transform.position = position;
			infoWindowButtonClose.SetActive(closeButton);
			
			infoWindowText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void ShowPurchasingInfo(string sku){
		ShowInfoWindow(Trl.GetFormat("tIAPurchasingInfo", Trl.Get("tName_"+sku)), false);
	}
	
	public virtual void ShowPurchasedInfo(string sku){
		ShowInfoWindow(Trl.GetFormat("tIAPurchasedInfo", Trl.Get("tName_"+sku)), true);
	}
	
	public virtual void ShowSteamOverlayDisabledInfo(){
		ShowInfoWindow(Trl.Get("tIAPSteamOverlayDisabledCannotPurchaseInfo"), true);
	}
	
	public virtual void ShowRestoringPurchasesInfo(){
		ShowInfoWindow(Trl.Get("tIAPRestoringPurchasesInfo"), false);
	}
	
	public virtual void HideInfoWindow(){
		if(infoWindow){
			infoWindow.SetActive(false);
		}
	}
	
	/// <summary>
	/// Copies the list so the caller's list stays intact while paging. It shows up to five names
	/// per page, adds "..." when more remain, and waits for the window to close before the next
	/// page, polling about every 50 ms. For example, 12 items give pages of 5, 5 and 2.
	/// </summary>
	public virtual IEnumerator ShowRestoredItemsInfo(List<string> restoredItems){
		var idx = default(int);
		var items = new List<string>();
		
		idx = 0;
		while(idx < restoredItems.Count){
			items.Add(restoredItems[idx]);
			idx++;
		}
		
		while(items.Count > 0){
			string msg = null;
			var cnt = default(int);
			
			msg = Trl.Get("tIAPManualRestoreMsgRestoredItems");
			
			cnt = 0;
			while(items.Count > 0 && cnt < 5){
				msg += ("\n" + "   " + Trl.Get("tName_"+items[0]));
				items.RemoveAt(0);
				cnt++;
			}
			if(items.Count > 0){
				msg += ("\n" + "   " + "...");
			}
			
			ShowInfoWindow(msg, true);
			
			if(items.Count <= 0){
				break;
			}else{
				while(infoWindow.activeSelf){
					DateTime nextWait = DateTime.Now.AddSeconds(0.05f);
					while(DateTime.Now < nextWait){
						yield return null;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Grants the item through IAPSku and adds a non-consumable to restorePurchasedItems once. Only
	/// a real store purchase (afterBuy) logs, invokes the callback with the SKU, shows the
	/// purchased message and arms the free bonus. The callback is cleared in every case.
	/// </summary>
	public virtual void OnPurchasedItem(string sku, bool afterBuy){
		Log("IAP: OnPurchasedItem " + sku);
		
		IAPSkuItem item = IAPSku.FindItem(sku);
		if(item != null){
			if(afterBuy){
				AddPurchaseToLog(sku);
			}
			IAPSku.OnPurchasedItem(item);
			if(!item.consumable){
				var idx = default(int);
				
				idx = 0;
				while(idx < restorePurchasedItems.Count){
					if(restorePurchasedItems[idx] == sku){
						break;
					}
					idx++;
				}
				if(idx >= restorePurchasedItems.Count){
					restorePurchasedItems.Add(sku);
				}
			}
		}else{
			Debug.LogError("OnPurchasedItem - not found sku");
		}
		
		if(afterBuy){
			if(purchaseCallback != null){
				purchaseCallback.Call(new object[]{sku});
			}
			ShowPurchasedInfo(sku);
			if(HaveFreeBonusItem()){
				addFreeBonusItem = true;
			}
		}
		purchaseCallback = null;
	}
	
	public virtual void AddPurchaseToLog(string sku){
		string store = string.Empty;
		if(Platform.amazon){
			store = "AMAZON";
		}else if(Platform.cafeBazaar){
			store = "CAFEBAZAAR";
		}else if(Platform.onet){
			store = "ONET_ANDROID";
		}else{
			store = "GOOGLE";
		}
		// The entry format is sku|store|race|stars of that race|all stars, with GOOGLE as the
		// fallback store name.
		string entry = sku + "|" + store + "|" + Player.currentRace + "|" + MissionManager.GetOwnedStarsOfRace((eRace)Player.currentRace) + "|" + MissionManager.GetAllStars();
		Player.AddInAppPurchaseLog(entry);
	}
	
	/// <summary>
	/// Grants each queued SKU that IAPSku knows with afterBuy false, skips unknown ones, then
	/// empties the queue in one pass.
	/// </summary>
	public virtual void StepRestorePurchasedItems(){
		if(currRestoreItems.Count == 0){
			return;
		}
		var idx = default(int);
		
		// purchase all
		idx = 0;
		while(idx < currRestoreItems.Count){
			string sku = currRestoreItems[idx];
			IAPSkuItem item = IAPSku.FindItem(sku);
			if(item != null){
				Log("IAP: StepRestorePurchasedItems -> purchasing non-consumable / Steam consumable " + sku);
				OnPurchasedItem(sku, false);
			}else{
				Log("IAP: StepRestorePurchasedItems -> already purchased non-consumable" + sku);
			}
		
			idx++;
		}
		
		currRestoreItems.Clear();
	}
	
	public virtual void AddSkuFromOtherSource(string sku){
		Log("IAP: AddSkuFromOtherSource " + sku);
		
		IAPSkuItem item = IAPSku.FindItem(sku);
		if(item == null){
			Log("IAP: AddSkuFromOtherSource - not found " + sku);
			return;
		}
		
		OnPurchasedItem(item.sku, false);
	}
	
	/// <summary>
	/// The flag stops overlapping runs started from both Update and OnLevelLoaded. The method
	/// returns early when nothing is queued or the listener is not initialized.
	/// </summary>
	public virtual IEnumerator CheckAddItemsFromCloud(){
		if(checkingAddItemsFromCloud){
			yield break;
		}
		if(CloudSave_UserSession.add_sku_items.Length == 0){
			yield break;
		}
		if(iapListener == null || !iapListener.IsInitialized()){
			yield break;
		}
		checkingAddItemsFromCloud = true;
		
		// Give some time before showing confirmation
		yield return new WaitForSeconds(1.0f);
		// Wait unless we have load screen covering whole screen
		while(!UI_Ingame.IsVisible()){
			yield return new WaitForSeconds(0.5f);
		}
		// Leaving the base level aborts without clearing add_sku_items, so the next base-level
		// load retries the grant.
		if(!LoadingLevel.IsCurrentLoadedLevelBase()){
			checkingAddItemsFromCloud = false;
			yield break;
		}
		
		var idx = default(int);
		
		// Entries are separated by ';' and trimmed, and a case-insensitive "(prize)" prefix
		// switches the header. For example, "(prize)gold; *" gives the prize header, grants gold,
		// adds a credit and appends the choose-any-item note.
		string[] skuItems = CloudSave_UserSession.add_sku_items.Split(";"[0]);
		string msg = string.Empty;
		bool tournamentPrize = false;
		bool choiceItem = false;
		idx = 0;
		while(idx < skuItems.Length){
			bool prize = false;
			skuItems[idx] = skuItems[idx].Trim();
			if(skuItems[idx].StartsWith("(prize)", System.StringComparison.OrdinalIgnoreCase)){
				tournamentPrize = true;
				prize = true;
				skuItems[idx] = skuItems[idx].Substring("(prize)".Length);
			}
			
			msg += ("\n");
			
			if(skuItems[idx] == "*"){
				msg += (Trl.Get("tCloudAnyPremiumItemName"));
				choiceItem = true;
				
				AddFreeBonusItemFromOtherSource();
			}else if(skuItems[idx] == "test_all_scrolls_10"){
				if(TestingHelper.instance){
					TestingHelper.instance.AddAllScrollsAndPotions(10);
					msg += ("[TEST] 10x all scrolls and potions");
				}
			}else{
				AddSkuFromOtherSource(skuItems[idx]);
				msg += (Trl.Get("tName_"+skuItems[idx]));
			}
			
			idx++;
		}
		
		if(tournamentPrize){
			msg = Trl.Get("tInfoTournamentPrizeFromCloud") + msg;
		}else{
			msg = Trl.Get("tInfoRestoredSkuItemsFromCloud") + msg;
		}
		
		if(choiceItem){
			msg += "\n";
			msg += (Trl.Get("tCloudConsumeAnyPremiumItemMessage"));
		}
		
		// Clears the queued string locally and via MultiplayerWWW, so each entry is granted only
		// once.
		CloudSave_UserSession.add_sku_items = string.Empty;
		MultiplayerWWW.ResetAddSkuItems();
		
		MessageBox.Show(msg);
		
		checkingAddItemsFromCloud = false;
	}
	
	public virtual void OnGameConfigUpdated(){
		if(GameConfig.HaveConfigValue("ExchangeRateToman")){
			SoomlaIAPStore.exchangeRateToman = GameConfig.GetConfigValueAsInt("ExchangeRateToman");
		}
		if(GameConfig.HaveConfigValue("ExchangeRateEGB")){
			OnetNKIAPStore.exchangeRateEGB = GameConfig.GetConfigValueAsInt("ExchangeRateEGB");
		}
	}
	
	/// <summary>
	/// Returns an empty string when there is no shop, no listener, or a null price from the
	/// listener.
	/// </summary>
	public virtual string GetRealPriceInfo(string sku){
		if(Platform.noIAPshop){
			return string.Empty;
		}
		if(iapListener == null){
			return string.Empty;
		}
		string price = iapListener.GetRealPrice(sku);
		if(price == null){
			price = string.Empty;
		}
		return price;
	}
	
	/// <summary>
	/// On platforms without a shop, it marks the restore as done at once; without a listener, it
	/// does nothing.
	/// </summary>
	private void RestoreItems(){
		if(Platform.noIAPshop){
			restored = true;
			return;
		}
		if(iapListener == null){
			return;
		}
		if(IsManualRestore()){
			ShowRestoringPurchasesInfo();
		}
		iapListener.RestorePurchases();
	}
	
	/// <summary>
	/// For manual restore, hides the progress window and lets Update show the results on the next
	/// frame.
	/// </summary>
	public virtual void OnIAPRestoreFinished(){
		Log("IAP: OnIAPRestoreFinished");
		restored = true;
		if(IsManualRestore()){
			HideInfoWindow();
			showRestoredInfo = true;
		}
	}
	
	/// <summary>
	/// Adds the SKU once to each list; the remove-ads SKU turns ads off when it is new to either
	/// list.
	/// </summary>
	public virtual void OnIAPRestored(string sku){
		Log("IAP: OnIAPRestored: " + sku);
		
		var idx = default(int);
		idx = 0;
		while(idx < restorePurchasedItems.Count){
			if(restorePurchasedItems[idx] == sku){
				break;
			}
			idx++;
		}
		if(idx >= restorePurchasedItems.Count){
			restorePurchasedItems.Add(sku);
			
			if(sku == IAPSku.sku_hexheroes_remove_ads){
				AdsManager.SetRemovedAds();
			}
		}
		
		idx = 0;
		while(idx < currRestoreItems.Count){
			if(currRestoreItems[idx] == sku){
				break;
			}
			idx++;
		}
		if(idx >= currRestoreItems.Count){
			currRestoreItems.Add(sku);
			
			if(sku == IAPSku.sku_hexheroes_remove_ads){
				AdsManager.SetRemovedAds();
			}
		}
	}
	
	/// <summary>
	/// Clears the purchase state on both outcomes, so BuySku accepts the next request; a failure
	/// only hides the window.
	/// </summary>
	public virtual void OnIAPPurchaseResult(string sku, bool succeeded){
		Log("IAP: OnIAPPurchaseResult: " + sku + " succeeded: " + succeeded);
		
		if(succeeded){
			OnPurchasedItem(sku, true);
		}else{
			HideInfoWindow();
		}
		
		requestingPurchase = false;
		purchaseCallback = null;
	}
}
