/*
 * Plain data classes whose field initializers supply defaults for offer popups, such as element
 * ids for the timer and animation and sound keys. timerData, actionsData, confirmPopup and
 * prefabData start null.
 */
namespace Offers
{	
	public class TimerData
	{
		public bool fullFormat;
		public bool supportTray = true;
		public string timeLabelId = "Timer";
		public string ordinaryBlockId = "OrdinaryBlock";
		public string clockBlockId = "ClockBlock";
		public string clockBlockTimeIsUpId = "ClockBlockTimeIsUp";
		public string clockTextId = "ClockText";
	}

	public class AdData
	{
		public string[] adProviders;
		public string adType;
	}
	
	public class OfferUIData
	{
		public TimerData timerData = null;
		public ActionData[] actionsData = null;
		/// <summary>
		/// Holds another OfferUIData, so a popup can nest its confirmation.
		/// </summary>
		public OfferUIData confirmPopup;
		public PrefabData prefabData;
		public string hideAnimationName = "Hide Fall";
		public string showAnimationName = "Show Fall";
		public string soundKeyForHiding = "PopupHiding";
		public string soundKeyForShowing = "PopupShowing";
	}
}
