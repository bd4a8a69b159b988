/*
 * Runs offer popups for each scenario location. Entering a location loads a queue of offers and
 * pauses the game. SelectNextOffer then skips offers that can't be shown and displays the first
 * that can. The popup's prefab comes from an asset bundle, and its buttons are built by
 * ActionsFactory. When any action reports, NextPopup records the result and tears the popup down.
 * It then shows a confirm popup, finishes the sequence after success, or moves to the next offer.
 * A non-null currentOffersQueue marks a running sequence. Timed offers are saved as JSON and can
 * be reopened from a timer icon while time remains.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

using System;


namespace Offers
{
public class OffersManager : BaseGenericSingleton<OffersManager>
{
	[SerializeField]
	protected AnimatedPopup popupTemplate;

	[SerializeField]
	protected TimerView timerIcon;

	[SerializeField]
	protected GameObject waitIcon;

	/// <summary>
	/// Key under which the timed offer is saved as JSON. SaveCurrentTimeOffer writes the same
	/// literal.
	/// </summary>
	private const string TIME_OFFER_KEY = "TimeOffer";

	private List<OfferPopupAction> actions;

	private ActionsFactory actionsFactory;

	private Dictionary<string, IAdProvider> adProviders;

	private ApplicationManager applicationManager;

	private AssetsBundlesManager assetManager;

	private Coins coins;

	/// <summary>
	/// Set while a confirm popup is up. The next action result then finishes the offer instead of
	/// recording another display.
	/// </summary>
	private OfferUIData currentConfirmUI;


    private ScenarioLocation currentLocation;

	private OfferItem currentOffer;

	/// <summary>
	/// Non-null while a sequence runs, even when the queue is empty, as the tray path uses.
	/// Entering a location or clicking the tray icon is ignored until DeleteOffersQueue clears it.
	/// </summary>
	private Queue<OfferItem> currentOffersQueue;

	private TimeOffer currentTimeOffer;

	private Database database;

	/// <summary>
	/// Coin balance captured when an offer is shown. It is reported with the display so the outcome
	/// is tied to the balance at that time.
	/// </summary>
	private long gameBalance;

	private OffersProvider provider;

	private ScenesManager scenesManager;

	/// <summary>
	/// The countdown coroutine of a shown timed offer. DestroyOffer stops it.
	/// </summary>
	private Coroutine timerCoroutine;

	public List<string> AssetBundles
	{
		get;
		set;
	}

	public bool Initialized
	{
		get;
		private set;
	}

	/// <summary>
	/// Waits frame by frame until the bridge is ready, then builds the offers provider from its
	/// configuration and the database. Initialized gates EnterToOfferLocation.
	/// </summary>
	protected IEnumerator Start()
	{
		scenesManager = BaseGenericSingleton<ScenesManager>.Instance;
		scenesManager.LevelStartLoading += ScenesManager_LevelStartLoading;
		scenesManager.LevelLoaded += ScenesManager_LevelLoaded;
		assetManager = BaseGenericSingleton<ResourcesManager>.Instance.assetsBundlesManager;
		coins = GameContext.GameLogic.Coins;
		timerIcon.ButtonClick += TimerIcon_ButtonClick;
		timerIcon.TimerFinished += TimerIcon_TimerFinished;
		while (!RaldanoBridge.IsComponentReady())
		{
			yield return null;
		}
		IOffersConfigurationProvider config = BaseGenericSingleton<RaldanoBridge>.Instance;
		provider = new OffersProvider(config, database);
		Initialized = true;
		AssetBundles = CreateAssetBundles();
		LoadCurrentTimeOffer();
	}

	/// <summary>
	/// The coins context reaches rewarded-video actions through the factory. If anything throws,
	/// the error is logged and SelectNextOffer runs. With no queue that call resets state and
	/// unpauses the game.
	/// </summary>
	public void EnterToOfferLocation(ScenarioLocation location, long coinsContext = 0L)
	{
		try
		{
			if (Initialized && currentOffersQueue == null)
			{
				actionsFactory.SetCoinsContext(coinsContext);
				ScenarioLocationConfig locationScenario = provider.GetLocationScenario(location);
			    // An empty scenario changes nothing, so the game isn't paused for a location
			    // without offers.
			    if (locationScenario.OffersQueue.Count > 0)
				{
					currentLocation = location;
					currentOffersQueue = locationScenario.OffersQueue;
					if (currentOffersQueue.Count > 0 && timerIcon.IsShown)
					{
						timerIcon.Hide();
					}
					StartOffersShowing();
					SelectNextOffer();
				}
			}
		}
		catch (Exception ex)
		{
			string text = string.Format("Error on EnterToOfferLocation Location: {0} Error: {1}", location, ex.Message);
			RaldanoBridge.SendEvent(text, 0L);
			Logger.LogError(text, "OFFERS_MANAGER");
			SelectNextOffer();
		}
	}

	public void RegisterTouch(int touch)
	{
		if (database != null)
		{
			database.RecordTouch(touch);
		}
	}

	/// <summary>
	/// Also used by NextPopup after a successful offer. The reward is stored in the factory before
	/// the UI loads, so the Confirm action can show it.
	/// </summary>
	public void ShowConfirmPopup(OfferUIData offerUI, long reward)
	{
		currentConfirmUI = offerUI;
		actionsFactory.SetReward(reward);
		StartCoroutine(ShowOfferUI(offerUI));
	}

	/// <summary>
	/// Each popup action is wired here by AddAction. The handling runs as a coroutine because
	/// teardown waits for the hide animation.
	/// </summary>
	private void Action_Processed(object sender, OfferActionEventArgs e)
	{
		StartCoroutine(NextPopup(e));
	}

	private void ApplicationManager_SessionEnd()
	{
		database.RecordEndSession();
	}

	private void ApplicationManager_SessionStart()
	{
		database.RecordStartSession(applicationManager.Day, applicationManager.LaunchNumber);
	}

	private void PaymentManager_PurchaseError(object sender, PurchaseErrorArgs e)
	{
		database.RecordPurchase(e.ProductId, 0);
	}

	private void PaymentManager_PurchaseSucceeded(object sender, PurchaseArgs e)
	{
		database.RecordPurchase(e.ProductId, 1);
	}

	private void ScenesManager_LevelLoaded()
	{
		TryToShowTimerIcon();
	}

	private void ScenesManager_LevelStartLoading()
	{
		timerIcon.Hide();
	}

	private void TimerIcon_ButtonClick()
	{
		// The tray icon only opens the timed offer when no queue is running, and its offer holds an
		// empty queue while shown, so the two never share the popup.
		if (currentOffersQueue == null && HasValidTimeOffer())
		{
			currentLocation = ScenarioLocation.Tray;
			currentOffersQueue = new Queue<OfferItem>();
			StartCoroutine(ShowTimeOffer(currentTimeOffer));
		}
	}

	/// <summary>
	/// Once the countdown ends, the timed offer is dropped. Saving then writes an empty string,
	/// which clears the stored offer.
	/// </summary>
	private void TimerIcon_TimerFinished()
	{
		currentTimeOffer = null;
		SaveCurrentTimeOffer();
	}

	protected override void UniqueAwake()
	{
		database = new Database();
		actionsFactory = new ActionsFactory();
		actions = new List<OfferPopupAction>();
		Subscribe();
		CreateAdProviders();
	}

	private void AddAction(OfferPopupAction action)
	{
		if (action != null)
		{
			action.Processed += Action_Processed;
			actions.Add(action);
		}
	}

	/// <summary>
	/// Ad types other than Interstitial and RewardedVideo are never showable.
	/// </summary>
	private bool CanShowAd(AdData data, IAdProvider adProvider)
	{
		switch (data.adType)
		{
		case "Interstitial":
			return adProvider.CanShowInterstitial();
		case "RewardedVideo":
			return adProvider.CanShowRewardedVideo();
		default:
			return false;
		}
	}

	/// <summary>
	/// Checks run in order: data present, no other tray-timed offer still pending, asset bundles
	/// preloaded, then category readiness. Categories other than Monetization and Advertisement end
	/// at false.
	/// </summary>
	private bool CanShowOffer(OfferItem offer)
	{
		if (offer.Data == null)
		{
			DebugPanel.Print(string.Format("Offer {0} data == null", currentOffer.Id), DebugPanelGroup.Offers);
			return false;
		}
		// While a different timed offer still has time left, other tray-timed offers are skipped
		// so only one countdown exists.
		if (IsValidTimeOffer(offer) && HasValidTimeOffer() && currentTimeOffer.Offer.Id != offer.Id)
		{
			DebugPanel.Print(string.Format("Offer {0} skip time offer", currentOffer.Id), DebugPanelGroup.Offers);
			return false;
		}
		if (IsOfferAssetBundlePreloaded(offer.UIData))
		{
			switch (offer.CategoryType)
			{
			case OfferCategoryType.Monetization:
			{
				bool isInitialized = BaseGenericSingleton<PaymentManager>.Instance.IsInitialized;
				if (!isInitialized)
				{
					DebugPanel.Print(string.Format("Offer {0} Payment Isn't initialized", currentOffer.Id), DebugPanelGroup.Offers);
				}
				return isInitialized;
			}
			case OfferCategoryType.Advertisement:
			{
				AdData adData = offer.AdData;
				if (adData == null)
				{
					// Advertisement offers without ad data depend on the bridge's sync data
					// instead of an ad provider.
					bool syncDataReady = BaseGenericSingleton<RaldanoBridge>.Instance.IsSyncDataReady(false, true);
					if (!syncDataReady)
					{
						DebugPanel.Print(string.Format("Offer {0} SyncData don't ready", currentOffer.Id), DebugPanelGroup.Offers);
					}
					return syncDataReady;
				}
				bool flag = GetAdProvider(adData) != null;
				if (!flag)
				{
					DebugPanel.Print(string.Format("Offer {0} ad don't ready", currentOffer.Id), DebugPanelGroup.Offers);
				}
				return flag;
			}
			}
		}
		else
		{
			DebugPanel.Print(string.Format("Offer {0} asset bundle isn't preloaded", currentOffer.Id), DebugPanelGroup.Offers);
		}
		return false;
	}

	/// <summary>
	/// The timed offer is dropped only if it is the one just shown and it converted, doesn't
	/// support the tray, or has run out. Otherwise it stays for the tray icon.
	/// </summary>
	private void CheckCurrentTimeOfferClosing(OfferActionEventArgs e)
	{
		if (currentTimeOffer != null && currentOffer == currentTimeOffer.Offer && ((e.UserAction == 1 && e.Converted == 1) || (!currentTimeOffer.TimerData.supportTray || currentTimeOffer.TimeLeft == 0L)))
		{
			currentTimeOffer = null;
			SaveCurrentTimeOffer();
		}
	}

	/// <summary>
	/// Without a view, actions get null elements; the interstitial action needs none. Actions are
	/// created in configured order, which sets the order products are handed out.
	/// </summary>
	private void CreateActions(GameObject view, OfferUIData offerUI)
	{
		UIElement[] elements = null;
		if (view != null)
		{
			elements = view.GetComponentsInChildren<UIElement>(true);
		}
		for (int i = 0; i < offerUI.actionsData.Length; i++)
		{
			ActionData data = offerUI.actionsData[i];
			OfferPopupAction action = actionsFactory.GetAction(data, elements);
			AddAction(action);
		}
	}

	/// <summary>
	/// Unsupported providers are never registered, so GetAdProvider can't pick them.
	/// </summary>
	private void TryAddProvider(string key, IAdProvider adProvider)
	{
		if (adProvider.IsSupported)
		{
			adProviders[key] = adProvider;
		}
	}

	private void CreateAdProviders()
	{
		adProviders = new Dictionary<string, IAdProvider>();
		TryAddProvider("AppLovin", new ApplovinManager());
		TryAddProvider("Chartboost", new ChartboostManager());
		TryAddProvider("UnityAds", new UnityAdsManager());
		TryAddProvider("Vungle", new VungleManager());
		foreach (IAdProvider value in adProviders.Values)
		{
			value.Initialize();
		}
	}

	/// <summary>
	/// Turns each configured prefab URL and version into an asset bundle name, keeping the config
	/// order.
	/// </summary>
	private List<string> CreateAssetBundles()
	{
		AssetsBundlesManager instance = BaseGenericSingleton<ResourcesManager>.Instance.assetsBundlesManager;
		List<PrefabData> assetBundlesConfig = provider.GetAssetBundlesConfig();
		List<string> list = new List<string>(assetBundlesConfig.Count);
		foreach (PrefabData item in assetBundlesConfig)
		{
			string assetBundleNameByUrl = instance.GetAssetBundleNameByUrl(item.aseetBundleUrl, item.aseetBundleVersion);
			list.Add(assetBundleNameByUrl);
		}
		return list;
	}

	/// <summary>
	/// Reuses the stored timed offer when Ids match, so its countdown continues. Only the offer
	/// content is refreshed from the current configuration.
	/// </summary>
	private TimeOffer CreateTimeOffer(OfferItem offer)
	{
		TimeOffer result;
		if (currentTimeOffer != null && currentTimeOffer.Id == offer.Id)
		{
			currentTimeOffer.Offer = offer;
			result = currentTimeOffer;
		}
		else
		{
			result = new TimeOffer(offer);
		}
		return result;
	}

	private void DeleteOffersQueue()
	{
		currentOffersQueue = null;
		currentConfirmUI = null;
		currentOffer = null;
	}

	/// <summary>
	/// Actions are unsubscribed and disposed first, so late callbacks can't restart NextPopup. The
	/// view is destroyed only after the hide animation ends. The bundles of both the offer and any
	/// confirm popup are then unloaded.
	/// </summary>
	private IEnumerator DestroyOffer()
	{
		foreach (OfferPopupAction action in actions)
		{
			action.Processed -= Action_Processed;
			action.Dispose();
		}
		actions.Clear();
		if (popupTemplate.view != null)
		{
			popupTemplate.Hide();
			while (popupTemplate.IsShowing)
			{
				yield return null;
			}
			Destroy(popupTemplate.view);
			if (currentOffer != null)
			{
				assetManager.UnloadBundle(currentOffer.UIData.prefabData.aseetBundleUrl);
			}
			if (currentConfirmUI != null)
			{
				assetManager.UnloadBundle(currentConfirmUI.prefabData.aseetBundleUrl);
			}
		}
		if (timerCoroutine != null)
		{
			StopCoroutine(timerCoroutine);
			timerCoroutine = null;
		}
	}

	/// <summary>
	/// Undoes StartOffersShowing: hides the wait icon and restores normal time.
	/// </summary>
	private void FinishOffersShowing()
	{
		waitIcon.SetActive(false);
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Tries providers in the order the ad data lists them. For ["Vungle", "UnityAds"], an
	/// unsupported Vungle is passed over and UnityAds is returned if it can show this ad type. If
	/// none fits, the result is null.
	/// </summary>
	private IAdProvider GetAdProvider(AdData data)
	{
		foreach (string adProvider in data.adProviders)
		{
			IAdProvider value;
			if (adProviders.TryGetValue(adProvider, out value) && CanShowAd(data, value))
			{
				return value;
			}
		}
		return null;
	}

	/// <summary>
	/// True only while time remains and the offer supports the tray icon.
	/// </summary>
	private bool HasValidTimeOffer()
	{
		return currentTimeOffer != null && currentTimeOffer.TimeLeft > 0L && currentTimeOffer.IsSupportTray;
	}

	/// <summary>
	/// Missing UI or prefab data counts as preloaded. A confirm popup is checked recursively, so
	/// one unready bundle anywhere blocks the offer.
	/// </summary>
	private bool IsOfferAssetBundlePreloaded(OfferUIData uiData)
	{
		bool flag = true;
		if (uiData != null && uiData.prefabData != null)
		{
			string aseetBundleUrl = uiData.prefabData.aseetBundleUrl;
			flag = !assetManager.IsNeedToPreloadAssetBundle(aseetBundleUrl);
			if (flag)
			{
				flag = IsOfferAssetBundlePreloaded(uiData.confirmPopup);
			}
		}
		return flag;
	}

	private bool IsValidTimeOffer(OfferItem offer)
	{
		return offer.Data.time > 0L && offer.UIData != null && offer.UIData.timerData.supportTray;
	}

	/// <summary>
	/// Bad JSON is swallowed and treated as no stored offer. Expired offers are dropped on load.
	/// </summary>
	private void LoadCurrentTimeOffer()
	{
		string @string = PersistenceManager.GetString(TIME_OFFER_KEY, string.Empty);
		if (!string.IsNullOrEmpty(@string))
		{
			TimeOffer timeOffer = null;
			try
			{
				JSONSerializer jSONSerializer = new JSONSerializer();
				timeOffer = jSONSerializer.Deserialize<TimeOffer>(@string);
			}
			catch
			{
			}
			if (timeOffer != null && timeOffer.TimeLeft > 0L)
			{
				currentTimeOffer = timeOffer;
				// The icon isn't shown while an offer sequence is running; the sequence shows it
				// when it ends.
				if (currentOffersQueue == null)
				{
					TryToShowTimerIcon();
				}
			}
		}
	}

	/// <summary>
	/// Without a confirm popup, the display is recorded and the popup torn down before the outcome
	/// is checked. After success it opens a confirm popup or finishes; otherwise it tries the next
	/// offer. A result from the confirm popup finishes the offer directly.
	/// </summary>
	private IEnumerator NextPopup(OfferActionEventArgs e)
	{
		if (currentConfirmUI == null)
		{
			OnOfferDisplay(e);
			yield return StartCoroutine(DestroyOffer());
			CheckCurrentTimeOfferClosing(e);
			if (e.Succesfull)
			{
				if (currentOffer.HasConfirmPopup)
				{
					ShowConfirmPopup(currentOffer.ConfirmPopup, e.GetPrize());
				}
				else
				{
					yield return StartCoroutine(ProcessSuccessfulOffer());
				}
			}
			else
			{
				SelectNextOffer();
			}
		}
		else
		{
			yield return StartCoroutine(ProcessSuccessfulOffer());
		}
	}

	/// <summary>
	/// Takes the product from the event. Failing that, it uses the offer's only product when there
	/// is exactly one; otherwise it reports null.
	/// </summary>
	private void OnOfferDisplay(OfferActionEventArgs e)
	{
		ProductInfo product = null;
		if (e.Product != null)
		{
			product = e.Product;
		}
		else if (currentOffer.Products.Count == 1)
		{
			product = currentOffer.Products[0];
		}
		provider.OnOfferDisplay(currentOffer, currentLocation, product, gameBalance, e.UserAction, e.Converted);
	}

	/// <summary>
	/// The category is read before DeleteOffersQueue clears currentOffer. A monetization success
	/// chains into the SuccessfulPurchase location, but not from that location itself. If that
	/// starts a new queue, the game stays paused for it.
	/// </summary>
	private IEnumerator ProcessSuccessfulOffer()
	{
		bool isMonetizationOffer = currentOffer.CategoryType == OfferCategoryType.Monetization;
		yield return StartCoroutine(DestroyOffer());
		DeleteOffersQueue();
		if (isMonetizationOffer && currentLocation != ScenarioLocation.SuccessfulPurchase)
		{
			EnterToOfferLocation(ScenarioLocation.SuccessfulPurchase, 0L);
		}
		if (currentOffersQueue == null)
		{
			FinishOffersShowing();
			TryToShowTimerIcon();
		}
	}

	/// <summary>
	/// An empty value overwrites the stored offer whenever no valid timed offer remains.
	/// </summary>
	private void SaveCurrentTimeOffer()
	{
		string value = string.Empty;
		if (HasValidTimeOffer())
		{
			JSONSerializer jSONSerializer = new JSONSerializer();
			value = jSONSerializer.Serialize(currentTimeOffer);
		}
		PersistenceManager.SetString("TimeOffer", value);
		PersistenceManager.Save();
	}

	/// <summary>
	/// Recurses through offers that fail CanShowOffer. With queue [A, B] and A not showable, B is
	/// shown. Once the queue is exhausted, the sequence is torn down, time is restored and the
	/// timer icon may appear.
	/// </summary>
	private void SelectNextOffer()
	{
		if (currentOffersQueue != null && currentOffersQueue.Count > 0)
		{
			currentOffer = currentOffersQueue.Dequeue();
			if (CanShowOffer(currentOffer))
			{
				SetOfferTiers(currentOffer);
				StartOfferCoroutine(currentOffer);
			}
			else
			{
				SelectNextOffer();
			}
		}
		else
		{
			DeleteOffersQueue();
			FinishOffersShowing();
			TryToShowTimerIcon();
		}
	}

	private void SetOfferTiers(OfferItem offer)
	{
		if (offer.CategoryType == OfferCategoryType.Monetization)
		{
			provider.SetOfferTiers(offer);
		}
	}

	/// <summary>
	/// Instantiates the prefab under the popup template and copies the offer's animation and sound
	/// settings onto it.
	/// </summary>
	private GameObject SetupPopupTemplate(GameObject prefab, OfferUIData offerUI)
	{
		GameObject gameObject = NGUITools.AddChild(popupTemplate.gameObject, prefab);
		popupTemplate.view = gameObject;
		popupTemplate.animatedComponent = gameObject.GetComponent<Animation>();
		popupTemplate.hideAnimationName = offerUI.hideAnimationName;
		popupTemplate.showAnimationName = offerUI.showAnimationName;
		popupTemplate.soundKeyForHiding = offerUI.soundKeyForHiding;
		popupTemplate.soundKeyForShowing = offerUI.soundKeyForShowing;
		return gameObject;
	}

	private void ShowActions()
	{
		foreach (OfferPopupAction action in actions)
		{
			action.Show();
		}
	}

	/// <summary>
	/// The factory is primed before the UI loads because CreateActions reads the products and ad
	/// provider when it builds buttons.
	/// </summary>
	private IEnumerator ShowOffer(OfferItem offer)
	{
		gameBalance = coins.Value;
		OfferUIData offerUI = offer.UIData;
		switch (offer.CategoryType)
		{
		case OfferCategoryType.Monetization:
			actionsFactory.SetProducts(offer.Products);
			break;
		case OfferCategoryType.Advertisement:
		{
			AdData adData = offer.AdData;
			if (adData != null)
			{
				actionsFactory.SetAdProvider(GetAdProvider(adData));
			}
			break;
		}
		}
		yield return StartCoroutine(ShowOfferUI(offerUI));
	}

	/// <summary>
	/// Waits until the prefab's bundle is available, then loads the prefab asynchronously. On
	/// failure it logs and stops all of this manager's coroutines, then moves to the next offer.
	/// </summary>
	private IEnumerator ShowOfferUI(OfferUIData offerUI)
	{
		PrefabData prefabData = offerUI.prefabData;
		if (prefabData != null)
		{
			CheckAssetBundleAction action = new CheckAssetBundleAction(prefabData.aseetBundleUrl, ResourcesManager.Instance);
			action.Execute();
			while (!action.Finished)
			{
				yield return null;
			}
			if (string.IsNullOrEmpty(action.Error))
			{
				AssetBundleRequest request = assetManager.LoadAssetFromAssetBundleAsync(prefabData.prefabName, prefabData.aseetBundleUrl, typeof(GameObject));
				yield return request;
				ShowPopup((GameObject)request.asset, offerUI);
			}
			else
			{
				string message = string.Format("Failed to load offer {0} with error {1}", prefabData.aseetBundleUrl, action.Error);
				RaldanoBridge.SendEvent(message, 0L);
				Logger.LogError(message, "OFFERS_PROVIDER");
				StopAllCoroutines();
				SelectNextOffer();
			}
		}
		else
		{
			// No prefab means no popup view; actions are still created and shown, e.g. an
			// interstitial.
			ShowPopup(null, offerUI);
		}
	}

	private void ShowPopup(GameObject prefab, OfferUIData offerUI)
	{
		GameObject view = null;
		if (prefab != null)
		{
			view = SetupPopupTemplate(prefab, offerUI);
			popupTemplate.Show();
		}
		CreateActions(view, offerUI);
		ShowActions();
	}

	/// <summary>
	/// The timer starts only the first time the offer is shown, so reopening from the tray keeps
	/// the remaining time. The countdown begins after the popup and its actions exist.
	/// </summary>
	private IEnumerator ShowTimeOffer(TimeOffer timeOffer)
	{
		currentTimeOffer = timeOffer;
		currentOffer = timeOffer.Offer;
		yield return StartCoroutine(ShowOffer(timeOffer.Offer));
		if (!timeOffer.Started)
		{
			timeOffer.StartTimer();
		}
		SaveCurrentTimeOffer();
		timerCoroutine = StartCoroutine(UpdateTimer(timeOffer));
	}

	private void StartOfferCoroutine(OfferItem offer)
	{
		// A positive time makes the offer timed, shown with a countdown.
		if (offer.Data.time > 0L)
		{
			TimeOffer timeOffer = CreateTimeOffer(offer);
			StartCoroutine(ShowTimeOffer(timeOffer));
		}
		else
		{
			StartCoroutine(ShowOffer(offer));
		}
	}

	/// <summary>
	/// Pauses the game by setting time scale to 0 while offers are shown.
	/// </summary>
	private void StartOffersShowing()
	{
		waitIcon.SetActive(true);
		Time.timeScale = 0f;
	}

	private void Subscribe()
	{
		applicationManager = BaseGenericSingleton<ApplicationManager>.Instance;
		applicationManager.SessionStart += ApplicationManager_SessionStart;
		applicationManager.SessionEnd += ApplicationManager_SessionEnd;
		PaymentManager instance = BaseGenericSingleton<PaymentManager>.Instance;
		instance.PurchaseSucceeded += PaymentManager_PurchaseSucceeded;
		instance.PurchaseError += PaymentManager_PurchaseError;
	}

	private void TimeOut()
	{
		foreach (OfferPopupAction action in actions)
		{
			action.TimeOut();
		}
	}

	/// <summary>
	/// Limited to lobby and game scenes; the icon is hidden when a level starts loading.
	/// </summary>
	private void TryToShowTimerIcon()
	{
		if (HasValidTimeOffer() && (scenesManager.IsLobby || scenesManager.IsGame))
		{
			timerIcon.Show(currentTimeOffer);
		}
	}

	/// <summary>
	/// Looks up the timer widgets through the first action, so it needs actions to exist. The label
	/// is rewritten only when the whole-second value changes. The loop runs each frame until time
	/// reaches 0, then swaps to the time-is-up block and notifies the actions.
	/// </summary>
	private IEnumerator UpdateTimer(TimeOffer timeOffer)
	{
		if (actions.Count > 0)
		{
			TimerData timerData = timeOffer.TimerData;
			OfferPopupAction action = actions[0];
			GameObject ordinalBlock = action.GetGameObjectById(timerData.ordinaryBlockId);
			GameObject clockBlock = action.GetGameObjectById(timerData.clockBlockId);
			GameObject clockBlockTimeIsUp = action.GetGameObjectById(timerData.clockBlockTimeIsUpId);
			UILabel label = action.GetUIElementById(timerData.timeLabelId).GetComponentsInChildren<UILabel>(true)[0];
			// The clock block is switched on only when an ordinary block exists to replace.
			if (ordinalBlock != null)
			{
				ordinalBlock.SetActive(false);
				clockBlock.SetActive(true);
			}
			// Starting at 0 makes the first non-zero reading update the label immediately.
			int lastTimeLeft = 0;
			int timeLeft;
			do
			{
				timeLeft = (int)timeOffer.TimeLeft;
				if (timeLeft != lastTimeLeft)
				{
					lastTimeLeft = timeLeft;
					label.text = (timerData.fullFormat ? timeOffer.TimeLeftString(FormatUtility.TimeFormat.HMS) : timeOffer.TimeLeftString());
				}
                yield return null;
			}
			while (timeLeft > 0);
			if (clockBlockTimeIsUp != null)
			{
				clockBlock.SetActive(false);
				clockBlockTimeIsUp.SetActive(true);
			}
			TimeOut();
		}
	}
}
}
