using System;
using System.Collections.Generic;
using UnityEngine;

namespace Offers
{
    /// <summary>
    /// One action of an offer popup. Its context maps keys such as "ButtonId" to the ids of the
    /// popup's UIElements, which the action binds to its buttons and labels; a context with
    /// "TitleText" also fills the element named by "TitleLabelId". Processed reports how the user
    /// ended the offer.
    /// </summary>
    public abstract class OfferPopupAction
    {
        private const string LogChannelName = "OFFERS_MANAGER";

        private readonly ActionData data;

        private readonly UIElement[] elements;

        private readonly List<UIButton> buttons = new List<UIButton>();

        private readonly List<UILabel> labels = new List<UILabel>();

        public event EventHandler<OfferActionEventArgs> Processed;

        protected OfferPopupAction(ActionData data, UIElement[] elements)
        {
            this.data = data;
            this.elements = elements;
            InitializeLabel("TitleLabelId", GetContextValue("TitleText"));
        }

        /// <summary>
        /// Makes the buttons and labels this action bound visible.
        /// </summary>
        public virtual void Show()
        {
            foreach (UIButton button in buttons)
            {
                button.gameObject.SetActive(true);
            }
            foreach (UILabel label in labels)
            {
                label.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Called when a timed offer runs out while the popup is open.
        /// </summary>
        public virtual void TimeOut()
        {
            Logger.LogFormat("Offer action {0} timed out", LogChannelName, GetType().Name);
        }

        /// <summary>
        /// Unbinds the buttons, so a click on a popup that is going away does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (UIButton button in buttons)
            {
                if (button != null)
                {
                    button.onClick.Clear();
                }
            }
            buttons.Clear();
            labels.Clear();
        }

        public UIElement GetUIElementById(string id)
        {
            if (elements != null && !string.IsNullOrEmpty(id))
            {
                foreach (UIElement element in elements)
                {
                    if (element != null && element.id == id)
                    {
                        return element;
                    }
                }
            }
            return null;
        }

        public GameObject GetGameObjectById(string id)
        {
            UIElement element = GetUIElementById(id);
            if (element != null)
            {
                return element.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Null when the context has no such key or the popup no element with that id.
        /// </summary>
        protected GameObject GetGameObjectFromContext(string contextKey)
        {
            return GetGameObjectById(GetContextValue(contextKey));
        }

        /// <summary>
        /// The context value as text; null when the action has no context or no such key.
        /// </summary>
        protected string GetContextValue(string contextKey)
        {
            object value;
            if (data != null && data.context != null && data.context.TryGetValue(contextKey, out value) && value != null)
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return null;
        }

        protected UIButton InitializeButton(string contextKey, EventDelegate.Callback callback)
        {
            UIButton button = null;
            GameObject gameObject = GetGameObjectFromContext(contextKey);
            if (gameObject != null)
            {
                button = gameObject.GetComponent<UIButton>();
                if (button != null)
                {
                    button.SetEventDelegate(callback);
                    buttons.Add(button);
                }
            }
            if (button == null)
            {
                Logger.LogErrorFormat("Offer action {0} has no button for {1}", LogChannelName, GetType().Name, contextKey);
            }
            return button;
        }

        /// <summary>
        /// Writes the text to the first label under the element the context key names; a layout
        /// without that key keeps its own text.
        /// </summary>
        protected UILabel InitializeLabel(string contextKey, string text)
        {
            GameObject gameObject = GetGameObjectFromContext(contextKey);
            if (gameObject == null || text == null)
            {
                return null;
            }
            UILabel[] found = gameObject.GetComponentsInChildren<UILabel>(true);
            if (found.Length == 0)
            {
                return null;
            }
            UILabel label = found[0];
            label.text = text;
            labels.Add(label);
            return label;
        }

        protected void OnProcessed(OfferActionEventArgs e)
        {
            var handler = Processed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Credits the coins and, in a game scene, rolls the balance on screen.
        /// </summary>
        protected void AddCoins(long coins)
        {
            CoinsController coinsController = CoinsController.Instance;
            if (coinsController != null)
            {
                coinsController.AddCoins(coins);
            }
            else
            {
                GameContext.GameLogic.Coins.Add(coins);
            }
        }
    }
}
