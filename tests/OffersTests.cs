/*
 * Tests the offers system in two parts. The first part runs whole flows in the game scene: it
 * enters a location through OffersManager, clicks popup buttons, and checks the pause
 * (Time.timeScale), the current popup view and the rows counted through Scalar in the Offers,
 * Touches, Purchases and Sessions tables. The second part checks rules of OffersProvider,
 * Database, TimeOffer and OffersUtils one by one. Most of the rules tests feed the provider from
 * TestConfig, whose dictionaries and fixed JSON replace the shipped locations, offers, price flow
 * and locale. Billing.AppStore.PaidForTests is a static switch, so the test that sets it resets it
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Offers;
using UnityEngine;
using Xunit;

/// <summary>
/// The offers flow through OffersManager as the game joins it, and the rules of OffersProvider,
/// Database, TimeOffer and OffersUtils.
/// </summary>
public class OffersTests : WorldTest
{
    // ---- The flow, end to end ----

    [Fact]
    public void CloseEndsTheOfferAndRecordsTheShowAndTouches()
    {
        StartGame();
        var waitIcon = Get<Transform>("WaitIcon").gameObject;
        OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.SuccessfulPurchase);
        // Entering a location pauses the game and shows the wait icon while the popup loads.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(waitIcon.activeSelf);
        WaitFor(() => IsShown("CloseButton"));

        Click("CloseButton");
        WaitFor(() => Popup.view == null);
        Assert.Equal(1f, Time.timeScale);
        // Closing the only offer resumes time and hides the wait icon.
        Assert.False(waitIcon.activeSelf);
        // The show is recorded at location 12 with no user action and no conversion.
        Assert.Equal(1, Scalar("select count(*) as result from Offers where config_id = 'double_your_purchase' and location_id = 12 and user_action = 0 and converted = 0"));

        Spin();
        // The spin afterwards records one touch of type 15.
        Assert.Equal(1, Scalar("select count(*) as result from Touches where type_id = 15"));
    }

    [Fact]
    public void RefusedPurchaseIsRecordedAndTheNextOfferShows()
    {
        StartGame();
        // Unpause starts with a purchase offer, either of its two sequences.
        OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.Unpause);
        WaitFor(() => IsShown("Button"));
        var first = Popup.view;
        // With paid purchases off, pressing the offer's button is a refused purchase, and the flow
        // moves to another view.
        Click("Button");
        WaitFor(() => Popup.view != null && Popup.view != first);

        Assert.Equal(1, Scalar("select count(*) as result from Offers where location_id = 1 and user_action = 1 and converted = 0"));
        // One refusal sets the price flow expiration count to 1.
        Assert.Equal(1, PersistenceManager.GetInt("price_flow_expiration", 0));
        // The game stays paused because the next offer is open.
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void PaidPurchaseConfirmsThenEntersSuccessfulPurchase()
    {
        // The switch makes purchases succeed, and the finally block turns it off so other tests
        // still see refusals.
        Billing.AppStore.PaidForTests = true;
        try
        {
            StartGame();
            var coins = GameContext.GameLogic.Coins.Value;
            OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.Unpause);
            WaitFor(() => IsShown("Button"));
            Click("Button");
            WaitFor(() => IsShown("OkButton"));

            var prize = GameContext.GameLogic.Coins.Value - coins;
            Assert.True(prize > 0);
            // The prize label uses group separators, so 12000 reads "12,000".
            Assert.Equal(prize.ToString("0,0"), Label("PrizeLabel"));
            Assert.Equal(1, Scalar("select count(*) as result from Offers where location_id = 1 and user_action = 1 and converted = 1"));
            var flow = new JSONSerializer().Deserialize<PriceFlow>(PersistenceManager.GetString("price_flow_config", null));
            // After a purchase, the current tier is the previous tier plus the saved flow's up
            // step.
            Assert.Equal(OffersUtils.GetTierNum(PersistenceManager.GetString("price_flow_prev_step", null)) + flow.upStep,
                OffersUtils.GetTierNum(PersistenceManager.GetString("price_flow_curr_step", null)));

            Click("OkButton");
            // SuccessfulPurchase's offer: double your purchase.
            WaitFor(() => IsShown("RealProductWasLabel"));
            Click("CloseButton");
            WaitFor(() => Popup.view == null && Time.timeScale == 1f);
            Assert.Equal(1, Scalar("select count(*) as result from Offers where location_id = 12"));
        }
        finally
        {
            Billing.AppStore.PaidForTests = false;
        }
    }

    [Fact]
    public void WatchedRewardedVideoGrantsTheStakeAndConfirms()
    {
        StartGame();
        var coins = GameContext.GameLogic.Coins.Value;
        // The DoublerLost location carries the lost stake, which appears in the offer's title.
        OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.DoublerLost, 700);
        WaitFor(() => IsShown("Button"));
        Assert.Equal("Return 700 coins", Label("Title2Label"));

        Click("Button");
        WaitFor(() => IsShown("OkButton"));
        // Watching the video grants exactly the stake.
        Assert.Equal(coins + 700, GameContext.GameLogic.Coins.Value);
        Assert.Equal("700", Label("PrizeLabel"));

        Click("OkButton");
        WaitFor(() => Popup.view == null && Time.timeScale == 1f);
        // A type of 1 is the category type that the ad category gets in the scenario test below.
        Assert.Equal(1, Scalar("select count(*) as result from Offers where config_id = 'ad_rewardedvideo_return' and type = 1 and converted = 1"));
    }

    /// <summary>
    /// The buy coins button in purchases mode (bridge.json) opens the BuyCoins location, whose ad
    /// category comes first.
    /// </summary>
    [Fact]
    public void BuyCoinsButtonPlaysTheInterstitialThenTheAdOfferLaunchesTheSyncedGame()
    {
        StartGame();
        Assert.Equal(ApplicationManager.Mode.prch, ApplicationManager.Instance.CurrentMode);
        // A frame passes before the button's OnClick is called directly.
        Engine.Frame();
        Find("BuyCoinsButton").GetComponent<UIButton>().OnClick();
        Assert.Equal(0f, Time.timeScale);
        // Quitting on pause is blocked while the interstitial plays and allowed once its OkButton
        // shows.
        Assert.False(ApplicationManager.Instance.CanQuitOnPause);
        WaitFor(() => IsShown("OkButton"));
        Assert.True(ApplicationManager.Instance.CanQuitOnPause);
        // The interstitial's show is recorded at location 7 with no user action.
        Assert.Equal(1, Scalar("select count(*) as result from Offers where config_id = 'ad_interstitial' and location_id = 7 and user_action = 0"));
        Assert.NotNull(Find("AdTexture").GetComponent<UITexture>().mainTexture);

        Click("OkButton");
        WaitFor(() => Popup.view == null && Time.timeScale == 1f);
        // Confirming the ad offer leaves a LaunchSync() call in the bridge's event list.
        Assert.Contains("LaunchSync()", com.unitybridge.android.Bridge.Events);
        Assert.Equal(1, Scalar("select count(*) as result from Offers where config_id = 'default_ad_offer' and converted = 1"));
    }

    [Fact]
    public void TimedOfferCountsDownGoesToTheTrayReopensAndSurvivesARestart()
    {
        StartGame();
        var timer = Get<TimerView>("TimerIcon");

        // Either Unpause sequence holds an offer with a tray timer; close every offer in turn.
        OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.Unpause);
        // The clock is read from whichever offer in the sequence shows a ClockBlock.
        string clock = null;
        do
        {
            WaitFor(() => IsShown("CloseButton"));
            // A tenth of a second of game time lets the countdown label update before it is read.
            Engine.Run(0.1f);
            if (IsShown("ClockBlock"))
            {
                clock = Clock();
            }
            var view = Popup.view;
            Click("CloseButton");
            // After each close, either the game resumed or a different popup replaced the closed
            // one.
            WaitFor(() => Time.timeScale == 1f || (Popup.view != null && Popup.view != view));
        }
        while (Time.timeScale == 0f);
        Assert.NotNull(clock);
        Assert.True(timer.IsShown);
        var shown = Label("TimerLabel");
        // The timer follows the real clock, so the test sleeps past a full second before drawing a
        // frame.
        Thread.Sleep(1100);
        Engine.Frame();
        // Zero-padded clocks of equal length compare in time order; for example, "01:59" sorts
        // before "02:00".
        Assert.True(string.CompareOrdinal(Label("TimerLabel"), shown) < 0);
        // The running offer is saved under the TimeOffer key, which is what the restart later
        // reads.
        Assert.NotEqual(string.Empty, PersistenceManager.GetString("TimeOffer", string.Empty));

        Click("TimerButton");
        WaitFor(() => IsShown("ClockBlock"));
        // Reopened from the tray, the offer shows less time than when first seen.
        Assert.True(string.CompareOrdinal(Clock(), clock) < 0);
        Click("CloseButton");
        WaitFor(() => timer.IsShown);

        // A restart over the same saved data.
        var left = Label("TimerLabel");
        Restart();
        WaitFor(() => Get<TimerView>("TimerIcon").IsShown);
        // After the restart, the countdown continues from the saved data and never shows more time
        // than before.
        Assert.True(string.CompareOrdinal(Label("TimerLabel"), left) <= 0);
    }

    // ---- Rules: OffersProvider ----

    [Theory]
    [InlineData(false, "*", "spec1,spec2,adv")]
    [InlineData(true, "*", "def1,def2,adv")]
    [InlineData(false, "ru-ru", "def1,def2,adv")]
    public void ScenarioQueuesTheAllowedSpecialSequenceElseTheFirstAllowedDefault(bool touched, string specialLocale, string expected)
    {
        var config = new TestConfig();
        // Unpause has one scenario, monetization then ad. Monetization tries special_touch before
        // its default sequences, and the first default sequence is blocked by a condition that is
        // false.
        config.Locations["Unpause"] = "{scenarios:{s:[['monetization','ad']]},offersCategories:{" +
            "monetization:{special_touch:[['spec1','spec2']],default:[['blocked'],['def1','def2']]},ad:{default:[['adv']]}}}";
        // spec1 needs zero touches and a locale that is either "*" or the configured en-us, so a
        // touch or "ru-ru" makes the scenario fall back to def1 and def2.
        config.Offers["spec1"] = "{category:'special',locale:'" + specialLocale + "',conditions:[{query:'select count(*) as result from Touches',op:'=',value:0}]}";
        config.Offers["spec2"] = "{category:'special',conditions:[]}";
        config.Offers["blocked"] = "{category:'regular',conditions:[{query:'select 1 as result',op:'=',value:0}]}";
        config.Offers["def1"] = "{category:'regular',conditions:[]}";
        config.Offers["def2"] = "{category:'regular',conditions:[]}";
        config.Offers["adv"] = "{category:'special',conditions:[{query:'select 1 as result',op:'=',value:1}]}";
        var database = new Database();
        // The session is started first so a recorded touch belongs to session 1.
        database.RecordStartSession(1, 1);
        if (touched)
        {
            database.RecordTouch(1);
        }
        var provider = new OffersProvider(config, database);

        var queue = provider.GetLocationScenario(ScenarioLocation.Unpause).OffersQueue.ToList();

        Assert.Equal(expected, string.Join(",", queue.Select(o => o.Id)));
        Assert.Equal(touched || specialLocale != "*" ? "default" : "special_touch", queue[0].Category);
        // Monetization offers get category type 0 and ad offers get 1.
        Assert.Equal(new[] { 0, 0, 1 }, queue.Select(o => o.CategoryType));
        // MegaWin has no location entry, so its queue is empty.
        Assert.Empty(provider.GetLocationScenario(ScenarioLocation.MegaWin).OffersQueue);
    }

    [Fact]
    public void TiersOfPredefinedProductsAreLocalizedWithTheirBonus()
    {
        var provider = new OffersProvider(new TestConfig(), new Database());
        var item = Offer("{category:'regular',products:[{id:'tier_3',virt_bonus:10}]}");

        provider.SetOfferTiers(item);

        var product = Assert.Single(item.Products);
        Assert.Equal("regular_tier_4", product.real_product_is);
        // The 10 virtual bonus percent turns 40 into 44, reported as 110 percent.
        Assert.Equal(44, product.virtual_product_is);
        Assert.Equal(40, product.virtual_product_was);
        Assert.Equal("regular_tier_4", product.real_product_was);
        Assert.Equal(110, product.virtual_gain_percents);
        Assert.Equal(10, product.virtual_gain_more_percents);
    }

    [Fact]
    public void PriceFlowRisesOnAPurchaseAndFallsAfterExpiredRefusals()
    {
        var database = new Database();
        database.RecordStartSession(1, 1);
        var provider = new OffersProvider(new TestConfig(), database);
        // The flow starts at tier_4, one up for the en-us locale; special offers get its factor.
        var product = Tier(provider, "{category:'special',curr_step_virtual_override:2}");
        // The flow starts at tier_4 and is shifted to tier_5 for en-us.
        Assert.Equal("special_tier_5", product.real_product_is);
        Assert.Equal(150, product.virtual_product_is);
        Assert.Equal("regular_tier_16", product.real_product_was);
        Assert.Equal(300, product.virtual_gain_percents);

        Display(provider, product, ScenarioLocation.Unpause, 1);
        // The purchase raises the tier by the up step of 3, from 5 to 8.
        Assert.Equal("special_tier_8", Tier(provider, "{category:'special'}").real_product_is);

        // A purchase is remembered for the offers that discount the last one.
        var discount = Tier(provider, "{category:'special',prev_step_override:0.5,prev_step_virtual_override:2}");
        // The discount offer reads the purchase back: it was special_tier_5, and the tier shown
        // now is special_tier_3.
        Assert.Equal("special_tier_3", discount.real_product_is);
        Assert.Equal("special_tier_5", discount.real_product_was);
        Assert.Equal(300, discount.virtual_product_is);
        Assert.Equal(150, discount.virtual_product_was);

        Display(provider, product, ScenarioLocation.Unpause, 0);
        Display(provider, product, ScenarioLocation.Tray, 0);
        // The tier holds at 8 after one Unpause refusal and a Tray show.
        Assert.Equal("special_tier_8", Tier(provider, "{category:'special'}").real_product_is);
        Display(provider, product, ScenarioLocation.Unpause, 0);
        // It falls by the down step of 2 only after the second Unpause refusal.
        Assert.Equal("special_tier_6", Tier(provider, "{category:'special'}").real_product_is);
        // All four displays, the Tray one included, were recorded with type 0.
        Assert.Equal(4, Scalar("select count(*) as result from Offers where type = 0"));
    }

    [Fact]
    public void ABrokenOffersPoolLeavesNoOffersButThePriceFlows()
    {
        var provider = new OffersProvider(new TestConfig { Pool = "not json" }, new Database());

        // An unreadable pool does not set the error flag, and price tiers are still computed.
        Assert.False(provider.INIT_DATA_ERROR);
        Assert.Equal("special_tier_5", Tier(provider, "{category:'special',curr_step_virtual_override:2}").real_product_is);
    }

    // ---- Rules: Database ----

    [Theory]
    [InlineData("select 3 as result", ">", 2, true)]
    [InlineData("select 3 as result", "!=", 3, false)]
    [InlineData("select missing as result", "=", 0, false)]
    [InlineData("", "=", 0, false)]
    public void ConditionComparesTheQueryResult(string query, string op, int value, bool expected)
    {
        var database = new Database();
        var condition = new ConditionItem { query = query, op = op, value = value };

        // A missing column or an empty query makes the condition fail.
        Assert.Equal(expected, database.CheckOfferCondition(condition));
        // The list passes only when every condition passes.
        Assert.Equal(expected, database.IsQueriesListAllowed(new List<ConditionItem> { new ConditionItem { query = "select 1 as result", op = "=", value = 1 }, condition }));
        // An empty list is not allowed.
        Assert.False(database.IsQueriesListAllowed(new List<ConditionItem>()));
    }

    [Fact]
    public void DatabaseRecordsSessionsShowsPurchasesAndTouches()
    {
        var database = new Database();
        database.RecordStartSession(1, 1);
        database.RecordPurchase("regular_tier_7", 1);
        var offer = Offer("{category:'regular'}");
        // An id with quotes must be stored intact, as the query that matches it checks.
        offer.Id = "say \"hi\"";
        database.RecordOfferShow(offer, ScenarioLocation.Unpause, new ProductInfo { real_product_is = "regular_tier_7" }, 500, 1, 0);
        database.RecordPurchase("regular_tier_7", 0);
        // The second show is recorded with the advertisement type, so it is the only row that
        // history for that type returns.
        offer.CategoryType = OfferCategoryType.Advertisement;
        database.RecordOfferShow(offer, ScenarioLocation.Unpause, null, 500, 0, 0);
        database.RecordTouch(15);
        database.RecordEndSession();
        // A session of 1000 seconds: the next one counts its absence from this one's end.
        Scalar("update Sessions set started_at = started_at - 1000 returning 0 as result");
        // A new Database starts session 2 on launch day 2.
        new Database().RecordStartSession(2, 2);

        var history = database.GetOffersHistory(5, OfferCategoryType.Advertisement);
        Assert.True(history.Step());
        Assert.Equal(2, history.GetInteger("id"));
        Assert.False(history.Step());
        history.Release();
        // The database is closed before Scalar reads the tables.
        database.Close();

        // A purchase only counts after an offer was shown.
        Assert.Equal(1, Scalar("select count(*) as result from Purchases where offer_id = 1 and session_id = 1 and status = 0"));
        // The price tier comes from the trailing number of the product name, 7.
        Assert.Equal(1, Scalar("select count(*) as result from Offers where config_id = 'say \"hi\"' and price_tier = 7 and game_balance = 500 and location_id = 1"));
        Assert.Equal(1, Scalar("select count(*) as result from Touches where session_id = 1 and type_id = 15"));
        Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 1 and ended_at > 0 and passed_since_previous = 0"));
        // The absence is counted from session 1's end, which is recent, so it stays under 100
        // seconds instead of near 1000.
        Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 2 and launch_day = 2 and passed_since_previous between 0 and 100"));
    }

    // ---- Rules: TimeOffer, OffersUtils ----

    [Fact]
    public void TimeOfferCountsDownFromItsStartAndKeepsItThroughJson()
    {
        var offer = Offer("{category:'special',time:120,ui_data:{timerData:{supportTray:true}}}");
        var timeOffer = new TimeOffer(offer);
        // Before the timer starts, the full 120 seconds are left, shown as minutes and seconds by
        // default.
        Assert.Equal(120L, timeOffer.TimeLeft);
        Assert.Equal("02:00", timeOffer.TimeLeftString());
        Assert.Equal("00:02:00", timeOffer.TimeLeftString(FormatUtility.TimeFormat.HMS));

        timeOffer.StartTimer();
        var serializer = new JSONSerializer();
        var json = serializer.Serialize(timeOffer);
        // The JSON round trip keeps the started flag, the id "offer" and the tray support taken
        // from timerData.
        var read = serializer.Deserialize<TimeOffer>(json);
        Assert.True(read.Started);
        Assert.Equal("offer", read.Id);
        Assert.True(read.IsSupportTray);
        // Allowing 119 covers a second passing between start and reading.
        Assert.InRange(read.TimeLeft, 119L, 120L);

        var expired = JObject.Parse(json);
        expired["EndTime"] = DateTime.UtcNow.AddSeconds(-5);
        // An end time in the past yields 0 left, not a negative value.
        Assert.Equal(0L, serializer.Deserialize<TimeOffer>(expired.ToString()).TimeLeft);
    }

    [Theory]
    [InlineData("regular_tier_12", 12)]
    [InlineData("tier_x", 0)]
    [InlineData(null, -1)]
    public void TierNumIsTheLastNumberOfTheName(string tier, int expected)
    {
        // A name without a number gives 0, and null gives -1.
        Assert.Equal(expected, OffersUtils.GetTierNum(tier));
    }

    [Theory]
    [InlineData("<", 1, 2, true)]
    [InlineData(">", 1, 2, false)]
    [InlineData("<=", 2, 2, true)]
    [InlineData(">=", 1, 2, false)]
    [InlineData("=", 2, 2, true)]
    [InlineData("!=", 2, 2, false)]
    public void CompareAppliesTheOperator(string op, int left, int right, bool expected)
    {
        Assert.Equal(expected, OffersUtils.Compare(op, left, right));
        // An operator outside the six supported ones throws ArgumentException.
        Assert.Throws<ArgumentException>(() => OffersUtils.Compare("<>", left, right));
    }

    // ---- Helpers ----

    private static AnimatedPopup Popup
    {
        // The view is null whenever no offer popup is open.
        get { return Get<AnimatedPopup>("PopupTemplate"); }
    }

    /// <summary>
    /// The open timed offer's countdown (the first day offer has a label of its own).
    /// </summary>
    private static string Clock()
    {
        // Single fails the test if there is not exactly one countdown label.
        return Popup.view.GetComponentsInChildren<UILabel>(true).Single(l => l.gameObject.name == "TimerLabel" || l.gameObject.name == "Timer").text;
    }

    private static OfferItem Offer(string data)
    {
        // Every offer built here has the id "offer" and the Monetization category type, and the
        // given JSON becomes its data.
        return new OfferItem { Id = "offer", Category = "default", Sequence = "offer", CategoryType = OfferCategoryType.Monetization, Data = JsonConvert.DeserializeObject<OfferData>(data) };
    }

    private static ProductInfo Tier(OffersProvider provider, string data)
    {
        var item = Offer(data);
        provider.SetOfferTiers(item);
        // SetOfferTiers must produce exactly one product.
        return Assert.Single(item.Products);
    }

    private static void Display(OffersProvider provider, ProductInfo product, ScenarioLocation location, int converted)
    {
        // Records a show of a special offer at balance 1000; converted 1 is a purchase and 0 a
        // refusal.
        provider.OnOfferDisplay(Offer("{category:'special'}"), location, product, 1000, 1, converted);
    }

    /// <summary>
    /// A configuration of the test's own: one price flow (tier_4, expiration 2, down 2, up 3,
    /// special factor 1.5), the shipped tiers and the en-us locale one tier up.
    /// </summary>
    private sealed class TestConfig : IOffersConfigurationProvider
    {
        /// <summary>
        /// Keyed by location name, such as "Unpause", holding that location's JSON.
        /// </summary>
        public readonly Dictionary<string, string> Locations = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Offers = new Dictionary<string, string>();
        /// <summary>
        /// When set, Pool replaces the pool built from the offer ids.
        /// </summary>
        public string Pool;

        public string GetOD_LC(string location)
        {
            string value;
            // An unknown location gives an empty string, which leaves its scenario without offers.
            return Locations.TryGetValue(location, out value) ? value : string.Empty;
        }

        public string GetOffersPool()
        {
            // By default the pool is a JSON array of the configured offer ids.
            return Pool ?? JsonConvert.SerializeObject(Offers.Keys);
        }

        public string GetOfferData(string offerId)
        {
            // An id missing from the dictionary throws KeyNotFoundException.
            return Offers[offerId];
        }

        public string GetPriceFlows()
        {
            // The single flow "only": start tier_4, expiration 2, down 2, up 3, special factor
            // 1.5.
            return "{flows:{only:{firstOffer:'tier_4',expiration:2,downStep:2,specialFactor:1.5,upStep:3}}}";
        }

        public string GetTiersConfig()
        {
            // Tiers come from the static provider, so product naming matches the shipped
            // configuration.
            return new StaticOffersConfigurationProvider().GetTiersConfig();
        }

        public string GetPriceLocalizations()
        {
            return "{localizations:{'en-us':1,'ru-ru':-1}}";
        }

        public string GetLocale()
        {
            // The locale is en-us, so the +1 shift applies and offers limited to ru-ru are
            // skipped.
            return "en-us";
        }
    }
}
