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
public class PurchasesTests : WorldTest
{
    [Theory]
    [InlineData(AndroidPlatform.Google)]
    [InlineData(AndroidPlatform.Amazon)]
    public void RefusedPurchaseComesBackAsPurchaseError(AndroidPlatform platform)
    {
        var payments = StartPayments(platform);
        // A price can be read before any purchase is made, so the store of the chosen platform has
        // already started.
        Assert.Equal("$0.99", payments.GetProductPriceById("dozer_coins_1"));
        PurchaseErrorArgs error = null;
        payments.PurchaseError += (sender, e) => error = e;
        // A refusal must not also report success; the handler fails the test if it does.
        payments.PurchaseSucceeded += (sender, e) => Assert.Fail("paid");

        payments.PurchaseByKey("dozer_coins_1");
        // While a purchase is pending, the app must not quit on pause; the flag returns to true
        // once the store answers.
        Assert.False(ApplicationManager.Instance.CanQuitOnPause);
        Engine.Run(0.1f);

        Assert.Equal("dozer_coins_1", error.ProductId);
        Assert.True(ApplicationManager.Instance.CanQuitOnPause);
        Assert.Contains("SendEvent(Failed to purchase product purchase cancelled, 107)", Bridge.Events);
        // A refused purchase leaves PurchaseCount at its default of 0.
        Assert.Equal(0, PersistenceManager.GetInt("PurchaseCount", 0));
    }

    [Theory]
    [InlineData(AndroidPlatform.Google, "dozer_coins_1", 25)]
    [InlineData(AndroidPlatform.Amazon, "dozer_coins_1", 25)]
    [InlineData(AndroidPlatform.Google, "dozer_coins_4", 400)]
    [InlineData(AndroidPlatform.Google, "fruit_time_3", 3)]
    [InlineData(AndroidPlatform.Google, "regular_tier_3", 0)]
    public void PaidPurchaseByKeySucceedsWithItsCoins(AndroidPlatform platform, string key, int coins)
    {
        var payments = StartPayments(platform);
        AppStore.PaidForTests = true;
        PurchaseArgs paid = null;
        payments.PurchaseSucceeded += (sender, e) => paid = e;
        payments.PurchaseError += (sender, e) => Assert.Fail("refused");

        payments.PurchaseByKey(key);
        Engine.Run(0.1f);

        Assert.Equal(key, paid.ProductId);
        // The coins depend on the key: dozer_coins_4 gives 400, fruit_time_3 gives 3 and
        // regular_tier_3 gives 0.
        Assert.Equal(coins, paid.Coins);
        Assert.True(ApplicationManager.Instance.CanQuitOnPause);
        // Each paid purchase raises PurchaseCount by one, here from 0 to 1.
        Assert.Equal(1, PersistenceManager.GetInt("PurchaseCount", 0));
    }

    [Fact]
    public void UnreachableStoreStaysUninitializedAndReportsIt()
    {
        // Reachability is set before Launch, so the payment manager's initialization already sees
        // no network.
        Application.internetReachability = NetworkReachability.NotReachable;
        Launch();
        Engine.Run(1f);

        Assert.False(PaymentManager.Instance.IsInitialized);
        // An uninitialized manager returns an empty price instead of throwing.
        Assert.Equal(string.Empty, PaymentManager.Instance.GetProductPriceById("dozer_coins_1"));
        Assert.Contains("SendEvent(Error during payment manager initialization, 104)", Bridge.Events);
    }

    [Theory]
    [InlineData(PurchaseSource.SlotPurchase, "dozer_coins_1", "buy_coins_slot_purchase_day_1_count_5, 0.99")]
    [InlineData(PurchaseSource.Dozer, "dozer_coins_2", "buy_dozer_coins_purchase_day_1_count_5, 1.99")]
    [InlineData(PurchaseSource.Fruit, "fruit_time_3", "buy_fruit_time_purchase_day_1_count_5, 5.99")]
    [InlineData(PurchaseSource.LobbyPurchase, "regular_tier_2", "buy_coins_lobby_purchase_day_1_count_5, $1.99")]
    [InlineData(PurchaseSource.NoCoinsSplash, "special_tier_26", "buy_coins_no_coins_splash_purchase_day_1_count_5, $25.99")]
    [InlineData(PurchaseSource.Unknown, "coins_9", "buy_coins_late_cofirmation_purchase_day_1_count_5, Unknown product")]
    public void PaidPurchaseEventNamesSourceDayCountAndPrice(PurchaseSource source, string sku, string expected)
    {
        // Starting from 4, the paid purchase becomes count 5, and that count appears in the event
        // name.
        PersistenceManager.SetInt("PurchaseCount", 4);
        var payments = StartPayments(AndroidPlatform.Google);
        AppStore.PaidForTests = true;

        payments.Purchase(sku, source);
        Engine.Run(0.1f);

        // The event is named after the source, the day and the count, and carries the price text
        // as the store data has it. The tier SKUs have a dollar sign, dozer and fruit SKUs have
        // none, and the unknown coins_9 gives "Unknown product".
        Assert.Contains("SendAF_Event(" + expected + ")", Bridge.Events);
        Assert.Equal(5, PersistenceManager.GetInt("PurchaseCount", 0));
    }

    [Fact]
    public void ConnectOfferGivesTheSignInPrizeOnce()
    {
        StartGame();
        var facebook = FacebookManager.Instance;
        var coins = GameContext.GameLogic.Coins.Value;
        // The expected prize matches virtual_product_is = 3 in ConnectThroughOffer; with a max bet
        // of 100 it would be 300 coins.
        var prize = 3 * GameContext.GameLogic.Bet.MaxBet;

        // The first connect converts the offer (1) and pays the prize once.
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
        // Setting this before the start marks the user as having signed in before.
        PersistenceManager.SetInt("WasFacebookLoggedIn", 1);
        StartGame();
        var facebook = FacebookManager.Instance;
        var prizes = new List<long>();
        facebook.RequestFinished += prizes.Add;

        facebook.Connect("start", 1000);
        Engine.Run(0.2f);

        // RequestFinished fires exactly once, with a prize of 0.
        Assert.Equal(new long[] { 0 }, prizes);
        Assert.True(facebook.Connected);
    }

    [Fact]
    public void InviteGivesTheSignInPrizeAndOnePerFriendThenWaits20Minutes()
    {
        StartGame();
        var facebook = FacebookManager.Instance;
        var maxBet = GameContext.GameLogic.Bet.MaxBet;
        var prizes = new List<long>();
        facebook.RequestFinished += prizes.Add;

        // Invite shows the offer popup first; nothing is requested until Accept is clicked.
        facebook.Invite("start");
        Assert.Equal("FREE COINS", Label("InvitesOfferPopupTextLabel"));
        Click("InvitesOfferPopupAcceptButton");
        Engine.Run(0.2f);

        Assert.False(IsShown("InvitesOfferPopup"));
        Assert.Equal("1 FRIENDS INVITED", Label("InvitesConfirmationTextLabel"));
        // The prize is held back until the confirmation is dismissed.
        Assert.Empty(prizes);
        Click("InvitesConfirmationOkButton");
        // The prize reported is 20 plus 5 times the max bet; with a max bet of 100 that is 2500.
        Assert.Equal(new[] { 20 * maxBet + 5 * maxBet }, prizes);
        Assert.Contains("SendEvent(invite_start, 1)", Bridge.Events);

        // The friend invited within the last 20 minutes keeps the offer from showing.
        facebook.Invite("start");
        // One frame is enough for the blocked invite to report back.
        Engine.Frame();
        Assert.False(IsShown("InvitesOfferPopup"));
        // The second invite adds a prize of 0 to the list, after the first 25 × max bet.
        Assert.Equal(new[] { 25 * maxBet, 0 }, prizes);
    }

    [Fact]
    public void ClosedInviteOfferGivesNothing()
    {
        StartGame();
        var facebook = FacebookManager.Instance;
        var prizes = new List<long>();
        facebook.RequestFinished += prizes.Add;

        // The "dozer" source uses its own close button on the same popup.
        facebook.Invite("dozer");
        Click("InvitesOfferPopupDozerCloseButton");

        // Closing the offer still finishes the request, with a prize of 0, and does not sign in.
        Assert.Equal(new long[] { 0 }, prizes);
        Assert.False(facebook.Connected);
    }

    [Fact]
    public void ExcludeIdsKeepOnlyInvitesOfTheLast20MinutesAndSaveTheRest()
    {
        // The two saved invites lie on either side of the 20-minute window: one 25 minutes ago and
        // one 15 minutes ago.
        var saved = new List<FacebookWrapper.InviteData>
        {
            new FacebookWrapper.InviteData { id = "old", time = DateTime.Now.AddMinutes(-25) },
            new FacebookWrapper.InviteData { id = "recent", time = DateTime.Now.AddMinutes(-15) },
        };
        // The list is stored before the wrapper is created.
        PersistenceManager.SetString("FacebookInvitesData", new JSONSerializer().Serialize(saved));

        var wrapper = new FacebookWrapper();

        Assert.Equal(new[] { "recent" }, wrapper.GetExcludeIds());
        // Besides returning only the recent id, GetExcludeIds rewrites the stored list without the
        // old entry.
        var kept = new JSONSerializer().Deserialize<List<FacebookWrapper.InviteData>>(
            PersistenceManager.GetString("FacebookInvitesData", string.Empty));
        Assert.Equal(new[] { "recent" }, kept.Select(invite => invite.id));
    }

    [Fact]
    public void DebugMailHandsTheMessageAndTheLogToTheMailClient()
    {
        StartGame();
        var controller = Get<DebugMailController>("DebugMail");
        controller.Show();
        // The address and message are typed into the inputs before Send reads them.
        Find("MailInput").GetComponent<UIInput>().value = "dev@example.com";
        Find("MessageInput").GetComponent<UIInput>().value = "Reels stuck & no coins\n";
        // This marker proves that the log, and not only the message, ends up in the body.
        Logger.Log("marker line", "TEST");

        controller.Send();

        Assert.False(IsShown("DebugMailView"));
        // Send opens exactly one URL and hides the view.
        var url = Assert.Single(Engine.OpenedUrls);
        const string head = "mailto:dev@example.com?subject=Log&body=";
        Assert.StartsWith(head, url);
        // The body is percent-encoded, so it is decoded before checking that "&" and the newline
        // came through intact.
        var body = Uri.UnescapeDataString(url.Substring(head.Length));
        Assert.StartsWith("Reels stuck & no coins\n", body);
        Assert.Contains("[LOG] TEST: marker line", body);
    }

    /// <summary>
    /// The start with the store of that platform; the platform goes back to Google afterwards.
    /// </summary>
    private PaymentManager StartPayments(AndroidPlatform platform)
    {
        // The platform must be set before StartGame, so the payment manager starts with that
        // platform's store.
        Configuration.Instance.androidPlatform = platform;
        // Only tests that changed the platform have it reset in Dispose.
        restorePlatform = true;
        StartGame();
        return PaymentManager.Instance;
    }

    private bool restorePlatform;

    public override void Dispose()
    {
        // Cleared for every test, so a paid store never reaches the next one.
        AppStore.PaidForTests = false;
        if (restorePlatform)
            Configuration.Instance.androidPlatform = AndroidPlatform.Google;
        base.Dispose();
    }

    /// <summary>
    /// Clicks the connect button of a FacebookConnectAction (3 x max bet) and returns its conversion;
    /// the view is the test's own, as no offer of the configuration has the action.
    /// </summary>
    private static int ConnectThroughOffer()
    {
        // A bare popup whose child elements the action looks up by the ids given in its context.
        var popup = new GameObject { name = "ConnectOffer" };
        var button = Example.Scenes.Add<UIButton>(popup, "Button");
        // The id "Button" is the one the context names as ButtonId.
        button.gameObject.AddComponent<UIElement>().id = "Button";
        // The element with id "PrizeLabel" is the one the context names as LabelId; it gets a
        // UILabel for the action to write into.
        Example.Scenes.Add<UIElement>(popup, "PrizeLabel", "id", "PrizeLabel").gameObject.AddComponent<UILabel>();
        var data = new ActionData
        {
            name = "FacebookConnect",
            context = new Dictionary<string, object> { { "ButtonId", "Button" }, { "LabelId", "PrizeLabel" } },
        };
        // Passing true also collects inactive children.
        var action = new FacebookConnectAction(data, popup.GetComponentsInChildren<UIElement>(true),
            new ProductInfo { virtual_product_is = 3 });
        // The value stays −1 if Processed never fires within the run.
        var converted = -1;
        action.Processed += (sender, e) => converted = e.Converted;

        button.OnClick();
        Engine.Run(0.2f);
        // The action is disposed after use, so its handlers do not outlive the test.
        action.Dispose();
        return converted;
    }
}
