using System;
using StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The shop over the billing stand-in: every purchase is declined unless the test itself pays for it
// (StandInStore.SetPaid), and receipt validation refuses every receipt.
public class PurchaseTests : IDisposable
{
	IAPManager iap;
	GameObject window;
	TextMesh windowText;

	public PurchaseTests()
	{
		Fixture.NewStart();
		// Each test begins with a signed-out player and an empty store.
		Fixture.RemoveAdsUpgrade();
		Fixture.NewPlayer();
		Player.Init();
		GameConfig.ReloadLocalValues();
		Trl.SetLanguage("en");
		StandInStore.Reset();
		CloudSave_UserSession.SignOut();
	}

	public void Dispose()
	{
		// The platform flags are static. This puts back the state the tests begin in.
		Platform.winStandalone = true;
		Platform.cafeBazaar = Platform.amazon = Platform.iOS = false;
	}

	// The shop's objects: the IAPManager with its info window, and a buy button per sku.
	TextMesh[] BuildShop(params string[] skus)
	{
		TextMesh[] prices = new TextMesh[skus.Length];
		EngineHost.Build(() =>
		{
			GameObject.DontDestroyOnLoad(new GameObject("camera").AddComponent<MUI_Input>().gameObject);
			iap = new GameObject("iap").AddComponent<IAPManager>();   // a persistent object, as in the game
			GameObject.DontDestroyOnLoad(iap.gameObject);
			window = new GameObject("infoWindow");
			iap.infoWindow = window;
			iap.infoWindowText = windowText = new GameObject("text").AddComponent<TextMesh>();
			iap.infoWindowButtonClose = new GameObject("close");
			iap.infoWindowButtonClose.AddComponent<MUI_click_ShowObject>().objectToHide = window;
			windowText.transform.parent = iap.infoWindowButtonClose.transform.parent = window.transform;
			window.transform.parent = iap.transform;
			for (int i = 0; i < skus.Length; i++)
			{
				IAP_click_Purchase buy = new GameObject("buy_" + skus[i]).AddComponent<IAP_click_Purchase>();
				buy.sku = skus[i];
				buy.priceText = prices[i] = new GameObject("price").AddComponent<TextMesh>();
				prices[i].transform.parent = buy.transform;
			}
		});
		// Only the store's answer finishes initialisation, so the test waits for it.
		EngineHost.Step();   // IAPManager.Start starts the store
		Assert.True(EngineHost.RunUntil(() => iap.IsInitializationFinished(), 10));
		return prices;
	}

	void Buy(string sku)
	{
		GameObject.Find("buy_" + sku).SendMessage("Click");
		// A few steps give the store time to answer and the window time to react.
		EngineHost.Step(3);
	}

	[Fact]
	public void PriceLabelsShowTheStorePricesAfterInitialisation()
	{
		Platform.winStandalone = false;
		Platform.cafeBazaar = true;
		TextMesh[] prices = BuildShop(IAPSku.sku_hexheroes_gems_5, IAPSku.sku_hexheroes_remove_ads);
		Assert.Equal("$0.99", prices[0].text);
		Assert.Equal("$1.99", prices[1].text);
	}

	[Fact]
	public void OnlyAPaidPurchaseGivesItsContentAndOnlyWhereReceiptsAreNotValidated()
	{
		BuildShop(IAPSku.sku_hexheroes_gems_5, IAPSku.sku_hexheroes_remove_ads);
		int gems = Player.GetGems();
		Buy(IAPSku.sku_hexheroes_gems_5);
		Assert.Equal(gems, Player.GetGems());
		Assert.Equal("Purchasing 5 gems...", windowText.text);   // shown while the store answered, then closed
		Assert.False(window.activeSelf);

		// Paid this time, but this platform still refuses the receipt, so no gems are given.
		StandInStore.SetPaid(IAPSku.sku_hexheroes_gems_5);   // paid, but this platform's validation refuses the receipt
		Buy(IAPSku.sku_hexheroes_gems_5);
		Assert.Equal(gems, Player.GetGems());
		Assert.False(window.activeSelf);

		// The flag is set after BuildShop, so the platform check happens at purchase time.
		Platform.amazon = true;   // a store whose receipts the game does not validate
		Buy(IAPSku.sku_hexheroes_remove_ads);
		// Receipts are not checked here, yet an unpaid purchase still gives nothing.
		Assert.False(Player.HasRemovedAds());
		StandInStore.SetPaid(IAPSku.sku_hexheroes_gems_5);
		Buy(IAPSku.sku_hexheroes_gems_5);
		Assert.Equal(gems + 5, Player.GetGems());
		Assert.True(window.activeSelf);
		Assert.Equal("Thank you! You bought 5 gems.", windowText.text);
		StandInStore.SetPaid(IAPSku.sku_hexheroes_remove_ads);
		Buy(IAPSku.sku_hexheroes_remove_ads);
		Assert.True(Player.HasRemovedAds());
	}

	[Fact]
	public void TheConfigsFreeBonusItemComesOnceAfterAPurchase()
	{
		// The config names a bonus of 5 gems for a purchase.
		GameConfig.ApplyDownloadedConfigValues("IAPFreeBonusItem=1 hexheroes_gems_5");
		Platform.amazon = true;
		BuildShop(IAPSku.sku_hexheroes_remove_ads, IAPSku.sku_hexheroes_gems_15);
		int gems = Player.GetGems();
		StandInStore.SetPaid(IAPSku.sku_hexheroes_remove_ads);
		Buy(IAPSku.sku_hexheroes_remove_ads);
		Assert.Equal(gems, Player.GetGems());   // the bonus waits until the thank-you window is closed
		iap.infoWindowButtonClose.SendMessage("Click");
		EngineHost.Step();
		Assert.Equal(gems + 5, Player.GetGems());
		Assert.Equal("You received a free bonus: 5 gems!", windowText.text);

		iap.infoWindowButtonClose.SendMessage("Click");
		StandInStore.SetPaid(IAPSku.sku_hexheroes_gems_15);
		Buy(IAPSku.sku_hexheroes_gems_15);
		iap.infoWindowButtonClose.SendMessage("Click");
		EngineHost.Step(3);
		// The second purchase adds only its own 15 gems: 5 + 15 = 20, so the bonus came once.
		Assert.Equal(gems + 20, Player.GetGems());
	}

	[Fact]
	public void GiftsFromTheServerAreGrantedOnceShownAndClearedThere()
	{
		string url = MultiplayerWWW.serverUrl;
		using (GameServer server = new GameServer().Start())
		try
		{
			MultiplayerWWW.serverUrl = server.Url;
			CloudSave_UserSession.SignIn(7, 0);
			// The tournament prize: 5 gems and, as "*", the premium item of choice named in the
			// message.
			server.SetAddSkuItems(7, "(prize)hexheroes_gems_5;*");
			CloudSave_UserSession.add_sku_items = server.GetAddSkuItems(7);   // as the sign-in brings it
			EngineHost.RegisterScene("base_human", () => new GameObject("hud").AddComponent<UI_Ingame>());
			EngineHost.LoadScene("base_human");
			BuildShop(IAPSku.sku_hexheroes_remove_ads);
			int gems = Player.GetGems();

			Assert.True(Fixture.Until(() => MessageBox.IsShown()));
			Assert.Equal("Your tournament prize:\n5 gems\nA premium item of your choice\nChoose it in the shop.", MessageBox.GetText());
			Assert.Equal(gems + 5, Player.GetGems());
			// After the grant, the server's list for account 7 is cleared.
			Assert.True(Fixture.Until(() => server.GetAddSkuItems(7) == ""));

			Buy(IAPSku.sku_hexheroes_remove_ads);   // the item of choice: no payment asked
			Assert.True(Player.HasRemovedAds());
			MessageBox.Answer(true);
			// Loading the scene again shows no message and grants no gems, so the gift came only
			// once.
			EngineHost.LoadScene("base_human");
			EngineHost.RunSeconds(3f);
			Assert.False(MessageBox.IsShown());
			Assert.Equal(gems + 5, Player.GetGems());
		}
		finally
		{
			// serverUrl is static. The finally block puts it back for the other tests.
			MultiplayerWWW.serverUrl = url;
			CloudSave_UserSession.SignOut();
		}
	}

	[Fact]
	public void AManualRestoreEndsAndClosesTheRestoringWindow()
	{
		Platform.winStandalone = false;
		Platform.iOS = true;
		BuildShop();
		Assert.True(iap.CanShowManualRestoreButton());
		iap.gameObject.SendMessage("OnManualRestore");   // the restore button's message
		Assert.Equal("Restoring purchases...", windowText.text);   // shown until the store ended the restore
		// The window stays hidden until the store ends the restore, one step later.
		Assert.False(window.activeSelf);
		EngineHost.Step();
		Assert.True(window.activeSelf && iap.infoWindowButtonClose.activeSelf);
		Assert.Equal("There are no purchases to restore.", windowText.text);
		Assert.False(iap.CanShowManualRestoreButton());
	}
}
