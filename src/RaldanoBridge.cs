/*
 * Wraps static calls into one Android Java class and drives the preload of sync game info. In the
 * editor the bridge calls do nothing: void calls are skipped, string calls return empty and bool
 * calls return true. Start reads the persisted bet-ad threshold and starts a coroutine that polls
 * IsComponentReady once per second before it calls PreloadSync. PreloadSync asks the native side
 * to preload, then LoadSyncInfo polls IsSyncReady, fetches the info string and turns it into
 * CurrentSyncInfo. A level-load event and an app resume can each restart the preload, gated by
 * preloadStarted and needToPreloadAfterUnpause. The class also supplies offer, tier and scenario
 * configuration strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaldanoBridge : BaseGenericSingleton<RaldanoBridge>, IOffersConfigurationProvider
{
    /// <summary>
    /// Raised by OnAssetCached once OnAssetLoaded has turned a JSON payload into CacheAssetData.
    /// </summary>
    public event Action<CacheAssetData> AssetCached;

    /// <summary>
    /// Field names match the JSON keys read in OnAssetLoaded. When asset_success is false, HasError
    /// is set to true and asset_reason becomes the Error text.
    /// </summary>
    public class CacheAssetNativeData
    {
        public string asset_name;
        public string asset_reason;
        public bool asset_success;
        public string asset_url;
    }

    public string defaultGameName;
    public Texture2D defaultTexture;
    public Texture2D defaultSplash;
    public GoogleAnalyticsV3 googleAnalyticsV3;
    /// <summary>
    /// Backing field, reset to null by ClearCurrentSync between preloads. LastSyncInfo is not reset
    /// with it.
    /// </summary>
    private SyncGameInfo currentSyncInfo;

    /// <summary>
    /// Changes only when a non-null value is assigned to CurrentSyncInfo, so it still refers to the
    /// last loaded info after ClearCurrentSync nulls the current one.
    /// </summary>
    public SyncGameInfo LastSyncInfo { get; private set; }

    private SyncGameInfo CurrentSyncInfo
    {
        get { return currentSyncInfo; }
        set
        {
            currentSyncInfo = value;

            // A null assignment is skipped here so that clearing the current info keeps
            // LastSyncInfo.
            if (value != null)
            {
                LastSyncInfo = value;
            }
        }
    }

    /// <summary>
    /// Set once in Start from the native IsNotificationSync flag.
    /// </summary>
    public bool IsNeedToShowAdAfterStart { get; private set; }

    /// <summary>
    /// True while a preload is pending. PreloadSync and LaunchSync(true) set it. LoadSyncInfo
    /// clears it once sync is ready, and OnApplicationPause clears it on resume.
    /// </summary>
    private bool needToPreloadAfterUnpause;
    /// <summary>
    /// Stops the init coroutine and the LevelLoaded handler from starting a second preload. Only
    /// LaunchSync resets it to false.
    /// </summary>
    private bool preloadStarted;
    /// <summary>
    /// Bet-ad threshold: the ad becomes due once the player passes this level, or reaches this
    /// level with at least nextLevelProgressBetAd progress. Both values are persisted.
    /// </summary>
    private int nextLevelBetAd;
    private float nextLevelProgressBetAd;

    #region unity_internals

    /// <summary>
    /// Acts on resume only, and only if a preload was pending. It restarts the preload just when
    /// the native side is not yet sync-ready. If components are not ready, PreloadSync does nothing
    /// and leaves the flag false.
    /// </summary>
    protected void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && needToPreloadAfterUnpause)
        {
            needToPreloadAfterUnpause = false;
            if (!IsSyncReady())
            {
                PreloadSync();
            }
        }
    }

    /// <summary>
    /// Subscribes first so that a level load can trigger the preload. ReadBetAdParams runs before
    /// any bet-ad check. The init coroutine is started last.
    /// </summary>
    protected void Start()
    {
        ScenesManager.Instance.LevelLoaded += ScenesManager_LevelLoaded;
        ReadBetAdParams();
        IsNeedToShowAdAfterStart = IsNotificationSync();
        StartCoroutine(InitializeAndStartPreload());
    }

    #endregion

    /// <summary>
    /// Maps to the native IsLightMode query. In the editor it returns true, because CallStaticBool
    /// returns true there.
    /// </summary>
    public static bool IsTestMode()
    {
        return CallStaticBool("IsLightMode");
    }

    public static string GetAdditionalConfig()
    {
        return CallStaticString("GetAdditionalConfig");
    }

    public string GetLocale()
    {
        return CallStaticString("GetLocale");
    }

    /// <summary>
    /// converted is widened to long, so the native method receives a long argument, not an int.
    /// </summary>
    public static void SendOfferEvent(string category, string gavent, string action, int converted)
    {
        CallStatic("SendOfferEvent", true, category, gavent, action, (long)converted);
    }

    /// <summary>
    /// Returns a fixed string with no native call. Each entry point lists scenarios, which name
    /// offer categories. offersCategories maps each category to named variants, and each variant is
    /// a list of offer id groups.
    /// </summary>
    public string GetScenariosConfig()
    {
        string res = "{entryPoints:{Applauch : {\"scenarios\":{\"app_launch_mnt\":[[\"monetization\"]]},\"offersCategories\":{\"monetization\":{\"override\":[[\"first_day_offer\"]],\"fdo_vs_50\":[[\"first_day_offer\"],[\"first_day_offer\"]],\"default\":[[\"first_day_offer\"]]},\"ad\":{\"default\":[[\"default_ad_offer\"]]},\"social\":{\"default\":[[]]}}},Unpause : {\"scenarios\":{\"unpause_ad_vs_mnt\":[[\"monetization\"],[\"ad\"]]},\"offersCategories\":{\"monetization\":{\"even_more_exp\":[[\"even_more_coins\"],[\"extra_coins_prince\"],[\"extra_coins_wizard\"],[\"extra_coins_zeus\"]],\"lto_vs_even_more\":[[\"buy_coins\",\"extra_coins_lakshmi\",\"buy_coins_christmas\",\"extra_coins_wizard\"],[\"buy_coins\",\"extra_coins_zeus\",\"buy_coins_christmas\",\"extra_coins_maya\",\"extra_coins_rome\"]],\"default\":[[\"first_day_offer\",\"extra_coins_asgard\"],[\"extra_coins_maya\",\"buy_coins\"]]},\"ad\":{\"default\":[[\"default_ad_offer\"]]},\"social\":{\"default\":[[]]}}},UltraWin : {\"scenarios\":{\"ultra_win_default\":[[\"monetization\"]]},\"offersCategories\":{\"monetization\":{\"even_more_vs_prince\":[[\"even_more_coins\"],[\"extra_coins_prince\"]],\"default\":[[\"extra_coins_asgard\"]]},\"ad\":{\"default\":[[]]},\"social\":{\"default\":[[]]}}},ReturnToLobby : {\"scenarios\":{\"return_to_lobby_ad_vs_m\":[[\"ad\"]]},\"offersCategories\":{\"monetization\":{\"fdo_vs_50\":[[\"first_day_offer\",\"even_more_coins\"],[\"extra_coins_prince\",\"even_more_coins\",\"buy_coins\"]],\"different_graphics_experiment\":[[\"extra_coins_wizard\"],[\"extra_coins_zeus\"],[\"extra_coins_prince\"],[\"extra_coins_lakshmi\"],[\"extra_coins_maya\"],[\"extra_coins_rome\"],[\"extra_coins_asgard\"]],\"default\":[[\"extra_coins_maya\"]]},\"ad\":{\"default\":[[\"default_ad_offer\"]]},\"social\":{\"default\":[[]]}}},OutOfCoinsSpin : {\"scenarios\":{\"out_of_coins_default_scenario\":[[\"monetization\"]]},\"offersCategories\":{\"monetization\":{\"fdo_vs_50\":[[\"extra_coins_prince\",\"buy_coins\"],[\"buy_coins\",\"extra_coins_prince\"],[\"extra_coins_prince\",\"buy_coins_christmas\"],[\"buy_coins_christmas\",\"extra_coins_prince\"]],\"default\":[[\"extra_coins_maya\"]]},\"ad\":{\"default\":[[]]},\"social\":{\"default\":[[]]}}},LevelUnlocked : {\"scenarios\":{\"level_unlocked_experiment_scenario\":[[\"monetization\"],[\"ad\"]]},\"offersCategories\":{\"monetization\":{\"fdo_vs_50\":[[\"extra_coins_wizard\"],[\"extra_coins_prince\"],[\"extra_coins_lakshmi\"]],\"default\":[[\"extra_coins_maya\"]]},\"ad\":{\"default\":[[\"default_ad_offer\"]]},\"social\":{\"default\":[[]]}}} ,MegaWin : {\"scenarios\":{\"mega_win_default_scenario\":[[\"monetization\"]]},\"offersCategories\":{\"monetization\":{\"even_more_vs_asgard\":[[\"even_more_coins\"],[\"extra_coins_asgard\"]],\"default\":[[\"extra_coins_maya\"]]},\"ad\":{\"default\":[[]]},\"social\":{\"default\":[[]]}}},BuyCoins : {\"scenarios\":{\"scenarios_test_no_1\":[[\"monetization\",\"ad\"]]},\"offersCategories\":{\"monetization\":{\"lto_vs_50\":[[\"first_day_offer\",\"extra_coins_zeus\",\"buy_coins_christmas\",\"extra_coins_maya\",\"extra_coins_rome\"]],\"default\":[[\"first_day_offer\",\"extra_coins_asgard\"]]},\"ad\":{\"default\":[[\"default_ad_offer\"]]},\"social\":{\"default\":[[]]}}},GiftCoins : {\"scenarios\":{\"scenarios_test_no_1\":[[\"ad\"]]},\"offersCategories\":{\"monetization\":{\"lto_vs_50\":[[\"buy_coins\",\"extra_coins_zeus\",\"buy_coins_christmas\",\"extra_coins_maya\",\"extra_coins_rome\"]],\"default\":[[\"first_day_offer\",\"extra_coins_asgard\"],[\"extra_coins_maya\",\"buy_coins\"]]},\"ad\":{\"default\":[[\"ad_rewardedvideo_multiplier\"]]},\"social\":{\"default\":[[]]}}},DoublerLost : {\"scenarios\":{\"scenarios_test_no_1\":[[\"ad\"]]},\"offersCategories\":{\"monetization\":{\"lto_vs_50\":[[\"buy_coins\",\"extra_coins_zeus\",\"buy_coins_christmas\",\"extra_coins_maya\",\"extra_coins_rome\"]],\"default\":[[\"first_day_offer\",\"extra_coins_asgard\"],[\"extra_coins_maya\",\"buy_coins\"]]},\"ad\":{\"default\":[[\"ad_rewardedvideo_return\"]]},\"social\":{\"default\":[[]]}}},QuitApplication : {\"scenarios\":{\"scenarios_test_no_1\":[[\"ad\"]]},\"offersCategories\":{\"monetization\":{\"lto_vs_50\":[[\"buy_coins\",\"extra_coins_zeus\",\"buy_coins_christmas\",\"extra_coins_maya\",\"extra_coins_rome\"]],\"default\":[[\"first_day_offer\",\"extra_coins_asgard\"],[\"extra_coins_maya\",\"buy_coins\"]]},\"ad\":{\"default\":[[\"ad_rewardedvideo_reward\"]]},\"social\":{\"default\":[[]]}}},AlmostOutOfCoins : {\"scenarios\":{\"scenarios_test_no_1\":[[\"monetization\"]]},\"offersCategories\":{\"monetization\":{\"default\":[[\"extra_coins_wizard\"]]},\"ad\":{\"default\":[[]]},\"social\":{\"default\":[[]]}}},SuccessfulPurchase : {\"scenarios\":{\"on_purchase_default\":[[\"monetization\"]]},\"offersCategories\":{\"monetization\":{\"default\":[[\"double_your_purchase\"]]},\"ad\":{\"default\":[[]]},\"social\":{\"default\":[[]]}}},}   }";
        return res;
    }

    /// <summary>
    /// Fetches one offer's data from the native side. The result is empty in the editor or when the
    /// call throws.
    /// </summary>
    public string GetOfferData(string offerId)
    {
        string result = string.Empty;
        result = CallStaticString("GetOD_OITM", offerId);
        return result;
    }

    public string GetOD_LC(string location)
    {
        string result = string.Empty;
        result = CallStaticString("GetOD_LC", location);
        return result;
    }

    /// <summary>
    /// The result comes from the native GetOD_PLC call. It is an empty string in the editor or when
    /// the call throws.
    /// </summary>
    public string GetPriceLocalizations()
    {
        string result = "{  localizations : {           'ru-ru' : -1 ,           'en-au' : 1 ,           'en-us' : 1                }}";
        result = CallStaticString("GetOD_PLC");
        return result;
    }

    /// <summary>
    /// The result comes from the native GetOD_PFC call, or is empty in the editor or on failure.
    /// </summary>
    public string GetPriceFlows()
    {
        string result =
            "{  flows : {           high_entry : {                           firstOffer : 'tier_4',                           expiration : 3 ,                           downStep : 2 ,                           specialFactor : 1.5 ,                           upStep  : 3                        },            low_entry : {                           firstOffer : 'tier_8',                           expiration : 2 ,                           downStep : 2 ,                           specialFactor : 1.1 ,                           upStep  : 2                        }            }}";
        result = CallStaticString("GetOD_PFC");
        return result;
    }

    /// <summary>
    /// Builds one JSON document by joining fixed fragments with the UI data from
    /// DebugOffersProvider for each offer. Each returned fragment is spliced in as a raw JSON
    /// value, so any provider output that is not a valid value breaks the whole document. Each item
    /// carries a category, conditions given as a query, an operator and an expected value, and
    /// wildcard locale or country fields.
    /// </summary>
    public string GetOffersConfig()
    {
        string result =
            "{\"items\" : { \"default_ad_offer\" : {\"category\" : \"special\"  , \"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"ui_data\":" +
            DebugOffersProvider.GetAdOffer() +
            ",\"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"ad_rewardedvideo_return\" : {\"category\" : \"special\", \"ad_data\":{\"adProviders\": [\"AppLovin\",\"Chartboost\"],\"adType\": \"RewardedVideo\"}, \"ui_data\":" +
            DebugOffersProvider.GetAdVideoReturn() +
            ",\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1}] ,\"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"ad_rewardedvideo_multiplier\" : {\"category\" : \"special\", \"ad_data\":{\"adProviders\": [\"AppLovin\"],\"adType\": \"RewardedVideo\"}, \"ui_data\":" +
            DebugOffersProvider.GetAdVideoWithMultiplier() +
            ",\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1}] ,\"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"ad_rewardedvideo_reward\" : {\"category\" : \"special\", \"ad_data\":{\"adProviders\": [\"AppLovin\"],\"adType\": \"RewardedVideo\"}, \"ui_data\":" +
            DebugOffersProvider.GetAdVideoWithReward() +
            ",\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1}] ,\"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"ad_interstitial\" : {\"category\" : \"special\", \"ad_data\":{\"adProviders\": [\"AppLovin\"],\"adType\": \"Interstitial\"}, \"ui_data\":" +
            DebugOffersProvider.GetAdInterstitial() +
            ",\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1}] ,\"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"buy_coins\" : {\"category\" : \"regular\",  \"products\" : [ { \"id\" : \"tier_3\"  ,  \"virt_bonus\"  : \"10\" } , { \"id\" :\"tier_6\"  ,  \"virt_bonus\"  : \"20\" } , { \"id\" :\"tier_9\"  ,  \"virt_bonus\"  : \"30\" } ,{ \"id\" :\"tier_12\"  ,  \"virt_bonus\"  : \"40\" } ,{ \"id\" :\"tier_16\"  ,  \"virt_bonus\"  : \"50\" } ,{ \"id\" :\"tier_20\"  ,  \"virt_bonus\"  : \"100\" } ] ,\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1}] , \"ui_data\":" +
            DebugOffersProvider.GetBuyCoinsOffer() +
            ",\"locale\" : \"*\"} , " +
            "\"first_day_offer\" : {\"category\" : \"special\"  , \"time\" : \"10\" , \"ui_data\":" +
            DebugOffersProvider.GetFirstDayOffer() +
            ",  \"curr_step_virtual_override\"  : \"4\",\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\": 1}] ,  \"locale\" : \"*\" , \"country\"  : \"*\"  } , " +
            "\"extra_coins_prince\" : {\"category\" : \"special\"  , \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferPrince() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"extra_coins_lakshmi\" : {\"category\" : \"special\" , \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferLakshmi() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"extra_coins_wizard\" : {\"category\" : \"special\"  , \"time\" : \"500\", \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferWizard() +
            ", \"curr_step_virtual_override\"  : \"2\"  ,\"conditions\": [{\"query\":\"select 1 as result\",\"op\": \"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"extra_coins_zeus\" : {\"category\" : \"special\" , \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferZeus() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"extra_coins_maya\" : {\"category\" : \"special\", \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferMaya() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"extra_coins_rome\" : {\"category\" : \"special\" , \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferRome() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"extra_coins_asgard\" : {\"category\" : \"special\" , \"ui_data\":" +
            DebugOffersProvider.GetExtraOfferAsgard() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"double_your_purchase\" : {\"category\" : \"special\" , \"time\" : \"500\" , \"ui_data\":" +
            DebugOffersProvider.GetDoubleYourPurchaseOffer() +
            ", \"prev_step_override\" : \"0.5\" , \"prev_step_virtual_override\" :\"2\" , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  }, " +
            "\"even_more_coins\" : {\"category\" : \"special\" , \"time\" : \"500\" , \"ui_data\":" +
            DebugOffersProvider.GetEvenMoreCoins() +
            ", \"curr_step_virtual_override\"  : \"2\"  , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\" , \"country\"  : \"*\"  } ," +
            "\"buy_coins_christmas\" : {\"category\" : \"special\", \"curr_step_virtual_override\"  : \"1.5\" , \"ui_data\":" +
            DebugOffersProvider.GetBuyCoinsOffer() +
            " , \"products\" : [ { \"id\" : \"tier_3\"  ,  \"virt_bonus\"  : \"10\" } , { \"id\" :\"tier_6\"  ,  \"virt_bonus\"  : \"20\" } , { \"id\" :\"tier_9\"  ,  \"virt_bonus\"  : \"30\" } ,{ \"id\" :\"tier_12\"  ,  \"virt_bonus\"  : \"40\" } ,{ \"id\" :\"tier_16\"  ,  \"virt_bonus\"  : \"50\" } ,{ \"id\" :\"tier_20\"  ,  \"virt_bonus\"  : \"100\" }  ] , \"conditions\": [{\"query\":\"select count (*) as result from Purchases\",\"op\": \"=\",\"value\": 0},{\"query\":\"select launch_day as result from Sessions order by id desc limit 1\",\"op\":\"=\",\"value\":1}] , \"locale\" : \"*\"}  }}";

        return result;
    }

    /// <summary>
    /// The result comes from the native GetOD_TC call. It is empty in the editor or on failure.
    /// </summary>
    public string GetTiersConfig()
    {
        string result =
            "{ items : { tier_1 :  10 ,tier_2 :  20 ,tier_3 :  30 ,tier_4 :  40 ,tier_5 :  50 ,tier_6 :  60 ,tier_7 :  70 ,tier_8 :  80 ,tier_9 :  85 ,tier_10 : 90 ,tier_11 : 100, tier_12 : 110, tier_13 : 120, tier_14 : 130, tier_15 : 140, tier_16 : 150, tier_17 : 160, tier_18 : 170, tier_19 : 180, tier_20 : 190, tier_21 : 200, tier_22 : 210, tier_23 : 220, tier_24 : 230, tier_25 : 240, tier_26 : 250  } }";

        result = CallStaticString("GetOD_TC");
        return result;
    }

    public string GetOffersPool()
    {
        string result = string.Empty;
        result = CallStaticString("GetOD_OPLC");
        return result;
    }

    /// <summary>
    /// True in the editor, like every CallStaticBool query.
    /// </summary>
    public bool IsSlotMode()
    {
        return CallStaticBool("Is_SlotMode");
    }


    public string GetGhcnf()
    {
        return CallStaticString("GetGHCNF");
    }

    /// <summary>
    /// Sends the data to the native side. Failures are logged and reported as an event.
    /// </summary>
    public void PushGhcnf(string data)
    {
        CallStatic("PushGHCNF", true, data);
    }

    /// <summary>
    /// Used by IsComponentReady only when the configured game type is Hybrid.
    /// </summary>
    public static bool IsHybridConfigurationReady()
    {
        bool result = CallStaticBool("IsHCNF_Ready");
        return result;
    }

    /// <summary>
    /// The event is sent before the launch call. For example, pckg "a.b" gives the event name
    /// "hybrid_app_cold_start_a.b".
    /// </summary>
    public void LaunchPckg(string pckg)
    {
        SendEventFormat("hybrid_app_cold_start_{0}", pckg);
        CallStatic("LaunchPckg", true, pckg);
    }

    /// <summary>
    /// Native lookup of the local URL for a cached asset. It is an empty string in the editor or on
    /// failure.
    /// </summary>
    public string GetAssetLocalUrl(string assetName)
    {
        string result = CallStaticString("GetAsset_URL", assetName);
        return result;
    }


    /// <summary>
    /// Only issues the native request and returns nothing. OnAssetLoaded handles a JSON payload
    /// shaped like CacheAssetNativeData and raises AssetCached.
    /// </summary>
    public void CacheAsset(string assetName, string assetUrl)
    {
        CallStatic("CacheAsset", true, assetName, assetUrl);
    }

    /// <summary>
    /// Deserializes the JSON string, copies its fields into CacheAssetData with HasError inverted
    /// from asset_success, and raises AssetCached.
    /// </summary>
    public void OnAssetLoaded(string item)
    {
        IDataSerializer serializer = new JSONSerializer();
        CacheAssetNativeData nativeData = serializer.Deserialize<CacheAssetNativeData>(item);
        CacheAssetData data = new CacheAssetData
        {
            AssetName = nativeData.asset_name,
            LocalUrl = nativeData.asset_url,
            Error = nativeData.asset_reason,
            HasError = !nativeData.asset_success
        };

        OnAssetCached(data);
    }


    public string GetHybridUnorderedSecretPortals(string packageName)
    {
        string result = CallStaticString("GetUnorderedSync", packageName);
        return result;
    }

    public string GetHybridSecretPortal(string packageName)
    {
        string result = CallStaticString("GetSyncSlot", packageName);
        return result;
    }

    /// <summary>
    /// True in the editor, like every CallStaticBool query.
    /// </summary>
    public bool IsSyncSlotAvailable()
    {
        bool result = CallStaticBool("IsSyncSlotAvailable");
        return result;
    }

    public string GetHybridConfiguration()
    {
        string result = CallStaticString("GetHCNF");
        return result;
    }

    /// <summary>
    /// Compares the player's level and progress with the stored threshold. With nextLevelBetAd 3
    /// and progress 0.4: level 2 gives false, level 3 at 0.35 gives false, level 3 at 0.4 gives
    /// true, and level 4 gives true.
    /// </summary>
    public bool IsNeedToShowBetAd()
    {
        var diamonds = GameContext.GameLogic.Diamonds;
        if (nextLevelBetAd < diamonds.CurrentLevel)
        {
            return true;
        }
        else if (nextLevelBetAd == diamonds.CurrentLevel)
        {
            if (nextLevelProgressBetAd <= diamonds.LevelProgress)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the threshold to the next level at a random progress point and persists both values so
    /// they survive a restart. For example, level 5 gives level 6 at a progress such as 0.62.
    /// </summary>
    public void RegenerateBetAd()
    {
        Diamonds diamonds = GameContext.GameLogic.Diamonds;
        nextLevelBetAd = diamonds.CurrentLevel + 1;
        // The float overload of Random.Range includes both ends, so the threshold lies between 0.1
        // and 0.9.
        nextLevelProgressBetAd = UnityEngine.Random.Range(0.1f, 0.9f);

        PersistenceManager.SetInt("NextLevelBetAd", nextLevelBetAd);
        PersistenceManager.SetFloat("NextLevelProgressBetAd", nextLevelProgressBetAd);
    }

    public static void LevelTwoAcheved()
    {
        CallStatic("LevelTwoAcheved", true);
    }

    public static string GetPackageName()
    {
        string result = CallStaticString("GetPackageName");
        return result;
    }

    /// <summary>
    /// Sends the native SendAF_Event call, then a generic event with the same name. sumPaid
    /// defaults to an empty string.
    /// </summary>
    public static void SendAfEvent(string eventName, string sumPaid = "")
    {
        CallStatic("SendAF_Event", true, eventName, sumPaid);
        SendEvent(eventName);
    }

    public static bool IsNotificationSync()
    {
        return CallStaticBool("IsNotificationSync");
    }

    /// <summary>
    /// Has no body. InitializeAndStartPreload still calls it before polling.
    /// </summary>
    public static void Initialize()
    {
    }

    /// <summary>
    /// Always returns false, with no native call.
    /// </summary>
    public static bool IsTvMode()
    {
        return false;
    }

    public static bool IsSyncReady()
    {
        return CallStaticBool("IsSyncReady");
    }

    public static void LaunchRater()
    {
        CallStatic("LaunchRater", true);
    }

    /// <summary>
    /// After the native launch, resets preloadStarted so the next level load can preload again and
    /// disposes the current info. If startPreload is true, the next resume checks whether to
    /// preload.
    /// </summary>
    public void LaunchSync(bool startPreload)
    {
        CallStatic("LaunchSync", true);
        preloadStarted = false;
        ClearCurrentSync();
        needToPreloadAfterUnpause = startPreload;
    }

    /// <summary>
    /// Passes sendError false, so a failed event is dropped silently. CallStatic's error path
    /// itself calls SendEvent, and this flag keeps that from repeating.
    /// </summary>
    public static void SendEvent(string eventName, long optInfo = 0)
    {
        CallStatic("SendEvent", false, eventName, optInfo);
    }

    /// <summary>
    /// Formats the name before sending it. For example, ("x_{0}", "abc") sends "x_abc". A format
    /// string that refers to more arguments than were given throws FormatException here.
    /// </summary>
    public static void SendEventFormat(string message, params object[] arguments)
    {
        SendEvent(string.Format(message, arguments));
    }


    /// <summary>
    /// Requires tag-manager readiness, and for Hybrid games also hybrid-configuration readiness.
    /// Both queries return true in the editor, so this is always true there.
    /// </summary>
    public static bool IsComponentReady()
    {
        if (IsGoogleTagManagerReady())
        {
            if (Configuration.Instance.gameType == GameType.Hybrid)
            {
                if (IsHybridConfigurationReady())
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// False when there is no current info. Otherwise false only when a requested texture is
    /// missing. For example, withTexture true, withSplash false and a null texture give false.
    /// </summary>
    public bool IsSyncDataReady(bool withTexture, bool withSplash)
    {
        bool result = true;
        if (CurrentSyncInfo != null)
        {
            if (CurrentSyncInfo.texture == null && withTexture)
            {
                result = false;
            }

            if (CurrentSyncInfo.splashTexture == null && withSplash)
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    #region private_funcs

    /// <summary>
    /// Copies the configuration values onto the analytics component before activating its
    /// GameObject, so the component is set up before it becomes active.
    /// </summary>
    private void InitializeGoogleAnalytics()
    {
        var configuration = Configuration.Instance;

        googleAnalyticsV3.otherTrackingCode = configuration.gaIdForWeb;
        googleAnalyticsV3.productName = configuration.productName;
        googleAnalyticsV3.bundleIdentifier = configuration.bundleIdentifier;
        googleAnalyticsV3.bundleVersion = configuration.bundleVersion;

        googleAnalyticsV3.gameObject.SetActive(true);
    }

    private void OnAssetCached(CacheAssetData data)
    {
        // Copying the delegate to a local means the null check and the call see the same handler
        // list, even if a subscriber is removed in between.
        Action<CacheAssetData> handler = AssetCached;
        if (handler != null)
        {
            handler(data);
        }
    }

    /// <summary>
    /// Waits at least one second even if components are already ready, then polls each second. It
    /// preloads only if a level load has not already started a preload.
    /// </summary>
    private IEnumerator InitializeAndStartPreload()
    {
        Initialize();
        do
        {
            yield return new WaitForSeconds(1);
        } while (!IsComponentReady());

        if (!preloadStarted)
        {
            PreloadSync();
        }
    }

    private static bool IsGoogleTagManagerReady()
    {
        bool result = CallStaticBool("IsGTMReady");

        return result;
    }

    /// <summary>
    /// Empty input falls back to the defaults without calling Load. A parse failure also falls back
    /// to the defaults but then still calls Load. A parsed info with no name gets defaultGameName.
    /// Each fallback sends its own event code.
    /// </summary>
    private void DeserealizeAndLoadTexture(string info)
    {
        if (!string.IsNullOrEmpty(info))
        {
            JSONSerializer serializer = new JSONSerializer();
            try
            {
                CurrentSyncInfo = serializer.Deserialize<SyncGameInfo>(info);
            }
            catch (Exception)
            {
                SendEvent("Failed to deserialize json", 113);
                CurrentSyncInfo = GetDefaultSyncInfo();
            }
            if (string.IsNullOrEmpty(CurrentSyncInfo.name))
            {
                SendEvent("Name is null or empty", 114);
                CurrentSyncInfo.name = defaultGameName;
            }
            // The default texture and splash are passed to Load.
            CurrentSyncInfo.Load(this, defaultTexture, defaultSplash);
        }
        else
        {
            SendEvent("Sync info is null or empty", 112);
            CurrentSyncInfo = GetDefaultSyncInfo();
        }
    }

    private SyncGameInfo GetDefaultSyncInfo()
    {
        return new SyncGameInfo
        {
            texture = defaultTexture,
            name = defaultGameName,
            splashTexture = defaultSplash
        };
    }

    /// <summary>
    /// Disposes before nulling. LastSyncInfo keeps its reference because the setter ignores null.
    /// </summary>
    private void ClearCurrentSync()
    {
        if (CurrentSyncInfo != null)
        {
            CurrentSyncInfo.Dispose();
            CurrentSyncInfo = null;
        }
    }

    /// <summary>
    /// Does nothing until components are ready, leaving preloadStarted false so a later level load
    /// or resume can retry. The pending flag is set before the native call, so a pause during the
    /// preload leads to a retry check on resume.
    /// </summary>
    private void PreloadSync()
    {
        if (IsComponentReady())
        {
            preloadStarted = true;
            ClearCurrentSync();
            needToPreloadAfterUnpause = true;
            CallNativePreloadFunction();
            StartCoroutine(LoadSyncInfo());
        }
    }

    private void CallNativePreloadFunction()
    {
        CallStatic("PreloadSync", true);
    }

    /// <summary>
    /// Handler for ScenesManager.LevelLoaded, subscribed in Start. It starts a preload only if none
    /// has been started since the last LaunchSync.
    /// </summary>
    private void ScenesManager_LevelLoaded()
    {
        if (!preloadStarted)
        {
            PreloadSync();
        }
    }

    /// <summary>
    /// -1 means nothing has been stored yet. On first use, a current level above 1 becomes the
    /// threshold level, so level 4 gives 4, and level 1 or lower gives 2. A random progress point
    /// is then chosen and persisted. If GameLogic is null, the value stays -1, which
    /// IsNeedToShowBetAd treats as passed for any level above -1.
    /// </summary>
    private void ReadBetAdParams()
    {
        nextLevelBetAd = PersistenceManager.GetInt("NextLevelBetAd", -1);
        nextLevelProgressBetAd = PersistenceManager.GetFloat("NextLevelProgressBetAd", 0);

        if (nextLevelBetAd == -1 && GameContext.GameLogic != null)
        {
            Diamonds diamonds = GameContext.GameLogic.Diamonds;
            if (diamonds.CurrentLevel > 1)
            {
                nextLevelBetAd = diamonds.CurrentLevel;
            }
            else
            {
                nextLevelBetAd = 2;
            }
            nextLevelProgressBetAd = UnityEngine.Random.Range(0.1f, 0.9f);

            PersistenceManager.SetInt("NextLevelBetAd", nextLevelBetAd);
            PersistenceManager.SetFloat("NextLevelProgressBetAd", nextLevelProgressBetAd);
        }
    }

    private static string GetAdditionalSyncInfo()
    {
        string result = CallStaticString("GetAdditionalSyncInfo");
        return result;
    }

    /// <summary>
    /// Polls each second until the native side reports sync ready, then clears the pending flag so
    /// a resume will not restart the preload. Any info still present is disposed before the new
    /// string is deserialized.
    /// </summary>
    private IEnumerator LoadSyncInfo()
    {
        while (!IsSyncReady())
        {
            yield return new WaitForSeconds(1);
        }
        needToPreloadAfterUnpause = false;
        string info = GetAdditionalSyncInfo();
        ClearCurrentSync();
        DeserealizeAndLoadTexture(info);
    }

    #endregion

    #region bridge_internals


    /// <summary>
    /// Skipped in the editor. Exceptions are always caught. They are logged and reported only when
    /// sendError is true.
    /// </summary>
    private static void CallStatic(string methodName, bool sendError, params object[] args)
    {
        if (!Application.isEditor)
        {
            try
            {
                AndroidJavaClass.CallStatic(methodName, args);
            }
            catch (Exception e)
            {
                if (sendError)
                {
                    SendEvent("error during raldano bridge function call", 100);
                    Logger.LogError(e.Message);
                }
            }
        }
    }

    /// <summary>
    /// A native int above 0 means true. The editor always gets true, and an exception gives false
    /// after it is logged and reported.
    /// </summary>
    private static bool CallStaticBool(string methodName, params object[] args)
    {
        if (!Application.isEditor)
        {
            try
            {
                return AndroidJavaClass.CallStatic<int>(methodName, args) > 0;
            }
            catch (Exception e)
            {
                SendEvent("error during raldano bridge function call", 100);
                Logger.LogError(e.Message);
                return false;
            }
        }
        return true;
    }

    private static AndroidJavaClass androidJavaClass;

    /// <summary>
    /// Created on first use and cached in a static field. Every caller checks Application.isEditor
    /// first, so it is never created in the editor.
    /// </summary>
    private static AndroidJavaClass AndroidJavaClass
    {
        get
        {
            if (androidJavaClass == null)
            {
                androidJavaClass = new AndroidJavaClass("com.unitybridge.android.Bridge");
            }
            return androidJavaClass;
        }
    }

    /// <summary>
    /// Starts from an empty string, which is returned in the editor and when the native call
    /// throws.
    /// </summary>
    private static string CallStaticString(string methodName, params object[] args)
    {
        string result = string.Empty;

        if (!Application.isEditor)
        {
            try
            {
                result = AndroidJavaClass.CallStatic<string>(methodName, args);
            }
            catch (Exception e)
            {
                SendEvent("error during raldano bridge function call", 100);
                Logger.LogError(e.Message);
            }
        }
        return result;
    }

    #endregion
}
