/*
 * Builds hard-coded offer popup descriptions, mostly returned as JSON strings. Each public builder
 * fills a new OfferUIData with a PrefabData (a prefab name, a bundle URL appended to
 * AssetBundleManager.ServerURL, and version 1), an ordered actionsData array whose context
 * dictionaries map UI element ids, and often a nested confirmation popup from GetConfirmPopup. The
 * result is then passed to JSONSerializer with Formatting.None. GetBuyCoinsActionData stamps
 * numbered ids for the six-pack coin offer, and GetExtraOffer is the shared body for the themed
 * extra-coins offers, which differ only in prefab. Every call builds fresh objects, so nothing is
 * shared between calls.
 */
using System.Collections.Generic;
using System;
using Offers;
using AssetBundleManager = AssetsBundlesManager;

public class DebugOffersProvider
{
		
	/// <summary>
	/// Produces the plain ad popup: a Close action bound to CloseButton and an Ad action bound to
	/// OkButton plus AdTexture. It sets no confirmPopup, so that field keeps its null default in
	/// the serialized data.
	/// </summary>
	public static string GetAdOffer()
	{
		OfferUIData offerUIDataAd = new OfferUIData();
		offerUIDataAd.prefabData = 
			new Offers.PrefabData{
					prefabName = "Ad", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-ad.data", 
					aseetBundleVersion = 1
		};
		
		offerUIDataAd.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			},
			new ActionData
			{
				name = "Ad",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "OkButton"},
					{"TextureId", "AdTexture"},
				}
			}
		};
		
		// A second reference to the same object, not a copy, so serializing it serializes
		// offerUIDataAd with everything set above.
		OfferUIData offerUIDataStd3Buttons = offerUIDataAd;
		
		JSONSerializer ser = new JSONSerializer();
		// Formatting.None asks the Newtonsoft-based serializer for unindented output, giving a
		// single-line string.
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		// The json text is passed as an argument, not as the format string, so braces inside it
		// (such as a {0} in a LabelText) are not interpreted and come back unchanged.
		return string.Format("{0}",json);
	}

	/// <summary>
	/// Uses the same video prefab as the rewarded-video builders below, but with only a Close
	/// action and the default PURCHASE SUCCESSFUL! confirmation title.
	/// </summary>
	public static string GetAdVideoOffer()
	{
		OfferUIData offerUIDataAd = new OfferUIData();
		offerUIDataAd.prefabData = 
			new Offers.PrefabData{
					prefabName = "VideoAd", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-videoad.data", 
					aseetBundleVersion = 1
		};
		offerUIDataAd.confirmPopup = GetConfirmPopup();
		
		offerUIDataAd.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			}
		};
		
		OfferUIData offerUIDataStd3Buttons = offerUIDataAd;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}", json);
	}
	
	public static string GetBuyCoinsOffer()
	{
		// Built first and kept in a local so the sixth pack can get an extra context entry.
		// Dictionary.Add throws on an existing key, and LavelLabelId is not among the five keys
		// GetBuyCoinsActionData sets.
		ActionData buyCoinsActionData6 = GetBuyCoinsActionData("6");
		buyCoinsActionData6.context.Add("LavelLabelId", "LevelLabel");
		
		OfferUIData offerUIDataBuyCoins = new OfferUIData();
		
		// Replaces the default Show Fall and Hide Fall animation names; the sound keys keep their
		// defaults.
		offerUIDataBuyCoins.showAnimationName = "Buy Coins Intro";
		offerUIDataBuyCoins.hideAnimationName = "Buy Coins Hide";
		offerUIDataBuyCoins.prefabData = 
			new Offers.PrefabData{
					prefabName = "BuyCoins", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-buycoins.data", 
					aseetBundleVersion = 1
		};
		offerUIDataBuyCoins.confirmPopup = GetConfirmPopup();
		
		// Close comes first, then packs 1 to 6, so pack n sits at index n of actionsData.
		offerUIDataBuyCoins.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			},
			GetBuyCoinsActionData("1"),
			GetBuyCoinsActionData("2"),
			GetBuyCoinsActionData("3"),
			GetBuyCoinsActionData("4"),
			GetBuyCoinsActionData("5"),
			buyCoinsActionData6
		};
		OfferUIData offerUIDataStd3Buttons = offerUIDataBuyCoins;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}",json);
	}
	
	public static string GetDoubleYourPurchaseOffer()
	{
		// Only supportTray is switched off; every other TimerData field keeps its default, such as
		// timeLabelId "Timer" and fullFormat false.
		TimerData timerData = new TimerData
			{
			supportTray = false
			};
		
		OfferUIData offerUIDataBuyCoins = new OfferUIData();
		
		offerUIDataBuyCoins.prefabData = 
			new Offers.PrefabData{
					prefabName = "DoubleYourPurchase", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-doubleyourpurchase.data", 
					aseetBundleVersion = 1
		};
		offerUIDataBuyCoins.timerData = timerData;
		offerUIDataBuyCoins.confirmPopup = GetConfirmPopup();
		
		offerUIDataBuyCoins.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			},
			new ActionData
			{
				name = "BuyCoins",
				context = 
				new Dictionary<string, object>{{"RealProductWasLabelId","RealProductWasLabel"},
					{"VirtualProductWasLabelId","VirtualProductWasLabel"},
					{"RealProductIsLabelId","RealProductIsLabel"},
					{"VirtualProductIsLabelId","VirtualProductIsLabel"},
					{"ButtonId","Button"}
				}
			}
		};
		OfferUIData offerUIDataStd3Buttons = offerUIDataBuyCoins;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}",json);
	}

	public static string GetEvenMoreCoins()
	{
		// The themed extra-coins offers all follow this pattern: only the prefab name and bundle
		// file differ, and GetExtraOffer builds everything else.
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsScheherazade", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinsscheherazade.data", 
			aseetBundleVersion = 1
		};		
		return GetExtraOffer(prefabData);
	}

	/// <summary>
	/// The caller's PrefabData is stored as given. A default TimerData is attached (supportTray
	/// true, fullFormat false, timeLabelId "Timer"), followed by a Close plus BuyCoins action pair
	/// whose TitleText is the fixed "Want Even More Coins?", and the result is serialized.
	/// </summary>
	public static string GetExtraOffer(PrefabData prefabDataInformation)
	{		
		OfferUIData offerUIDataBuyCoins = new OfferUIData();
		offerUIDataBuyCoins.prefabData = prefabDataInformation;
		offerUIDataBuyCoins.confirmPopup = GetConfirmPopup();
		offerUIDataBuyCoins.timerData = new TimerData();
		
		offerUIDataBuyCoins.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId","CloseButton"}
				}
			},
			new ActionData
			{
				name = "BuyCoins",
				context =
				new Dictionary<string, object>
				{
					{"VirtualGainMorePercentsLabelId", "VirtualGainMorePercentsLabel"},
					{"RealProductIsLabelId", "RealProductIsLabel"},
					{"VirtualProductIsLabelId", "VirtualProductIsLabel"},
					{"ButtonId", "Button"},
					{"DisabledButtonId", "DisabledButton"},
					{"TitleLabelId", "TitleLabel"},
					{"TitleText", "Want Even More Coins?"}
				}
			}
		};
		OfferUIData offerUIDataStd3Buttons = offerUIDataBuyCoins;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}",json);
	}

	public static string GetExtraOfferAsgard()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsAsgard", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinsasgard.data", 
			aseetBundleVersion = 1
		};
		return GetExtraOffer(prefabData);
	}

	public static string GetExtraOfferLakshmi()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsLakshmi", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinslakshmi.data", 
			aseetBundleVersion = 1
		};
		return GetExtraOffer(prefabData);
	}

	public static string GetExtraOfferMaya()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsMaya", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinsmaya.data", 
			aseetBundleVersion = 1
		};		
		return GetExtraOffer(prefabData);
	}

	public static string GetExtraOfferPrince()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsPrince", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinsprince.data", 
			aseetBundleVersion = 1
		};		
		return GetExtraOffer(prefabData);
	}

	public static string GetExtraOfferRome()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsRome", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinsrome.data", 
			aseetBundleVersion = 1
		};		
		return GetExtraOffer(prefabData);
	}

	public static string GetExtraOfferWizard()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsWizard", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinswizard.data", 
			aseetBundleVersion = 1
		};		
		return GetExtraOffer(prefabData);
	}

	public static string GetExtraOfferZeus()
	{
		PrefabData prefabData = new PrefabData
		{
			prefabName = "ExtraCoinsZeus", 
			aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-extracoinszeus.data", 
			aseetBundleVersion = 1
		};		
		return GetExtraOffer(prefabData);
	}
	
	/// <summary>
	/// Unlike the other builders, this returns the OfferUIData itself rather than JSON. Its Close
	/// action is bound to LaterButton instead of CloseButton.
	/// </summary>
	public static OfferUIData GetFacebookConnectOffer()
	{
		OfferUIData offerUIDataBuyCoins = new OfferUIData();
		offerUIDataBuyCoins.prefabData = 
			new Offers.PrefabData{
					prefabName = "Connect", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-facebook-connect.data", 
					aseetBundleVersion = 1
		};
		offerUIDataBuyCoins.confirmPopup = GetConfirmPopup();
		
		offerUIDataBuyCoins.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "LaterButton"},
				}
			},
			new ActionData
			{
				name = "FacebookConnect",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "ConnectButton"},
					{"LabelId", "PrizeLabel"},
				}
			}
		};
		OfferUIData offerUIDataStd3Buttons = offerUIDataBuyCoins;
			
		return offerUIDataStd3Buttons;
	}
	
	/// <summary>
	/// Carries a single action named Interstitial with no context assigned. prefabData, timerData
	/// and confirmPopup stay null, and the animation and sound names keep their defaults.
	/// </summary>
	public static string GetAdInterstitial()
	{
		var offerUIDataInterstitial = new OfferUIData
		{
			actionsData = new ActionData[]
			{
				new ActionData
				{
					name = "Interstitial"
                }
            }
		};
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataInterstitial, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}", json);
	}

	/// <summary>
	/// Rewarded video with a Multiplier entry of the string "1". The {0} in LabelText is left
	/// unformatted here for whatever reads the context.
	/// </summary>
	public static string GetAdVideoReturn()
	{
		OfferUIData offerUIDataAd = new OfferUIData();
		offerUIDataAd.prefabData = 
			new Offers.PrefabData{
					prefabName = "VideoAd", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-videoad.data", 
					aseetBundleVersion = 1
		};
		// Overrides the default PURCHASE SUCCESSFUL! title of the nested confirmation.
		offerUIDataAd.confirmPopup = GetConfirmPopup("SUCCESSFUL!");
		
		// RewardedVideo is listed before Close here, the reverse of the order the purchase
		// builders use.
		offerUIDataAd.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "RewardedVideo",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "Button"},
					{"TitleLabelId", "TitleLabel"},
					{"TitleText", "Watch Video to"},
					{"LabelId", "Title2Label"},
					{"LabelText", "Return {0} coins"},
					{"Multiplier", "1"}
				}
			},
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			}
		};
		
		OfferUIData offerUIDataStd3Buttons = offerUIDataAd;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}", json);
	}

	/// <summary>
	/// Identical to GetAdVideoReturn except for LabelText, which has no placeholder.
	/// </summary>
	public static string GetAdVideoWithMultiplier()
	{
		OfferUIData offerUIDataAd = new OfferUIData();
		offerUIDataAd.prefabData = 
			new Offers.PrefabData{
					prefabName = "VideoAd", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-videoad.data", 
					aseetBundleVersion = 1
		};
		offerUIDataAd.confirmPopup = GetConfirmPopup("SUCCESSFUL!");
		
		offerUIDataAd.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "RewardedVideo",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "Button"},
					{"TitleLabelId", "TitleLabel"},
					{"TitleText", "Watch Video to"},
					{"LabelId", "Title2Label"},
					{"LabelText", "Double Your Winnings"},
					{"Multiplier", "1"}
				}
			},
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			}
		};
		
		OfferUIData offerUIDataStd3Buttons = offerUIDataAd;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}", json);
	}

	/// <summary>
	/// Uses a Reward entry of "2" instead of Multiplier, and its LabelText keeps a {0} placeholder.
	/// </summary>
	public static string GetAdVideoWithReward()
	{
		OfferUIData offerUIDataAd = new OfferUIData();
		offerUIDataAd.prefabData = 
			new Offers.PrefabData{
					prefabName = "VideoAd", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-videoad.data", 
					aseetBundleVersion = 1
		};
		offerUIDataAd.confirmPopup = GetConfirmPopup("SUCCESSFUL!");
		
		offerUIDataAd.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "RewardedVideo",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "Button"},
					{"TitleLabelId", "TitleLabel"},
					{"TitleText", "Watch Video to"},
					{"LabelId", "Title2Label"},
					{"LabelText", "Get {0} coins"},
					{"Reward", "2"}
				}
			},
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			}
		};
		
		OfferUIData offerUIDataStd3Buttons = offerUIDataAd;
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}", json);
	}

	/// <summary>
	/// The timer is shown in TimerLabel with fullFormat on. This builder serializes its object
	/// directly without the extra alias the others use.
	/// </summary>
	public static string GetFirstDayOffer()
	{
		OfferUIData offerUIDataStd3Buttons = new OfferUIData();
		offerUIDataStd3Buttons.prefabData = 
			new Offers.PrefabData{
					prefabName = "FirstDayOffer", 
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-firstdayoffer.data", 
					aseetBundleVersion = 1
		};
		
		offerUIDataStd3Buttons.timerData = new TimerData
		{
			timeLabelId = "TimerLabel",
			fullFormat = true
		};
		offerUIDataStd3Buttons.confirmPopup = GetConfirmPopup();
		
		offerUIDataStd3Buttons.actionsData = new ActionData[]
		{
			new ActionData
			{
				name = "Close",
				context = 
				new Dictionary<string, object>
				{
					{"ButtonId", "CloseButton"},
				}
			},
			new ActionData
			{
				name = "BuyCoins",
				context = 
				new Dictionary<string, object>{{"RealProductIsLabelId","RealProductIsLabel"},
					{"VirtualProductWasLabelId","VirtualProductWasLabel"},
					{"VirtualProductIsLabelId","VirtualProductIsLabel"},
					{"ButtonId","Button"},
					{"DisabledButtonId","DisabledButton"}
				}
			}
		};
		
		JSONSerializer ser = new JSONSerializer();
		string json = ser.Serialize(offerUIDataStd3Buttons, Newtonsoft.Json.Formatting.None);	
		
		return string.Format("{0}",json);
	}
		
	/// <summary>
	/// Appends index to each id. For "3", the ids are RealProductIsLabel3, VirtualProductWasLabel3,
	/// VirtualProductIsLabel3, VirtualGainMorePercentsLabel3 and Coins3Button. Each call returns a
	/// new dictionary, so adding to one pack's context leaves the others untouched.
	/// </summary>
	private static ActionData GetBuyCoinsActionData(string index)
	{
		return new ActionData
		{
			name = "BuyCoins",
			context = 
			new Dictionary<string, object>{{"RealProductIsLabelId","RealProductIsLabel" + index},
				{"VirtualProductWasLabelId","VirtualProductWasLabel" + index},
				{"VirtualProductIsLabelId","VirtualProductIsLabel" + index},
				{"VirtualGainMorePercentsLabelId","VirtualGainMorePercentsLabel" + index},
				{"ButtonId","Coins"+index+"Button"}
			}
		};
	}		
	
	/// <summary>
	/// Builds the popup stored in confirmPopup: the shared Confirmation prefab with one Confirm
	/// action whose TitleText is title. It sets neither timerData nor its own confirmPopup, so
	/// nesting stops at one level. Each call returns a new instance.
	/// </summary>
	private static OfferUIData GetConfirmPopup(string title = "PURCHASE SUCCESSFUL!")
	{
		return new OfferUIData
		{
			prefabData = 
				new Offers.PrefabData{
					prefabName = "Confirmation",
					aseetBundleUrl = AssetBundleManager.ServerURL + "/a_offers_1_0/offer-confirmation.data",
					aseetBundleVersion = 1
				},
				actionsData = new ActionData[]{
					new ActionData
					{
						name = "Confirm",
						context = new Dictionary<string, object>{{"ButtonId","OkButton"}, {"LabelId","PrizeLabel"}, {"TitleText",title}, {"TitleLabelId","TitleLabel"}}
					}
			}
		};		
	}
}
