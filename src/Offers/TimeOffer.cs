using System;
using Newtonsoft.Json;

namespace Offers
{
    /// <summary>
    /// An offer with a time limit (OfferData.time, in seconds). Its timer starts the first time it
    /// is shown and runs on the clock, not on game time, so it keeps going while the game is paused
    /// or closed; the manager saves it as JSON and reads it back on the next start.
    /// </summary>
    public class TimeOffer
    {
        public TimeOffer(OfferItem offer)
        {
            Offer = offer;
        }

        [JsonIgnore]
        public string Id
        {
            get { return Offer.Id; }
        }

        public OfferItem Offer { get; set; }

        /// <summary>
        /// UTC moment the time runs out; set by StartTimer.
        /// </summary>
        [JsonProperty]
        public DateTime EndTime { get; private set; }

        [JsonProperty]
        public bool Started { get; private set; }

        [JsonIgnore]
        public TimerData TimerData
        {
            get { return Offer.UIData.timerData; }
        }

        [JsonIgnore]
        public bool IsSupportTray
        {
            get { return TimerData != null && TimerData.supportTray; }
        }

        /// <summary>
        /// Whole seconds left, rounded up; the full time before the timer starts and 0 once it has
        /// run out.
        /// </summary>
        [JsonIgnore]
        public long TimeLeft
        {
            get
            {
                if (!Started)
                {
                    return Offer.Data.time;
                }
                double seconds = Math.Ceiling((EndTime - DateTime.UtcNow).TotalSeconds);
                return seconds > 0 ? (long)seconds : 0L;
            }
        }

        public void StartTimer()
        {
            EndTime = DateTime.UtcNow.AddSeconds(Offer.Data.time);
            Started = true;
        }

        /// <summary>
        /// Minutes and seconds, e.g. "04:59".
        /// </summary>
        public string TimeLeftString()
        {
            return TimeLeftString(FormatUtility.TimeFormat.MS);
        }

        public string TimeLeftString(FormatUtility.TimeFormat format)
        {
            return FormatUtility.FormatTime(TimeLeft, format);
        }
    }
}
