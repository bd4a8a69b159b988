using System;
using System.Collections.Generic;
using Offers;

/// <summary>
/// Provides offers, scenarios and price tiers for the game.
/// </summary>
public class OffersProvider
{
    #region CONSTANTS

    /// <summary>
    /// The log channel name.
    /// </summary>
    private const string LogChannelName = "OFFERS_PROVIDER";

    /// <summary>
    /// The default pool name.
    /// </summary>
    private const string DEFAULT_POOL_NAME = "default";

    /// <summary>
    /// The err virtual price default.
    /// </summary>
    private const int ERR_VIRTUAL_PRICE_DEFAULT = 1000;

    /// <summary>
    /// The new error tier.
    /// </summary>
    private const string NEW_ERROR_TIER = "tier_3";

    #endregion

    #region Fields

    /// <summary>
    /// The curr step tier key.
    /// </summary>
    private const string CURR_STEP_TIER_KEY = "price_flow_curr_step";

    /// <summary>
    /// The prev step tier key.
    /// </summary>
    private const string PREV_STEP_TIER_KEY = "price_flow_prev_step";

    /// <summary>
    /// The prev step virt tier key.
    /// </summary>
    private const string PREV_STEP_VIRT_TIER_KEY = "price_flow_prev_virt_step";

    /// <summary>
    /// The price flow config key.
    /// </summary>
    private const string PRICE_FLOW_CONFIG_KEY = "price_flow_config";

    /// <summary>
    /// The price flow expiration key.
    /// </summary>
    private const string PRICE_FLOW_EXPIRATION_KEY = "price_flow_expiration";

    /// <summary>
    /// The price flow name key.
    /// </summary>
    private const string PRICE_FLOW_NAME_KEY = "price_flow_category_name";

    /// <summary>
    /// The regular price tier key.
    /// </summary>
    private const string REGULAR_PRICE_TIER_KEY = "regular";

    /// <summary>
    /// The special price tier key.
    /// </summary>
    private const string SPECIAL_PRICE_TIER_KEY = "special";

    /// <summary>
    /// The data is init properly.
    /// </summary>
    public bool INIT_DATA_ERROR;

    /// <summary>
    /// The database.
    /// </summary>
    private readonly Database database;

    /// <summary>
    /// The offer categories map.
    /// </summary>
    private readonly OfferCategoriesMap offerCategoriesMap;

    /// <summary>
    /// The price flow.
    /// </summary>
    private readonly PriceFlow priceFlow;

    /// <summary>
    /// The entry points config.
    /// </summary>
    private ScenariosConfig entryPointsConfig;

    /// <summary>
    /// The locale config.
    /// </summary>
    private LocaleConfig localeConfig;

    /// <summary>
    /// The offers config.
    /// </summary>
    private OffersConfig offersConfig;

    /// <summary>
    /// The price flows config.
    /// </summary>
    private PriceFlowsConfig priceFlowsConfig;

    /// <summary>
    /// The tiers config.
    /// </summary>
    private TiersConfig tiersConfig;

    /// <summary>
    /// Offer IDs read from the pool config. The array is empty when the pool could not be parsed.
    /// </summary>
    private string[] offerIDs_Pool;

    #endregion

    private readonly IOffersConfigurationProvider configProvider;

    #region Constructors

    /// <summary>
    ///
    ///	OfferProvider
    ///
    /// </summary>
    /// <param name="configprovider">
    /// Configuration provider.
    /// </param>
    /// <param name="database">
    /// Database.
    /// </param>
    public OffersProvider(IOffersConfigurationProvider configprovider, Database database)
	{
		offersConfig = null;
		offerCategoriesMap = new OfferCategoriesMap();
        this.database = database;
		this.configProvider = configprovider;

		// Configs must be loaded before GetPriceFlow, which reads priceFlowsConfig, localeConfig
		// and tiersConfig. configProvider must be assigned before this call.
		this.InitOffersConfig();

		// priceFlow is set once per instance. If no flow could be found it stays null, and every
		// step reading it throws inside its own try block.
		priceFlow = this.GetPriceFlow();
	}

	#endregion

	#region Methods

    /// <summary>
    /// Gets the asset bundles config.
    /// </summary>
    /// <returns>
    /// The asset bundles config.
    /// </returns>
    public List<PrefabData> GetAssetBundlesConfig()
    {
        List<PrefabData> result = new List<PrefabData>();

        try
        {
            // A null return means the offers config was never created, while an empty list means
            // no offer has prefabs. An exception returns whatever was gathered so far.
            if (offersConfig != null)
            {
                foreach (KeyValuePair<string, OfferData> offerDataItem in offersConfig.items)
                {
                    OfferUIData ui_data = offerDataItem.Value.ui_data;

                    if (ui_data == null)
                    {
                        continue;
                    }

                    PrefabData prefData = ui_data.prefabData;

                    if (prefData != null && !result.Contains(prefData))
                    {
                        result.Add(prefData);
                    }

                    if (ui_data.confirmPopup != null)
                    {
                        prefData = ui_data.confirmPopup.prefabData;

                        if (prefData != null && !result.Contains(prefData))
                        {
                            // Confirm-popup prefabs are put at the front of the list, ahead of the
                            // offer prefabs. Contains keeps each prefab listed once.
                            result.Insert(0, prefData);
                        }
                    }
                }
            }
            else
            {
                return null;
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetAssetBundlesConfig{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetAssetBundlesConfig error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the location scenario.
    /// </summary>
    /// <returns>
    /// The location scenario.
    /// </returns>
    /// <param name='location'>
    /// Location.
    /// </param>
    public ScenarioLocationConfig GetLocationScenario(ScenarioLocation location)
	{
		// A result is always returned. Callers check ProcessingError and the queue, never a null.
		var result = new ScenarioLocationConfig();
		
		var rawLocationConfig = this.GetRawLocationConfig(location);
		
		if (rawLocationConfig == null) 
		{
			return result;
		}
		
		// ParseOfferCategories reads result.Scenario, which is set here, so the order matters.
		this.ParseScenarios(rawLocationConfig, result);
		
		if (result.ProcessingError)
		{
			return result;
		}
		
		this.ParseOfferCategories(rawLocationConfig, result);
		
		if (result.ProcessingError)
		{
			return result;
		}

        return result;
	}


	/// <summary>
	/// Presentations the recorded.
	/// </summary>
	/// <param name='offerItem'>
	/// Chosen offer.
	/// </param>
	/// <param name='location_id'>
	/// Location id.
	/// </param>
	/// <param name='product'>
	/// Product.
	/// </param>
	/// <param name='game_balance'>
	/// Game balance.
	/// </param>
	/// <param name='user_action'>
	/// User action.
	/// Who cloused dialog
	///  Close press = 1,
	///    User press buy = 2,
	///    Follow custom ulr = 3,
	///    Out Of App = 4
	/// </param>
	/// <param name='converted'>
	/// The sale was successful. Backward compatability with PHP. 
	/// 0 = not processed.
	/// 1 = successful purchase.
	/// -1 seems legacy
	/// </param>
	public void OnOfferDisplay(OfferItem	offerItem, 
							   ScenarioLocation location_id, 
							   ProductInfo product,
							   long game_balance, 
							   int user_action, 
							   int converted)
	{
		// Tray shows and non-monetization offers never change the price flow state, but they are
		// still recorded below.
		if (this.IsMonetizationOffer(offerItem) && location_id != ScenarioLocation.Tray)
		{
			this.UpdateTiersState(offerItem, product, converted);

            this.RecordPriceFlowPerspective(offerItem, product, converted);
        }

		this.database.RecordOfferShow(offerItem, location_id, product, game_balance, user_action, converted);

        this.RecordOfferSHow(offerItem, location_id, product, game_balance, user_action, converted);
    }

    /// <summary>
    /// Records the price flow perspective.
    /// </summary>
    /// <param name="offerItem">
    /// Chosen offer.
    /// </param>
    /// <param name="product">
    /// Product.
    /// </param>
    /// <param name="converted">
    /// The sale was successful. Backward compatability with PHP. 
    /// 0 = not processed.
    /// 1 = successful purchase.
    /// -1 = missclick
    /// </param>
    private void RecordPriceFlowPerspective(OfferItem offerItem, ProductInfo product, int converted)
    {
        try
        {
            // Placeholders keep the event fields non-empty when no flow name or product ID is
            // available.
            string priceFlowName = PersistenceManager.GetString(PRICE_FLOW_NAME_KEY, "Unknown_Flow");

            string locale = this.GetCurrentLocale();

            string real_product_is = "Undefined";

            if (product != null && !string.IsNullOrEmpty(product.real_product_is))
            {
                real_product_is = product.real_product_is;
            }

            GA_Handler.RecordExp(priceFlowName, locale, real_product_is, converted);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("RecordPriceFlowPerspective{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: RecordPriceFlowPerspective error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Records the offer S how.
    /// </summary>
    /// <param name="offerItem">
    /// Chosen offer.
    /// </param>
    /// <param name="location_id">
    /// Location id.
    /// </param>
    /// <param name="product">
    /// Product.
    /// </param>
    /// <param name="game_balance">
    /// Game balance.
    /// </param>
    /// <param name="user_action">
    /// User action.
    /// Who cloused dialog
    ///  Close press = 1,
    ///    User press buy = 2,
    ///    Follow custom ulr = 3,
    ///    Out Of App = 4
    /// </param>
    /// <param name="converted">
    /// The sale was successful. Backward compatability with PHP. 
    /// 0 = not processed.
    /// 1 = successful purchase.
    /// -1 = missclick
    /// </param>
    private void RecordOfferSHow(OfferItem offerItem, ScenarioLocation location_id, ProductInfo product, long game_balance, int user_action, int converted)
    {
        try
        {
            GA_Handler.RecordExp(offerItem.Category, offerItem.Sequence, offerItem.Id, converted);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("RecordPriceFlowPerspective{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: RecordPriceFlowPerspective error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// SetOfferTiers for offer item.
    /// </summary>
    /// <param name='item'>
    /// Item.
    /// </param>
    public void SetOfferTiers(OfferItem item)
	{
		// Offers with a fixed product list are priced from that list. All others take their tier
		// from the player's price flow.
		if (this.IsOfferTierPredefined(item))
		{
            this.SetPredefinedTier(item);
		}
		else
		{
            this.SetRealTier(item);
		}
	}

	/// <summary>
    /// Adds the default offer sequence to queue.
    /// </summary>
    /// <param name="offerSequence"> Chosen offer sequence</param>
    /// <param name="result">Result.</param>
    private void AddDefaultOfferSequenceToQueue(string[] offerSequence, string categoryName, 
                                                ScenarioLocationConfig result)
	{
        try
        {
            foreach (string distinctOffer in offerSequence)
            {
                OfferItem item = new OfferItem
                    {
                    Id = distinctOffer, Category = DEFAULT_POOL_NAME, Sequence = GetReadableName(offerSequence), Data = GetOfferDataFromConfig(distinctOffer), CategoryType = offerCategoriesMap.map[categoryName]
                    };

                result.OffersQueue.Enqueue(item);
            }
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("AddDefaultOfferSequenceToQueue_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: AddDefaultOfferSequenceToQueue error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Adds the special offer to result queue.
    /// </summary>
    /// <param name = "offerItem">Chosen special offer</param>
    /// <param name="result">Result.</param>
    private void AddSpecialOfferToResultQueue(KeyValuePair<string, string[][]> offerItem, string categoryName, 
                                              ScenarioLocationConfig result)
    {
        try
        {
            string specialKey = offerItem.Key;

            // One sequence is drawn at random from the special entry's variants, and all offers of
            // that sequence are queued in order.
            var currVal = MathUtility.GetRandom(0, offerItem.Value.Length - 1);

            string[] offerSequence = offerItem.Value[currVal];

            foreach (string distinctOffer in offerSequence)
            {
                OfferItem item = new OfferItem
                    {
                    Id = distinctOffer, Category = specialKey, Sequence = GetReadableName(offerSequence), Data = GetOfferDataFromConfig(distinctOffer), CategoryType = offerCategoriesMap.map[categoryName]
                    };

                result.OffersQueue.Enqueue(item);
            }
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("AddOfferToResultQueue_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: AddOfferToResultQueue error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Calculates the used tier for prece flow override.
    /// </summary>
    /// <returns>
    /// The used tier.
    /// </returns>
    /// <param name="item">
    /// Item.
    /// </param>
    /// <param name="usedTier">
    /// Used tier.
    /// </param>
    private string CalculateUsedTierOvveride(OfferItem item, string usedTier)
    {
        LogObject("CalculateUsedTierOvveride with usedTier " + usedTier + " for : OfferItem", item);

        string result = null;

        try
        {
            float prev_step_override = item.Data.prev_step_override;

            int currTierNum = OffersUtils.GetTierNum(usedTier);

            if (currTierNum == -1)
            {
                return result;
            }

            // Rounds half up, so the candidate is the nearest tier number. Tier 5 with override
            // 0.8 gives 4.0 + 0.5, which becomes 4. Tier 3 with override 1.5 gives 4.5 + 0.5,
            // which becomes 5. GetClosestTier then snaps the candidate to a tier that exists in
            // the config.
            int newTierCandidate = (int)((currTierNum * prev_step_override) + 0.5);

            result = this.GetClosestTier(newTierCandidate);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("CalculateUsedTierOvveride{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: CalculateUsedTierOvveride error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the closest real tier for virtual.
    /// use for ga purpose
    /// </summary>
    /// <returns>
    /// The closest real for virtual.
    /// </returns>
    /// <param name="currentVirtual">
    /// Current virtual.
    /// </param>
    private string GetClosestRealForVirtual(int currentVirtual)
    {
        string result = null;
        string tmpTier = null;
        string lastTierInConf = null;

        try
        {
            // Walks the tier values in config order, which assumes they ascend. It keeps the last
            // tier whose value does not exceed the virtual amount, and stops at an exact match or
            // the first larger value. With values 100, 200 and 300, an amount of 250 gives the 200
            // tier.
            foreach (KeyValuePair<string, int> tierItem in tiersConfig.items)
            {
                lastTierInConf = tierItem.Key;
                if (currentVirtual == tierItem.Value)
                {
                    tmpTier = tierItem.Key;
                    break;
                }
                else if (currentVirtual > tierItem.Value)
                {
                    tmpTier = tierItem.Key;
                }
                else
                {
                    break;
                }
            }

            // When the amount is below the first tier's value, the loop breaks on the first entry.
            // lastTierInConf then holds that first key, so the lowest tier is used. An amount of
            // 50 with the values above gives the 100 tier.
            if (tmpTier == null && lastTierInConf != null)
            {
                tmpTier = lastTierInConf;
            }

            // Always builds a regular-category ID, whatever the offer's own category, so the "was"
            // price is a regular product.
            result = this.TierToProductID(REGULAR_PRICE_TIER_KEY, tmpTier);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetCLosestRealForVirtual{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetCLosestRealForVirtual error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the closest tier.
    /// </summary>
    /// <returns>
    /// The closest tier name.
    /// </returns>
    /// <param name="newTierCandidate">
    /// New tier candidate.
    /// </param>
    private string GetClosestTier(int newTierCandidate)
    {
        string result = null;

        try
        {
            int currIndex = 0;

            int configCount = tiersConfig.items.Count;

            // Relies on tiersConfig.items enumerating in ascending tier order. The first entry
            // whose tier number is at least the candidate wins. If no entry qualifies, the last
            // entry is returned. With tier_1..tier_5, a candidate of 3 gives tier_3 and a
            // candidate of 9 gives tier_5.
            foreach( KeyValuePair<string, int> tierItem in tiersConfig.items)
            {
                currIndex++;

                LogObject("GetClosestTier currIndex : " + currIndex + " tierItem.Key : ", tierItem.Key);

                // The last entry is taken before IsClosestTier runs, so a candidate above every
                // tier still resolves to the highest tier. An empty config leaves the result null.
                if (currIndex == configCount)
                {
                    result = tierItem.Key;
                    break;
                }
                if (this.IsClosestTier(tierItem, newTierCandidate))
                {
                    result = tierItem.Key;
                    break;
                }
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetClosestTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetClosestTier error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the current locale.
    /// </summary>
    /// <returns>
    /// The current locale.
    /// </returns>
    private string GetCurrentLocale()
    {
        return this.configProvider.GetLocale();
    }

    /// <summary>
    /// Gets the current tier.
    /// </summary>
    /// <returns>
    /// The current tier.
    /// </returns>
    private string GetCurrentTier()
    {
        Logger.LogFormat("GetCurrentTier ", LogChannelName);

        string result = string.Empty;

        try
        {
            result = PersistenceManager.GetString(CURR_STEP_TIER_KEY, string.Empty);

            LogObject("GetCurrentTier : PersistenceManager.GetString(CURR_STEP_TIER_KEY, \"\")", result);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // With no stored current tier, the flow's first tier seeds it and is persisted. Later
            // steps start from there. If priceFlow is null the exception is caught and an empty
            // string is returned.
            result = priceFlow.firstOffer;

            LogObject("GetCurrentTier : priceFlow.firstOffer", result);

            PersistenceManager.SetString(CURR_STEP_TIER_KEY, result);
            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetCurrentTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetCurrentTier error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the current virtual tier.
    /// </summary>
    /// <returns>
    /// The current virtual tier.
    /// </returns>
    /// <param name="item">
    /// Item.
    /// </param>
    /// <param name="normalVIrtual">
    /// Normal V irtual.
    /// </param>
    private int GetCurrentVirtualTier(OfferItem item, int normalVIrtual)
    {
        int result = normalVIrtual;

        try
        {
            if (item.Data.prev_step_virtual_override != 0)
            {
                // A previous-step virtual override replaces the whole calculation. The special
                // factor and the current-step override below are skipped. The base is the virtual
                // amount of the last purchase, or the current tier's value when none was recorded.
                int prevVirtualTier = PersistenceManager.GetInt(PREV_STEP_VIRT_TIER_KEY, this.GetErrorPrevVirtTier());
                result = (int)(item.Data.prev_step_virtual_override * prevVirtualTier);
                return result;
            }

            LogObject("GetCurrentVirtualTier normalVIrtual ", normalVIrtual);

            // Factors multiply and are truncated after each step. A base of 1000 with
            // specialFactor 1.5 gives 1500. A curr_step_virtual_override of 1.2 then gives 1800.
            if (SPECIAL_PRICE_TIER_KEY.Equals(item.Data.category) && priceFlow.specialFactor != 0)
            {
                result = (int)(result * priceFlow.specialFactor);
                LogObject("GetCurrentVirtualTier normalVIrtual + Special Factor " ,result);
                LogObject("GetCurrentVirtualTier  Special Factor ", priceFlow.specialFactor);
            }

            if (item.Data.curr_step_virtual_override != 0)
            {
                result = (int)(item.Data.curr_step_virtual_override * result);
                LogObject("GetCurrentVirtualTier normalVIrtual + Special Factor + curr_step_virtual_override ", result);
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetCurrentVirtualTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetCurrentVirtualTier error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the error curr virt tier.
    /// </summary>
    /// <returns>
    /// The error curr virt tier.
    /// </returns>
    private int GetErrorCurrVirtTier()
    {
        // 1000 is used only when the current tier is missing from tiersConfig or cannot be read.
        int result = ERR_VIRTUAL_PRICE_DEFAULT;

        try
        {
            string currTier = this.GetCurrentTier();

            result = tiersConfig.items[currTier];
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetCurrentVirtualTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetCurrentVirtualTier error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the error previous real tier.
    /// </summary>
    /// <returns>
    /// The error previous real tier.
    /// </returns>
    private string GetErrorPrevRealTier()
    {
        // Same "category_tier" form as TierToProductID, with the regular category. Tier "tier_3"
        // gives "regular_tier_3".
        return REGULAR_PRICE_TIER_KEY + "_" + this.GetCurrentTier();
    }

    /// <summary>
    /// Gets the error previous virtual tier.
    /// </summary>
    /// <returns>
    /// The error previous virtual tier.
    /// </returns>
    private int GetErrorPrevVirtTier()
    {
       return this.GetErrorCurrVirtTier();

    }

    /// <summary>
    /// Gets the new tier.
    /// </summary>
    /// <returns>
    /// The new tier.
    /// </returns>
    /// <param name="tier">
    /// Tier.
    /// </param>
    /// <param name="upStep">
    /// Up step.
    /// </param>
    private string GetNewTier(string tier, bool upStep)
    {
        string newTier = NEW_ERROR_TIER;

        try
        {
            int currTierNum = OffersUtils.GetTierNum(tier);

            int tempStep = priceFlow.upStep;
            if (!upStep)
            {
                // downStep is stored as a positive count and is negated here.
                tempStep = -1 * priceFlow.downStep;
            }

            int newTierCandidate = currTierNum + tempStep;
            // Stepping down never goes below tier 1. Tier 2 with downStep 3 becomes 1. Any
            // exception yields NEW_ERROR_TIER.
            if (newTierCandidate < 1)
            {
                newTierCandidate = 1;
            }

            newTier = this.GetClosestTier(newTierCandidate);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetNewTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetNewTier error: {0}", LogChannelName, e.Message);
        }

        return newTier;
    }

    /// <summary>
    /// Gets the offer data from config.
    /// </summary>
    /// <returns>
    /// The offer data from config.
    /// </returns>
    /// <param name="distinctOffer">
    /// Distinct offer.
    /// </param>
    private OfferData GetOfferDataFromConfig(string distinctOffer)
    {
        OfferData result = null;

        try
        {
            // An unknown ID is logged and gives null. Queued items can therefore carry null Data.
            return offersConfig.items[distinctOffer];
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetOfferDataFromConfig_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetOfferDataFromConfig {0} error: {1}", LogChannelName, distinctOffer, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the previous real tier.
    /// </summary>
    /// <returns>
    /// The previous real tier.
    /// </returns>
    private string GetPrevRealTier()
    {
        string result = null;

        try
        {
            result = PersistenceManager.GetString(PREV_STEP_TIER_KEY, this.GetErrorPrevRealTier());

            LogObject("GetPrevRealTier : result " , result);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetPrevRealTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetPrevRealTier error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the price flow.
    /// </summary>
    /// <returns>
    /// The price flow.
    /// </returns>
    private PriceFlow GetPriceFlow()
    {
        PriceFlow result = null;

        try
        {
            // A stored flow always wins, so a player keeps the same flow across sessions. A random
            // flow is drawn only when nothing is stored or the stored JSON fails to parse.
            result = this.GetStoredPriceFlow();
            if (result != null)
            {
                return result;
            }

            KeyValuePair<string, PriceFlow> configItem = this.GetPriceFlowFromConfig();

            if (string.IsNullOrEmpty(configItem.Key) || configItem.Value == null)
            {
                return result;
            }

            // The locale shift is applied once, before storing. The stored copy already holds the
            // corrected first tier and is not shifted again when loaded.
            configItem.Value.firstOffer = this.PriceTierLocaleCorrection(configItem.Value.firstOffer);

            result = configItem.Value;

            this.StorePriceFlowItem(configItem);

            LogObject("GetPriceFlow : StorePriceFlowItem ", configItem);
        }
        catch (Exception e)
        {
            this.INIT_DATA_ERROR = true;
            RaldanoBridge.SendEvent(string.Format("GetPriceFlow{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetPriceFlow error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the price flow from config.
    /// </summary>
    /// <returns>
    /// The price flow from config.
    /// </returns>
    private KeyValuePair<string, PriceFlow> GetPriceFlowFromConfig()
    {
        KeyValuePair<string, PriceFlow> result;
        result = new KeyValuePair<string, PriceFlow>();

        try
        {
            // The loop walks to the drawn position in dictionary order. If no entry is reached,
            // the default pair with a null key is returned, and GetPriceFlow treats that as no
            // flow.
            var currentRangeValue = MathUtility.GetRandom(0, this.priceFlowsConfig.flows.Count - 1);
            var counter = 0;

            foreach (KeyValuePair<string, PriceFlow> configItem in this.priceFlowsConfig.flows)
            {
                if (currentRangeValue != counter)
                {
                    counter++;
                    continue;
                }

                result = configItem;
                break;
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetPriceFlowFromConfig{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetPriceFlowFromConfig error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the price tier item.
    /// </summary>
    /// <returns>
    /// The price tier item.
    /// </returns>
    /// <param name="currTier">
    /// Curr tier.
    /// </param>
    /// <param name="item">
    /// Item.
    /// </param>
    private KeyValuePair<string, int> GetPriceTierItem(string currTier, OfferItem item)
    {
        LogObject("GetPriceTierItem : for " + currTier + " item ", item);

        KeyValuePair<string, int> result;
        result = new KeyValuePair<string, int>();

        try
        {
            // An unknown tier throws and returns the default pair, a null key with value 0.
            result = new KeyValuePair<string, int>(
                currTier,
                this.tiersConfig.items[currTier]
            );

            LogObject("GetPriceTierItem : result " , result);

        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetPriceTierItem{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetPriceTierItem error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the raw location config.
    /// </summary>
    /// <returns>
    /// The raw location config.
    /// </returns>
    /// <param name='location'>
    /// Location.
    /// </param>
    private RawLocationConfig GetRawLocationConfig(ScenarioLocation location)
    {
        RawLocationConfig result;

        if (this.entryPointsConfig.entryPoints.TryGetValue(location, out result))
        {
            return result;
        }

        string error = "The given key was not present in the dictionary.";

        RaldanoBridge.SendEvent(string.Format("fetch_entry_point_config_fail_{0}_{1}", location,
            error));

        Logger.LogErrorFormat("Failed fetch entry point config for {0} error: {1}", LogChannelName,
            location, error);

        return null;
    }


    /// <summary>
    /// Gets the name of the readable.
    /// </summary>
    /// <returns>
    /// The readable name.
    /// </returns>
    /// <param name="namesArr">
    /// Names arr.
    /// </param>
    private string GetReadableName(string[] namesArr)
    {
        string scenarioName = null;

        try
        {
            foreach (string name in namesArr)
            {
                scenarioName = scenarioName + name + " + ";
            }

            // Strips the trailing separator. ["a", "b"] becomes "a + b". An empty array leaves the
            // name null, the Length access throws, and null is returned.
            if (scenarioName.Length > " + ".Length)
            {
                scenarioName = scenarioName.Remove(scenarioName.Length - " + ".Length);
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetScenarioName_failure_{0}", e.Message));
            Logger.LogErrorFormat("Failed to get scenario name {0} error: {1}", LogChannelName, e.Message);
        }

        return scenarioName;
    }

    /// <summary>
    /// Gets the stored price flow.
    /// </summary>
    /// <returns>
    /// The stored price flow.
    /// </returns>
    private PriceFlow GetStoredPriceFlow()
    {
        PriceFlow result = null;

        try
        {
            // A missing or empty value means no flow has been chosen yet.
            string configStoredStr = PersistenceManager.GetString(PRICE_FLOW_CONFIG_KEY, null);

            if (string.IsNullOrEmpty(configStoredStr))
            {
                return result;
            }

            JSONSerializer serializer = new JSONSerializer();
            result = serializer.Deserialize<PriceFlow>(configStoredStr);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetStoredPriceFlow_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetStoredPriceFlow error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the virtual gain percents.
    /// </summary>
    /// <returns>
    /// The virtual gain percents.
    /// </returns>
    /// <param name="item">
    /// Item.
    /// </param>
    /// <param name="predefinedProduct">
    /// Predefined product.
    /// </param>
    /// <param name="deltaOnly">
    /// Delta only.
    /// </param>
    private int GetVirtualGainPercents(OfferItem item, PredefinedProduct predefinedProduct, bool deltaOnly)
    {
        // 100 is returned if anything in the calculation throws, meaning no gain.
        int result = 100;

        double factor = 1; // 100%

        try
        {
            if (SPECIAL_PRICE_TIER_KEY.Equals(item.Data.category) && priceFlow.specialFactor != 0)
            {
                factor *= priceFlow.specialFactor;
            }

            if (item.Data.curr_step_virtual_override != 0)
            {
                factor = item.Data.curr_step_virtual_override * factor;
            }

            if (predefinedProduct != null)
            {
                // The predefined bonus is added to the factor, not multiplied. A factor of 1.5
                // with a 20 bonus gives 1.7, which is 170 percent, or 70 when deltaOnly is set.
                factor += (float)(predefinedProduct.virt_bonus / 100.0);
            }

            // Rounded to one decimal before scaling. Math.Round with no mode rounds midpoints to
            // even. The result is then truncated to an int percentage.
            factor = Math.Round(factor, 1);

            factor = (int)(factor * 100.0);

            if (deltaOnly)
            {
                // deltaOnly reports only the gain over the base price. 180 percent becomes 80.
                factor -= 100;
            }

            result = (int)factor;
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetVirtualGainPercents{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetVirtualGainPercents error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Gets the virtual gain percents with price override.
    /// </summary>
    /// <returns>
    /// The virtual gain percents prev override.
    /// </returns>
    /// <param name="item">
    /// Item.
    /// </param>
    /// <param name="deltaOnly">
    /// Delta only.
    /// </param>
    private int GetVirtualGainPercentsPrevOverride(OfferItem item, bool deltaOnly)
    {
        int result = 100;

        float factor = 1; // 100%

        try
        {
            factor = item.Data.prev_step_virtual_override;

            // Truncates to a whole percentage. An override of 1.25 gives 125, or 25 as a delta.
            factor = (int)(factor * 100.0f);

            if (deltaOnly)
            {
                factor -= 100;
            }

            result = (int)factor;
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("GetVirtualGainPercents{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: GetVirtualGainPercents error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

	/// <summary>
	/// Increments the price expiration.
	/// </summary>
    private void IncrementPriceExpiration()
	{
        try
        {
            // A missing counter reads as 0, so the first unconverted show stores 1.
            int nextVal = PersistenceManager.GetInt(PRICE_FLOW_EXPIRATION_KEY, 0) + 1;

            PersistenceManager.SetInt(PRICE_FLOW_EXPIRATION_KEY, nextVal);
            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IncrementPriceExpiration{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IncrementPriceExpiration error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Initialises the offers config.
    /// </summary>
    private void InitOffersConfig()
    {
        try
        {
            JSONSerializer serializer = new JSONSerializer();

            Logger.LogFormat("Notice InitOffersConfig LOCATIONS", LogChannelName);
            this.entryPointsConfig = new ScenariosConfig();

            // One entry per enum value. Enum.GetValues lists aliased values separately, and Add
            // throws on a repeated key.
            foreach (ScenarioLocation location in Enum.GetValues(typeof (ScenarioLocation)))
            {
                Logger.LogFormat("Location {0}", LogChannelName, location);
                this.entryPointsConfig.entryPoints.Add(location,
                    serializer.Deserialize<RawLocationConfig>(this.configProvider.GetOD_LC(location.ToString())));
            }

            // Must run before the price-flow, tier and locale configs load. A throw that escapes
            // it skips those loads and leaves them null.
            this.InitProdOffers();

            this.priceFlowsConfig = serializer.Deserialize<PriceFlowsConfig>(this.configProvider.GetPriceFlows());
            this.tiersConfig = serializer.Deserialize<TiersConfig>(this.configProvider.GetTiersConfig());
            this.localeConfig = serializer.Deserialize<LocaleConfig>(this.configProvider.GetPriceLocalizations());

        }
        catch (Exception e)
        {
            this.INIT_DATA_ERROR = true;
            RaldanoBridge.SendEvent(string.Format("InitOffersConfig{0}", e.Message));
            Logger.LogErrorFormat("FAILURE InitOffersConfig error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Initialises the prod offers.
    /// </summary>
    private void InitProdOffers()
    {
        JSONSerializer serializer = new JSONSerializer();

        try
        {
            this.offerIDs_Pool = serializer.Deserialize<string[]>(this.configProvider.GetOffersPool());
        }
        catch (Exception e)
        {
            // An unreadable pool yields no offers instead of aborting the remaining config loads.
            this.offerIDs_Pool = new string[0];
            RaldanoBridge.SendEvent(string.Format("InitProdOffers - Invalid Offers Pool{0}", e.Message));
            Logger.LogErrorFormat("FAILURE InitProdOffers error - - Invalid Offers Pool: {0}", LogChannelName, e.Message);
        }

        this.offersConfig = new OffersConfig();

        foreach (string offerID in this.offerIDs_Pool)
        {
            string offerData = this.configProvider.GetOfferData(offerID);

            if (string.IsNullOrEmpty(offerData))
            {
                RaldanoBridge.SendEvent(string.Format("InitOffersConfig - Invalid Offer ID {0}", offerID));
                Logger.LogErrorFormat("FAILURE InitOffersConfig  - Invalid Offer ID {0}", LogChannelName, offerID);
                continue;
            }

            OfferData result = null;

            try
            {
                // Parsing once first lets a malformed offer be skipped instead of failing the
                // whole load. The entry actually stored is fetched and parsed again below.
                result = serializer.Deserialize<OfferData>(offerData);
            }
            catch (Exception e)
            {
                RaldanoBridge.SendEvent(string.Format("InitOffersConfig{0}", e.Message));
                Logger.LogErrorFormat("FAILURE InitOffersConfig error: {0}", LogChannelName, e.Message);
                continue;
            }
            // A repeated ID in the pool makes Add throw. The throw escapes to InitOffersConfig,
            // which sets INIT_DATA_ERROR and skips the remaining config loads.
            this.offersConfig.items.Add(offerID, serializer.Deserialize<OfferData>(this.configProvider.GetOfferData(offerID)));
        }
    }

    /// <summary>
    /// Determines whether offer has allowed locale.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is locale allowed the specified offerData; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerData">
    /// Offer data.
    /// </param>
    private bool IsAllowedLocale(OfferData offerData)
    {
        bool result = true;

        // An empty locale or "*" allows every locale. Otherwise the comparison ignores case. Any
        // exception refuses the offer.
        if (string.IsNullOrEmpty(offerData.locale))
        {
            return result;
        }

        try
        {
            if ("*".Equals(offerData.locale))
            {
                return result;
            }

            string locale = this.GetCurrentLocale();

            if (locale.ToLower().Equals(offerData.locale.ToLower()))
            {
                return result;
            }

        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsAllowedLocale_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsAllowedLocale error: {0}", LogChannelName, e.Message);
        }

        this.LogObject("LOCALE : ", "NOT ALLOWED");

        return !result;
    }

    /// <summary>
    /// Determines whether special  offer has allowed locale.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is special offer allowed locale otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerItem">
    /// Offer item.
    /// </param>
    private bool IsAllowedSpecialOfferLocale(KeyValuePair<string, string[][]> offerItem)
    {
        bool result = true;

        OfferData offerCheckData = null;

        try
        {
            // Only the first offer of the first variant is checked for locale. An empty variant
            // list leaves offerCheckData null, and the exception that follows is caught, so the
            // offer is refused.
            foreach (string[] offer in offerItem.Value)
            {
                offerCheckData = GetOfferDataFromConfig(offer[0]);

                if (offerCheckData == null)
                {
                    return !result;
                }

                break;
            }

            if (IsAllowedLocale(offerCheckData))
            {
                return result;
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsAllowedSpecialOfferLocale _{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsAllowedSpecialOfferLocale error: {0}", LogChannelName, e.Message);
        }

        return !result;
    }

    /// <summary>
    /// Determines whether tier item is closest tier to the newTierCandidate.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is closest tier the specified tierItem newTierCandidate; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="tierItem">
    /// Tier item.
    /// </param>
    /// <param name="newTierCandidate">
    /// New tier candidate.
    /// </param>
    private bool IsClosestTier(KeyValuePair<string, int> tierItem, int newTierCandidate)
    {
        bool result = true;
        try
        {
            var tierNum = OffersUtils.GetTierNum(tierItem.Key);

            this.LogObject("IsClosestTier : Check If Iteration Order is Right on price tier config : ", tierNum);

            // A tier qualifies when its number is at or above the candidate. Any exception counts
            // as not closest.
            if (tierNum >= newTierCandidate)
            {
                return result;
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsClosestTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsClosestTier error: {0}", LogChannelName, e.Message);
        }

        return !result;
    }

	/// <summary>
	/// Determines whether offer item is default offer item.
	/// </summary>
	/// <returns>
	/// <c>true</c> if is default offer item; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerItem">Item.</param>
    private bool IsDefaultOfferItem(KeyValuePair<string, string[][]> offerItem)
	{
		bool result = false;

        try
        {
            result = DEFAULT_POOL_NAME.Equals(offerItem.Key.ToLower());
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsDefaultOfferItem_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsDefaultOfferItem error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Determines whether default offer sequence already contained in queue.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is default offer sequence in queue the specified offerSequence result; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerSequence">Offer sequence.</param>
    /// <param name="result">Result.</param>
    private bool IsDefaultOfferSequenceInQueue(string[] offerSequence, ScenarioLocationConfig result)
    {
        bool success = true;

        try
        {
            foreach (OfferItem offerItem in result.OffersQueue)
            {
                // Only default-pool items are compared, and only by joined sequence name. Two
                // sequences with the same offers in the same order count as the same.
                if (!DEFAULT_POOL_NAME.Equals(offerItem.Category.ToLower()))
                {
                    continue;
                }

                if (GetReadableName(offerSequence).Equals(offerItem.Sequence))
                {
                    return success;
                }
            }
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("IsDefaultOfferSequenceInQueue_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsDefaultOfferSequenceInQueue error: {0}", LogChannelName, e.Message);
        }

        return !success;
    }

                                    
    /// <summary>
    /// Determines whether is monetization offwr.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is monetization offer item the specified offerItem; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerItem">
    /// Offer item.
    /// </param>
    private bool IsMonetizationOffer(OfferItem offerItem)
	{
		bool result = false;

        try
        {
            // Requires a "monetization" key in the map. Without it every offer counts as
            // non-monetization.
            result = offerCategoriesMap.map["monetization"] == offerItem.CategoryType;
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsMonetizationOffer{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsMonetizationOffer error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    /// <summary>
    /// Determines whether default offer sequence allows offer item.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is default offer sequence allowed the specified offerSequence; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerSequence">Offer sequence.</param>
    private bool IsOfferSequenceAllowed(string[] offerSequence)
    {
        bool result = false;

        this.LogObject("IsDefaultOfferSequenceAllowed : offerSequence", offerSequence);

        try
        {
            // The first offer of the sequence alone decides locale and conditions for the whole
            // sequence. An empty sequence throws, is caught, and the sequence is refused.
            OfferData offerCheckData = GetOfferDataFromConfig(offerSequence[0]);

            if (offerCheckData == null)
            {
                return result;
            }

            if (!IsAllowedLocale(offerCheckData))
            {
                return result;
            }

            result = CheckOfferConditions(offerCheckData.conditions);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsDefaultOfferSequenceAllowed _{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsDefaultOfferSequenceAllowed error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

    private bool CheckOfferConditions(ConditionItem[] conditionItems)
    {
        bool result = false;

        try
        {
            // Every condition must pass. An empty array passes, and a null array throws and is
            // refused.
            foreach (var condition in conditionItems)
            {
                bool pass = database.CheckOfferCondition(condition);

                if (!pass)
                {
                    return result;
                }
            }

            result = true;
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("CheckOfferConditions _{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: CheckOfferConditions error: {0}", LogChannelName, e.Message);
        }

        return result;
    }
    /// <summary>
    /// Determines whether is offer tier predefined the specified item.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is offer tier predefined the specified item; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="item">
    /// Item.
    /// </param>
    private bool IsOfferTierPredefined(OfferItem item)
	{
		bool result = false;

        // Requires item.Data and its products array to be non-null. Nothing here catches, so a
        // null reaches the caller of SetOfferTiers.
        result = !(0 == item.Data.products.Length);
        
		return result;
	}

	/// <summary>
	/// Determines whether is tier previous real price flow override the specified item.
	/// </summary>
	/// <returns>
	/// <c>true</c> if is previous real override the specified item; otherwise, <c>false</c>.
	/// </returns>
	/// <param name="item">
	/// Item.
	/// </param>
	private bool IsPrevRealOverride(OfferItem item)
	{
		bool result = false;

        try
        {
            result = !(0 == item.Data.prev_step_override);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsPrevRealOverride{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsPrevRealOverride error: {0}", LogChannelName, e.Message);
        }

        return result;
	}

    /// <summary>
    /// Determines whether is queries condition met the specified offerItem.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is queries condition met the specified offerItem; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerItem">Offer item.</param>
    private bool IsQueriesConditionMet(KeyValuePair<string, string[][]> offerItem)
    {
        bool result = true;

        List<ConditionItem> conditionList = new List<ConditionItem>();

        try
        {
            foreach (string[] item in offerItem.Value)
            {
                // Conditions are gathered from the first offer of every variant and evaluated
                // together. One unknown offer ID refuses the whole special entry.
                OfferData offerCheckData = GetOfferDataFromConfig(item[0]);

                if (offerCheckData == null)
                {
                    return !result;
                }

                foreach (ConditionItem condition in offerCheckData.conditions)
                {
                    conditionList.Add(condition);
                }
            }

            if (this.database.IsQueriesListAllowed(conditionList))
            {
                return result;
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("IsQueriesConditionMet _{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsQueriesConditionMet error: {0}", LogChannelName, e.Message);
        }

        return !result;
    }

	/// <summary>
    /// Determines whether is special offer allowed the specified offerItem.
	/// </summary>
	/// <returns>
	/// <c>true</c> if is special offer allowed the specified offerItem; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerItem">Offer item.</param>
    private bool IsSpecialOfferAllowed(KeyValuePair<string, string[][]> offerItem)
    {
        bool result = true;

        this.LogObject("IsSpecialOfferAllowed offerItem ", offerItem);

        if (!IsAllowedSpecialOfferLocale(offerItem))
        {
            return !result;
        }

        if (!IsQueriesConditionMet(offerItem))
        {
            return !result;
        }
       
        return result;
    }

    /// <summary>
    /// Determines whether special offer already in queue.
    /// </summary>
    /// <returns>
    /// <c>true</c> if is special offer already in queue the specified offerItem result; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="offerItem">Offer item.</param>
    /// <param name="result">Result.</param>
    private bool IsSpecialOfferAlreadyInQueue(KeyValuePair<string, string[][]> offerItem,
                                              ScenarioLocationConfig result)
	{
        bool success = true;
        try
        {
            foreach (OfferItem item in result.OffersQueue)
            {
                // Matched ignoring case against the special entry key that
                // AddSpecialOfferToResultQueue stores as Category. A failure marks the result and
                // counts as not queued.
                if (offerItem.Key.ToLower().Equals(item.Category.ToLower()))
                {
                    return success;
                }
            }
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("IsSpecialOfferAlreadyInQueue_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: IsSpecialOfferAlreadyInQueue error: {0}", LogChannelName, e.Message);
        }

        return !success;
    }

    /// <summary>
    /// Logs the object.
    /// </summary>
    /// <param name="objName">
    /// Object name.
    /// </param>
    /// <param name="Obj">
    /// Object.
    /// </param>
    private void LogObject(string objName, object Obj)
	{
		// Serializes the object on every call, including on the pricing paths.
		var out1 = new JSONSerializer();
		Logger.LogFormat("================ {0} BEGIN ===>>>>>>>>>", LogChannelName, objName);
		Logger.LogFormat("{0}", LogChannelName, out1.Serialize(Obj));
		Logger.LogFormat("<<<<<<<<<<<<==== {0} END ===========", LogChannelName, objName);
	}

	/// <summary>
	/// Tiers override.
	/// </summary>
	/// <param name="item">
	/// Item.
	/// </param>
	private void OverridePrevStepTier(OfferItem item)
	{
        LogObject("OverridePrevStepTier : OfferItem", item);

        try
        {
            string prevTier = PersistenceManager.GetString(PREV_STEP_TIER_KEY, string.Empty);

            LogObject("OverridePrevStepTier : PersistenceManager.GetString(PREV_STEP_TIER_KEY, \"\")", prevTier);

            // No purchase has been recorded yet, so there is no base to scale from. The current
            // flow tier is used instead.
            if (string.IsNullOrEmpty(prevTier))
            {
                this.UseErrorTierScenario(item);
                return;
            }

            var newUsedTier = this.CalculateUsedTierOvveride(item, prevTier);

            if (string.IsNullOrEmpty(newUsedTier))
            {
                this.UseErrorTierScenario(item);                
                return;
            }

            // IsPrevRealOverride is true on this path, so the "was" values come from the recorded
            // previous purchase.
            this.SetTierToUse(newUsedTier, item, this.IsPrevRealOverride(item));
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("OverridePrevStepTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: OverridePrevStepTier error: {0}", LogChannelName, e.Message);
        }
    }

	/// <summary>
	/// Parses the offer categories.
	/// </summary>
	/// <param name='rawLocationConfig'>
	/// Raw location config.
	/// </param>
	/// <param name='result'>
	/// Result.
	/// </param>
	private void ParseOfferCategories(RawLocationConfig rawLocationConfig, ScenarioLocationConfig result)
	{
        foreach (string categoryName in result.Scenario)
		{
            this.LogObject("ParseOfferCategories : categoryName", categoryName);

            this.LogObject("ParseOfferCategories : result.Scenario", result.Scenario);

            this.ParseOfferCategory(categoryName, rawLocationConfig, result);
		}
	}

	/// <summary>
	/// Parses the offer category.
	/// </summary>
	/// <param name='categoryName'>
	/// Category name.
	/// </param>
	/// <param name='rawLocationConfig'>
	/// Raw location config.
	/// </param>
	/// <param name='result'>
	/// Result.
	/// </param>
	private void ParseOfferCategory(string categoryName, RawLocationConfig rawLocationConfig, ScenarioLocationConfig result)
	{
        try
        {
            // A category named by the scenario but missing from offersCategories throws here and
            // marks the result with ProcessingError.
            var offersPool = rawLocationConfig.offersCategories[categoryName];

            // Entries are tried in dictionary order. A default entry ends the search whether or
            // not it queued anything, so entries after it are never considered. At most one entry
            // per category reaches the queue.
            foreach (KeyValuePair<string, string[][]> offerItem in offersPool)
            {
                LogObject("offersPool : offerItem", offerItem);

                if (this.IsDefaultOfferItem(offerItem))
                {
                    this.TryAddDefaultOfferToResultQueue(offerItem, categoryName, result);
                    break;
                }
                // An already queued or disallowed special entry falls through to the next entry in
                // the same category.
                if (this.IsSpecialOfferAlreadyInQueue(offerItem, result))
                {
                    continue;
                }
                if (!this.IsSpecialOfferAllowed(offerItem))
                {
                    continue;
                }
                this.AddSpecialOfferToResultQueue(offerItem, categoryName, result);
                break;
            }
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("ParseOfferCategory_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: ParseOfferCategory error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Parses the scenario group.
    /// </summary>
    /// <param name="scenarioGroup">
    /// Scenario group.
    /// </param>
    private void ParseScenarioGroup(string[][] scenarioGroup, ScenarioLocationConfig result)
	{
        this.LogObject("scenarioGroup.Length", scenarioGroup.Length);

        try
        {
            // One scenario variant is drawn at random for each call, so repeated calls for the
            // same location can yield different scenarios.
            var currVal = MathUtility.GetRandom(0, scenarioGroup.Length - 1);

            result.Scenario = scenarioGroup[currVal];

            this.LogObject("ParseScenarioGroup : result.Scenario", result.Scenario);

            result.ScenarioName = this.GetReadableName(result.Scenario);
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("parse_scenario_group_failure_{0}", e.Message));
            Logger.LogErrorFormat("Failed to parse scenario group {0} error: {1}", LogChannelName, e.Message);
        }
	}

    /// <summary>
    /// Parses the scenarios.
    /// </summary>
    /// <param name='rawLocationConfig'>
    /// Raw location config.
    /// </param>
    /// <param name='result'>
    /// Result.
    /// </param>
    private void ParseScenarios(RawLocationConfig rawLocationConfig, ScenarioLocationConfig result)
	{
        try
        {
            this.LogObject("rawLocationConfig", rawLocationConfig);

            // Only the first scenario group is used. Its key becomes the reporting category for
            // this location.
            foreach (KeyValuePair<string, string[][]> scenarioGroup in rawLocationConfig.scenarios)
            {
                this.LogObject("scenarioGroup", scenarioGroup);
                result.ReportingCategory = scenarioGroup.Key;
                this.ParseScenarioGroup(scenarioGroup.Value, result);
                break;
            }
        }
        catch (Exception e)
		{
			result.ProcessingError = true;
			RaldanoBridge.SendEvent(string.Format("ParseScenarios_{0}", e.Message));
			Logger.LogErrorFormat("FAILURE: ParseScenarios error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Prices the down.
    /// </summary>
    private void PriceDown()
    {
        try
        {
            // Steps down from the stored current tier, which is seeded from the flow's first tier
            // if still empty.
            var prevTier = this.GetCurrentTier();
            var upStep = false;

            var newTier = this.GetNewTier(prevTier, upStep);

            this.LogObject("PriceDown - prev tier " + prevTier + " new tier ", newTier);

            PersistenceManager.SetString(CURR_STEP_TIER_KEY, newTier);
            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("PriceDown{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: PriceDown error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Prices the tier locale correction.
    /// </summary>
    /// <returns>
    /// The tier locale correction.
    /// </returns>
    /// <param name="tier">
    /// Tier.
    /// </param>
    private string PriceTierLocaleCorrection(string tier)
    {
        string result = tier;
        try
        {
            string locale = this.GetCurrentLocale();

            // A locale without an entry keeps the tier unchanged. The step may be negative.
            if (!this.localeConfig.localizations.ContainsKey(locale))
            {
                return result; 
            }
            
            this.LogObject("PriceFlowLocaleCorrection BEGIN tier ", result);

            int localeStep = this.localeConfig.localizations[locale];

            int currTierNum = OffersUtils.GetTierNum(tier);

            int newTierCandidate = currTierNum + localeStep;
            // Clamped to tier 1. Tier 4 with a locale step of -5 gives -1, which becomes 1. On any
            // exception the input tier is returned unchanged.
            if (newTierCandidate < 1)
            {
                newTierCandidate = 1;
            }

            result = this.GetClosestTier(newTierCandidate);

        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("PriceFlowLocaleCorrection{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: PriceFlowLocaleCorrection error: {0}", LogChannelName, e.Message);
        }
        return result;
    }

    /// <summary>
    /// Prices up.
    /// </summary>
    /// <param name="product">
    /// Product.
    /// </param>
    private void PriceUp(ProductInfo product)
	{
        try
        {
            // Steps up from the tier of the product actually bought, not from the stored current
            // tier.
            string prevTier = product.real_product_is;
            bool upStep = true;

            string newTier = this.GetNewTier(prevTier, upStep);

            this.LogObject("PriceUp - prev tier " + prevTier + " new tier ", newTier);

            PersistenceManager.SetString(CURR_STEP_TIER_KEY, newTier);
            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("PriceUp{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: PriceUp error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Records the previous tiers for offers flow with overrides.
    /// </summary>
    /// <param name="product">
    /// Product.
    /// </param>
    private void RecordPrevTiers(ProductInfo product)
    {
        try
        {
            // These are the values later read by previous-step overrides and by the override "was"
            // fields. They are written only after a purchase.
            PersistenceManager.SetString(PREV_STEP_TIER_KEY, product.real_product_is);
            PersistenceManager.SetInt(PREV_STEP_VIRT_TIER_KEY, product.virtual_product_is);
            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("RecordPrevTiers{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: RecordPrevTiers error: {0}", LogChannelName, e.Message);
        }
    }

	/// <summary>
	/// Resets the price expiration counter.
	/// </summary>
	private void ResetPriceExpiration()
	{
        try
        {
            PersistenceManager.SetInt(PRICE_FLOW_EXPIRATION_KEY, 0);
            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("ResetPriceExpiration{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: ResetPriceExpiration error: {0}", LogChannelName, e.Message);
        }
    }

	/// <summary>
	/// Sets the predefined tier.
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void SetPredefinedTier(OfferItem item)
	{
        try
        {
            foreach (PredefinedProduct predefinedProduct in item.Data.products)
            {
                // Each predefined product adds one ProductInfo. A failure in one is caught inside
                // SetPreDefinedTierToUse and does not stop the rest.
                this.SetPreDefinedTierToUse(predefinedProduct, item);
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetPredefinedTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetPredefinedTier error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Sets the pre defined tier to use.
    /// </summary>
    /// <param name="predefinedProduct">
    /// Predefined product.
    /// </param>
    /// <param name="item">
    /// Item.
    /// </param>
    private void SetPreDefinedTierToUse(PredefinedProduct predefinedProduct, OfferItem item)
    {
        try
        {
            // Predefined product IDs get the same per-locale tier shift as the flow's first tier.
            var localizeTier = this.PriceTierLocaleCorrection(predefinedProduct.id);

            KeyValuePair<string, int> regularTierItem = this.GetPriceTierItem(localizeTier, item);

            int virtualPrice = this.GetCurrentVirtualTier(item, regularTierItem.Value);

            // The bonus is applied after the special factor and the overrides. 1000 with
            // specialFactor 1.5 and a 20 bonus gives 1500 + 300 = 1800.
            virtualPrice = this.AddPredefinedBonus(virtualPrice, predefinedProduct.virt_bonus);

            ProductInfo productInfo = new ProductInfo
            {
                real_product_is = this.TierToProductID(item.Data.category, regularTierItem.Key),
                virtual_product_is = virtualPrice,
                virtual_gain_percents = this.GetVirtualGainPercents(item, predefinedProduct, false),
                virtual_gain_more_percents = this.GetVirtualGainPercents(item, predefinedProduct, true),
                virtual_product_was = regularTierItem.Value,
                real_product_was = this.GetClosestRealForVirtual(virtualPrice)
            };

            item.Products.Add(productInfo);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetPreDefinedTierToUse{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetPreDefinedTierToUse error: {0}", LogChannelName, e.Message);
        }

        this.LogObject("SetPreDefinedTierToUse : RESULT ", item);
    }

    /// <summary>
    /// Adds the predefined bonus.
    /// </summary>
    /// <returns>
    /// The predefined bonus.
    /// </returns>
    /// <param name="currentVirtual">
    /// Current virtual.
    /// </param>
    /// <param name="predefinedBonus">
    /// Predefined bonus.
    /// </param>
    private int AddPredefinedBonus(int currentVirtual, int predefinedBonus)
    {
        int result = currentVirtual;

        try
        {
            // The bonus is a percentage of the already-scaled virtual price and is truncated
            // toward zero. 999 with a 15 bonus adds 149, giving 1148. A negative bonus lowers the
            // price.
            result = currentVirtual + (int)(currentVirtual * (predefinedBonus / 100.0));
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("AddPredefinedBonus{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: AddPredefinedBonus error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

	/// <summary>
	/// Sets the real tier.
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void SetRealTier(OfferItem item)
	{
        this.LogObject("SetRealTier : OfferItem", item);

        try
        {
            if (this.IsPrevRealOverride(item))
            {
                this.OverridePrevStepTier(item);
                return;
            }

            var currTierNum = this.GetCurrentTier();

            // An empty tier means GetCurrentTier failed.
            if (string.IsNullOrEmpty(currTierNum))
            {
                this.UseErrorTierScenario(item);
                return;
            }

            // Reaching this line means IsPrevRealOverride returned false above, so the regular
            // "was" values are used.
            this.SetTierToUse(currTierNum, item, this.IsPrevRealOverride(item));
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetRealTier{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetRealTier error: {0}", LogChannelName, e.Message);
        }
    }

	/// <summary>
	/// Sets the tier to use with price override.
	/// </summary>
	/// <param name='overrideTier'>
	/// Override tier.
	/// </param>
	/// <param name='item'>
	/// Item.
	/// </param>
    private void SetTierToUse(KeyValuePair<string, PriceTierItem> overrideTier, OfferItem item)
	{
        try
        {
            ProductInfo productInfo = new ProductInfo();

            //Set Current Price 
            productInfo.real_product_is = overrideTier.Value.product_id;

            //Set Prev Offers Flow Price
            productInfo.real_product_was = PersistenceManager.GetString(PREV_STEP_TIER_KEY, this.GetErrorPrevRealTier());
            
            //Set Current Virtual Price
            productInfo.virtual_product_is = this.GetCurrentVirtualTier(item, overrideTier.Value.reward);

            //Set Prev Virtual Price
            productInfo.virtual_product_was = PersistenceManager.GetInt(PREV_STEP_VIRT_TIER_KEY, this.GetErrorPrevVirtTier());

            item.Products.Add(productInfo);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetTierToUse{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetTierToUse error: {0}", LogChannelName, e.Message);
        }
    }


    /// <summary>
	/// Sets the tier to use.
	/// </summary>
	/// <param name='currTier'>
	/// Curr tier.
	/// </param>
	/// <param name='item'>
	/// Item.
	/// </param>
	/// <param name='prevRealOverride'>
	/// Previous real price override.
	/// </param>
	private void SetTierToUse(string currTier, OfferItem item, bool prevRealOverride)
	{
        try
        {
            KeyValuePair<string, int> regularTierItem = this.GetPriceTierItem(currTier, item);
            ProductInfo productInfo = new ProductInfo();
            productInfo.real_product_is = this.TierToProductID(item.Data.category, regularTierItem.Key);

            int virtPrice = this.GetCurrentVirtualTier(item, regularTierItem.Value);
            productInfo.virtual_product_is = virtPrice;

            if (prevRealOverride)
            {
                // Override offers compare against the last purchase. When none is stored, the
                // error defaults derive from the current tier.
                productInfo.real_product_was = this.GetPrevRealTier();
                productInfo.virtual_product_was = PersistenceManager.GetInt(PREV_STEP_VIRT_TIER_KEY, this.GetErrorPrevVirtTier());
                productInfo.virtual_gain_percents = this.GetVirtualGainPercentsPrevOverride(item, false);
                productInfo.virtual_gain_more_percents = this.GetVirtualGainPercentsPrevOverride(item, true);
            }
            else
            {
                // Regular offers compare against the tier's base reward. real_product_was names
                // the regular tier whose reward is nearest below the boosted amount. Tier reward
                // 1000 with specialFactor 1.5 gives 1500, so the was tier is the highest one
                // valued at or below 1500.
                productInfo.real_product_was = this.GetClosestRealForVirtual(virtPrice);
                productInfo.virtual_product_was = regularTierItem.Value;
                productInfo.virtual_gain_percents = this.GetVirtualGainPercents(item, null, false);
                productInfo.virtual_gain_more_percents = this.GetVirtualGainPercents(item, null, true);
            }

            this.LogObject("SetTierToUse : RESULT  productInfo ", productInfo);

            item.Products.Add(productInfo);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("SetTierToUse{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: SetTierToUse error: {0}", LogChannelName, e.Message);
        }

        this.LogObject("SetTierToUse : RESULT ", item);
    }

    /// <summary>
    /// Stores the price flow item for Flow.
    /// </summary>
    /// <param name="configItem">
    /// Config item.
    /// </param>
    private void StorePriceFlowItem(KeyValuePair<string, PriceFlow> configItem)
    {
        try
        {
            // The flow name and its serialized config are saved together.
            // RecordPriceFlowPerspective reads the name, and GetStoredPriceFlow reads the config.
            PersistenceManager.SetString(PRICE_FLOW_NAME_KEY, configItem.Key);

            JSONSerializer serializer = new JSONSerializer();

            string serializeRes = serializer.Serialize(configItem.Value);

            PersistenceManager.SetString(PRICE_FLOW_CONFIG_KEY, serializeRes);

            PersistenceManager.Save();
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("StorePriceFlowItem{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: StorePriceFlowItem error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Tiers to product I.
    /// </summary>
    /// <returns>
    /// The product I.
    /// </returns>
    /// <param name="tierCategory">
    /// Tier categ.
    /// </param>
    /// <param name="currTier">
    /// Curr tier.
    /// </param>
    private string TierToProductID(string tierCategory, string currTier)
    {
        string result = null;

        try
        {
            // Tier "tier_3" in category "special" gives "special_tier_3". A null part concatenates
            // as empty.
            result = tierCategory + "_" + currTier;
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("TierToProductID{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: TierToProductID error: {0}", LogChannelName, e.Message);
        }

        return result;
    }

	/// <summary>
    /// Tries to add default offer to result queue.
	/// </summary>
    /// <param name="offerItem">
    /// Offer item.
    /// </param>
    /// <param name="categoryName">Category name</param>
    /// <param name="result">Result.</param>
    private void TryAddDefaultOfferToResultQueue(KeyValuePair<string, string[][]> offerItem, 
                                                 string categoryName, 
                                                 ScenarioLocationConfig result)
    {
        try
        {
            string[][] offerSequences = offerItem.Value;

            foreach (string[] offerSequence in offerSequences)
            {
                if (this.IsDefaultOfferSequenceInQueue(offerSequence, result))
                {
                    continue;
                }

                if (!this.IsOfferSequenceAllowed(offerSequence))
                {
                    continue;
                }

                this.AddDefaultOfferSequenceToQueue(offerSequence, categoryName, result);
                break;
            }
        }
        catch (Exception e)
        {
            result.ProcessingError = true;
            RaldanoBridge.SendEvent(string.Format("TryAddDefaultOfferToResultQueue_{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: TryAddDefaultOfferToResultQueue error: {0}", LogChannelName, e.Message);
        }
	}

	/// <summary>
	/// Updates the state of the tiers according to acceptance or rejecting offer process.
	/// </summary>
	/// <param name='offerItem'>
	/// Offer item.
	/// </param>
	/// <param name='product'>
	/// Product.
	/// </param>
	/// <param name='converted'>
    /// The sale was successful. Backward compatability with PHP. 
    /// 0 = not processed.
    /// 1 = successful purchase.
    /// -1 = missclick
    /// </param>
    private void UpdateTiersState(OfferItem offerItem, ProductInfo product, int converted)
	{
        try
        {
            // Offers that derive their tier from the previous purchase never move the shared flow:
            // no step up, no step down and no expiration count.
            if (this.IsPrevRealOverride(offerItem))
            {
                return;
            }

            // Only 1 counts as a purchase. 0, -1 and any other value count toward expiration.
            if (converted == 1)
            {
                // PriceUp must run before RecordPrevTiers. Both read the same product, and the
                // previous-tier keys written by RecordPrevTiers feed later override offers.
                this.PriceUp(product);
                this.ResetPriceExpiration();
                this.RecordPrevTiers(product);
                return;
            }

            // The stored counter is read plus one before deciding, so the current show counts.
            // With expiration 3, the first two unconverted shows store 1 and 2, and the third
            // steps the price down and resets to 0. An expiration of 1 or less steps down on every
            // unconverted show.
            int currExp = PersistenceManager.GetInt(PRICE_FLOW_EXPIRATION_KEY, 0) + 1;
            if (currExp >= priceFlow.expiration)
            {
                this.PriceDown();
                this.ResetPriceExpiration();
            }
            else
            {
                this.IncrementPriceExpiration();
            }
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(string.Format("UpdateTiersState{0}", e.Message));
            Logger.LogErrorFormat("FAILURE: UpdateTiersState error: {0}", LogChannelName, e.Message);
        }
    }

    /// <summary>
    /// Uses the error tier scenario.
    /// </summary>
    /// <param name="item">
    /// Item.
    /// </param>
    private void UseErrorTierScenario(OfferItem item)
    {
        this.LogObject("UseErrorTierScenario : OfferItem", item);

        var currTier = this.GetCurrentTier();

        // When called from OverridePrevStepTier the flag is true, so "was" values still come from
        // the previous-step keys with their error defaults.
        this.SetTierToUse(currTier, item, this.IsPrevRealOverride(item));

        this.LogObject("UseErrorTierScenario : OfferItem", item);
    }
	#endregion
}
