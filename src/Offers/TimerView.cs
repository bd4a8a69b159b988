using System;
using UnityEngine;

namespace Offers
{
    /// <summary>
    /// The tray timer icon: while a timed offer is kept it shows the time left; a click asks for
    /// the offer again, and when the time runs out the icon hides and says so.
    /// </summary>
    public class TimerView : MonoBehaviour
    {
        [SerializeField]
        protected UIButton button;

        [SerializeField]
        protected UILabel timeLabel;

        private TimeOffer timeOffer;

        public event Action ButtonClick;

        public event Action TimerFinished;

        public bool IsShown
        {
            get;
            private set;
        }

        public void Show(TimeOffer offer)
        {
            timeOffer = offer;
            IsShown = true;
            button.SetEventDelegate(OnButtonClick);
            UpdateLabel();
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            IsShown = false;
            timeOffer = null;
            gameObject.SetActive(false);
        }

        protected void Update()
        {
            if (IsShown)
            {
                UpdateLabel();
                if (timeOffer.TimeLeft == 0L)
                {
                    Hide();
                    OnTimerFinished();
                }
            }
        }

        private void UpdateLabel()
        {
            timeLabel.text = timeOffer.TimeLeftString();
        }

        /// <summary>
        /// The icon goes away while its offer is open; the manager shows it again afterwards.
        /// </summary>
        private void OnButtonClick()
        {
            Hide();
            var handler = ButtonClick;
            if (handler != null)
            {
                handler();
            }
        }

        private void OnTimerFinished()
        {
            var handler = TimerFinished;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
