using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using com.unitybridge.android;
using Offers;
using UnityEngine;
using Xunit;

/// <summary>
/// Purchases through PaymentManager and the store stand-ins, Facebook connect and invite, the debug mail.
/// </summary>
public class PurchasesTests : WorldTest, IDisposable
{
    public PurchasesTests()
    {
        Bridge.Events.Clear();
        GameContext.GameLogic = new GameLogicWrapper();
        new GameObject { name = "ApplicationManager" }.AddComponent<ApplicationManager>();
    }

    public new void Dispose()
    {
        AppStore.PaidForTests = false;
        Configuration.Instance.androidPlatform = AndroidPlatform.Google;
        base.Dispose();
    }

    [Theory]
    [InlineData(AndroidPlatform.Google)]
    [InlineData(AndroidPlatform.Amazon)]
    public void RefusedPurchaseComesBackAsPurchaseError(AndroidPlatform platform)
    {
        var payments = StartPayments(platform);
        Assert.True(payments.IsInitialized);
        Assert.Equal("$0.99", payments.GetProductPriceById("dozer_coins_1"));
        PurchaseErrorArgs error = null;
        payments.PurchaseError += (sender, e) => error = e;
        payments.PurchaseSucceeded += (sender, e) => Assert.Fail("paid");

        payments.PurchaseByKey("dozer_coins_1");
        Assert.False(ApplicationManager.Instance.CanQuitOnPause);
        Engine.Run(0.1f);

        Assert.Equal("dozer_coins_1", error.ProductId);
        Assert.True(ApplicationManager.Instance.CanQuitOnPause);
        Assert.Contains("SendEvent(Failed to purchase product purchase cancelled, 107)", Bridge.Events);
        Assert.Equal(0, PersistenceManager.GetInt("PurchaseCount", 0));
    }

    [Theory]
    [InlineData(AndroidPlatform.Google)]
    [InlineData(AndroidPlatform.Amazon)]
    public void PaidPurchaseSucceedsWithItsCoins(AndroidPlatform platform)
    {
        var payments = StartPayments(platform);
        AppStore.PaidForTests = true;
        PurchaseArgs paid = null;
        payments.PurchaseSucceeded += (sender, e) => paid = e;
        payments.PurchaseError += (sender, e) => Assert.Fail("refused");

        payments.PurchaseByKey("dozer_coins_1");
        Engine.Run(0.1f);

        Assert.Equal("dozer_coins_1", paid.ProductId);
        Assert.Equal(25, paid.Coins);
        Assert.True(ApplicationManager.Instance.CanQuitOnPause);
        Assert.Equal(1, PersistenceManager.GetInt("PurchaseCount", 0));
        Assert.Contains("SendAF_Event(buy_coins_slot_purchase_day_1_count_1, 0.99)", Bridge.Events);
    }

    [Fact]
    public void UnreachableStoreStaysUninitializedAndReportsIt()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        var payments = StartPayments(AndroidPlatform.Google);

        Assert.False(payments.IsInitialized);
        Assert.Equal(string.Empty, payments.GetProductPriceById("dozer_coins_1"));
        Assert.Contains("SendEvent(Error during payment manager initialization, 104)", Bridge.Events);
    }

    [Theory]
    [InlineData("dozer_coins_2", 75)]
    [InlineData("dozer_coins_4", 400)]
    [InlineData("fruit_time_3", 3)]
    [InlineData("regular_tier_3", 0)]
    public void KeyBuysItsSkuForItsCoins(string key, int coins)
    {
        var payments = StartPayments(AndroidPlatform.Google);
        AppStore.PaidForTests = true;
        PurchaseArgs paid = null;
        payments.PurchaseSucceeded += (sender, e) => paid = e;

        payments.PurchaseByKey(key);
        Engine.Run(0.1f);

        Assert.Equal(key, paid.ProductId);
        Assert.Equal(coins, paid.Coins);
    }

    [Theory]
    [InlineData(PurchaseSource.Dozer, "dozer_coins_2", "buy_dozer_coins_purchase_day_1_count_5, 1.99")]
    [InlineData(PurchaseSource.Fruit, "fruit_time_3", "buy_fruit_time_purchase_day_1_count_5, 5.99")]
    [InlineData(PurchaseSource.LobbyPurchase, "regular_tier_2", "buy_coins_lobby_purchase_day_1_count_5, $1.99")]
    [InlineData(PurchaseSource.NoCoinsSplash, "special_tier_26", "buy_coins_no_coins_splash_purchase_day_1_count_5, $25.99")]
    [InlineData(PurchaseSource.Unknown, "coins_9", "buy_coins_late_cofirmation_purchase_day_1_count_5, Unknown product")]
    public void PaidPurchaseEventNamesSourceDayCountAndPrice(PurchaseSource source, string sku, string expected)
    {
        PersistenceManager.SetInt("PurchaseCount", 4);
        var payments = StartPayments(AndroidPlatform.Google);
        AppStore.PaidForTests = true;

        payments.Purchase(sku, source);
        Engine.Run(0.1f);

        Assert.Contains("SendAF_Event(" + expected + ")", Bridge.Events);
        Assert.Equal(5, PersistenceManager.GetInt("PurchaseCount", 0));
    }

    [Fact]
    public void ConnectOfferGivesTheSignInPrizeOnce()
    {
        var facebook = StartFacebook();
        var coins = GameContext.GameLogic.Coins.Value;
        var prize = 3 * GameContext.GameLogic.Bet.MaxBet;

        Assert.Equal(1, ConnectThroughOffer());
        Assert.Equal(coins + prize, GameContext.GameLogic.Coins.Value);
        Assert.True(facebook.Connected);
        Assert.Contains("SendEvent(connect_, 0)", Bridge.Events);

        // Signed in already: the next connect offer gives nothing.
        Assert.Equal(0, ConnectThroughOffer());
        Assert.Equal(coins + prize, GameContext.GameLogic.Coins.Value);
    }

    [Fact]
    public void ReturningUserSignsInWithoutPrize()
    {
        PersistenceManager.SetInt("WasFacebookLoggedIn", 1);
        var facebook = StartFacebook();
        var prizes = new List<long>();
        facebook.RequestFinished += prizes.Add;

        facebook.Connect("start", 1000);
        Engine.Run(0.2f);

        Assert.Equal(new long[] { 0 }, prizes);
        Assert.True(facebook.Connected);
    }

    [Fact]
    public void InviteGivesTheSignInPrizeAndOnePerFriendThenWaits20Minutes()
    {
        var facebook = StartFacebook();
        var popups = PopupsManager.Instance.facebookPopups;
        var maxBet = GameContext.GameLogic.Bet.MaxBet;
        var prizes = new List<long>();
        facebook.RequestFinished += prizes.Add;

        facebook.Invite("start");
        Engine.Frame();
        Assert.True(popups.invitesOfferPopup.IsShowing);
        Assert.Equal("FREE COINS", Child<UILabel>(popups.invitesOfferPopup, "Text").text);
        Child<UIButton>(popups.invitesOfferPopup, "Accept").OnClick();
        Engine.Run(0.2f);

        Assert.False(popups.invitesOfferPopup.IsShowing);
        Assert.True(popups.invitesConfirmationPopup.IsShowing);
        Assert.Equal("1 FRIENDS INVITED", Child<UILabel>(popups.invitesConfirmationPopup, "Text").text);
        Assert.Empty(prizes);
        Child<UIButton>(popups.invitesConfirmationPopup, "Ok").OnClick();
        Assert.Equal(new[] { 20 * maxBet + 5 * maxBet }, prizes);
        Assert.Contains("SendEvent(invite_start, 1)", Bridge.Events);

        // The friend invited within the last 20 minutes keeps the offer from showing.
        facebook.Invite("start");
        Engine.Frame();
        Assert.False(popups.invitesOfferPopup.IsShowing);
        Assert.Equal(new[] { 25 * maxBet, 0 }, prizes);
    }

    [Fact]
    public void ClosedInviteOfferGivesNothing()
    {
        var facebook = StartFacebook();
        var popups = PopupsManager.Instance.facebookPopups;
        var prizes = new List<long>();
        facebook.RequestFinished += prizes.Add;

        facebook.Invite("dozer");
        Engine.Frame();
        Child<UIButton>(popups.invitesOfferPopupDozer, "Close").OnClick();

        Assert.Equal(new long[] { 0 }, prizes);
        Assert.False(facebook.Connected);
    }

    [Fact]
    public void ExcludeIdsKeepOnlyInvitesOfTheLast20MinutesAndSaveTheRest()
    {
        var saved = new List<FacebookWrapper.InviteData>
        {
            new FacebookWrapper.InviteData { id = "old", time = DateTime.Now.AddMinutes(-25) },
            new FacebookWrapper.InviteData { id = "recent", time = DateTime.Now.AddMinutes(-15) },
        };
        PersistenceManager.SetString("FacebookInvitesData", new JSONSerializer().Serialize(saved));

        var wrapper = new FacebookWrapper();

        Assert.Equal(new[] { "recent" }, wrapper.GetExcludeIds());
        var kept = new JSONSerializer().Deserialize<List<FacebookWrapper.InviteData>>(
            PersistenceManager.GetString("FacebookInvitesData", string.Empty));
        Assert.Equal(new[] { "recent" }, kept.Select(invite => invite.id));
    }

    [Fact]
    public void DebugMailHandsTheMessageAndTheLogToTheMailClient()
    {
        var debug = new GameObject { name = "DebugMail" };
        var controller = debug.AddComponent<DebugMailController>();
        var view = new GameObject { name = "View" };
        var mail = debug.AddComponent<UIInput>();
        var message = new GameObject { name = "Message" }.AddComponent<UIInput>();
        Set(controller, "mail", mail);
        Set(controller, "message", message);
        Set(controller, "view", view);
        mail.value = "dev@example.com";
        message.value = "Reels stuck & no coins\n";
        Logger.Log("marker line", "TEST");

        controller.Send();

        Assert.False(view.activeSelf);
        var url = Assert.Single(Engine.OpenedUrls);
        const string head = "mailto:dev@example.com?subject=Log&body=";
        Assert.StartsWith(head, url);
        var body = Uri.UnescapeDataString(url.Substring(head.Length));
        Assert.StartsWith("Reels stuck & no coins\n", body);
        Assert.Contains("[LOG] TEST: marker line", body);
    }

    private static PaymentManager StartPayments(AndroidPlatform platform)
    {
        Configuration.Instance.androidPlatform = platform;
        var payments = new GameObject { name = "PaymentManager" }.AddComponent<PaymentManager>();
        Engine.Run(0.1f);
        return payments;
    }

    /// <summary>
    /// The first scene's part for Facebook: the popups and FacebookManager, started.
    /// </summary>
    private static FacebookManager StartFacebook()
    {
        var popups = new GameObject { name = "PopupsManager" }.AddComponent<PopupsManager>();
        popups.facebookPopups = new PopupsManager.FacebookPopups
        {
            invitesOfferPopup = OfferPopup("InvitesOfferPopup"),
            invitesOfferPopupDozer = OfferPopup("InvitesOfferPopupDozer"),
            invitesConfirmationPopup = Popup<PurchaseConfirmationPopup>("InvitesConfirmationPopup", "Ok"),
        };
        var facebook = new GameObject { name = "FacebookManager" }.AddComponent<FacebookManager>();
        Engine.Run(0.1f);
        return facebook;
    }

    private static OfferPopup OfferPopup(string name)
    {
        return Popup<OfferPopup>(name, "Accept", "Close");
    }

    private static T Popup<T>(string name, params string[] buttons) where T : Popup
    {
        var popup = new GameObject { name = name }.AddComponent<T>();
        Set(popup, "prizeLabel", Child<UILabel>(popup, "Prize", true));
        Set(popup, "textLabel", Child<UILabel>(popup, "Text", true));
        foreach (var button in buttons)
            Set(popup, button.ToLowerInvariant() + "Button", Child<UIButton>(popup, button, true));
        popup.gameObject.SetActive(false);
        return popup;
    }

    private static T Child<T>(Component parent, string name, bool create = false) where T : Component
    {
        if (create)
        {
            var go = new GameObject { name = name };
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }
        return parent.GetComponentsInChildren<T>(true).Single(c => c.gameObject.name == name);
    }

    /// <summary>
    /// Clicks the connect button of a FacebookConnectAction (3 x max bet) and returns its conversion.
    /// </summary>
    private static int ConnectThroughOffer()
    {
        var popup = new GameObject { name = "ConnectOffer" };
        var button = Child<UIButton>(popup.transform, "Button", true);
        var label = Child<UILabel>(popup.transform, "PrizeLabel", true);
        button.gameObject.AddComponent<UIElement>().id = "Button";
        label.gameObject.AddComponent<UIElement>().id = "PrizeLabel";
        var data = new ActionData
        {
            name = "FacebookConnect",
            context = new Dictionary<string, object> { { "ButtonId", "Button" }, { "LabelId", "PrizeLabel" } },
        };
        var action = new FacebookConnectAction(data, popup.GetComponentsInChildren<UIElement>(true),
            new ProductInfo { virtual_product_is = 3 });
        var converted = -1;
        action.Processed += (sender, e) => converted = e.Converted;

        button.OnClick();
        Engine.Run(0.2f);
        action.Dispose();
        return converted;
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}
