/*
 * Builds the scenes in code. Register maps the three scene names to builder methods, and
 * BuildFirstScene creates the managers and their popups under a root kept across scene loads.
 * Hidden creates each object inactive, adds the component and writes its fields by reflection
 * through Set; Add then activates it, so a component has its fields before it awakes. Objects that
 * need more parts stay hidden until those parts exist. The static debugMail links the two phases,
 * so BuildFirstScene has to run before BuildGame, whose debug mail button calls into it.
 */
using System.Linq;
using System.Reflection;
using Offers;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the part of Unity's scenes: the first scene's objects and one builder a scene, each
    /// creating the objects the scene's scripts use with their serialized fields set as the scene
    /// would set them. Art is blank.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The names Register binds to builders; the game scene's name differs from the "Game"
        /// object its builder creates.
        /// </summary>
        public const string LoadingScene = "Loading";
        public const string LobbyScene = "Lobby";
        public const string GameScene = "MythicMaiden";

        /// <summary>
        /// Set by BuildFirstScene and read by BuildGame for the debug mail button; null until the
        /// first scene is built.
        /// </summary>
        private static DebugMailController debugMail;

        public static void Register()
        {
            Engine.RegisterScene(LoadingScene, BuildLoading);
            Engine.RegisterScene(LobbyScene, BuildLobby);
            Engine.RegisterScene(GameScene, BuildGame);
        }

        /// <summary>
        /// The managers, which live through every level, their popups and StartSceneController.
        /// </summary>
        public static void BuildFirstScene()
        {
            var root = new GameObject { name = "Managers" };
            // The root and every child added under it survive scene loads; objects built with a
            // null parent are not covered.
            Object.DontDestroyOnLoad(root);

            Add<ScenesManager>(root, "ScenesManager");
            Add<LocalizationManager>(root, "LocalizationManager");
            Add<ApplicationManager>(root, "ApplicationManager");
            // Field names and values alternate. The GoogleAnalyticsV3 component is built inline as
            // another child and passed as the value of googleAnalyticsV3.
            Add<RaldanoBridge>(root, "RaldanoBridge", "defaultGameName", "Slots", "defaultTexture", new Texture2D(),
                "defaultSplash", new Texture2D(), "googleAnalyticsV3", Add<GoogleAnalyticsV3>(root, "GoogleAnalytics"));
            Add<PaymentManager>(root, "PaymentManager");
            var resources = Add<ResourcesManager>(root, "ResourcesManager");
            // A public field, so it is assigned directly rather than through Set, after both
            // objects are already active.
            resources.assetsBundlesManager = Add<AssetsBundlesManager>(root, "AssetsBundlesManager");
            Add<FacebookManager>(root, "FacebookManager", "supportFacebook", true);
            Add<MinigamesManager>(root, "MinigamesManager");
            Add<DebugManager>(root, "DebugManager", "debugPrefabs", new string[0]);

            var popups = Add<PopupsManager>(root, "PopupsManager");
            // These popups come from Hidden and are not activated here, so they start off screen.
            // The labels and buttons inside them are active themselves but not active in the
            // hierarchy, so PrintScreen and the click and type lookups skip them until a popup is
            // shown.
            popups.inGamePopups = new PopupsManager.InGamePopups { levelPopup = LevelPopup(root) };
            popups.adPopups = new PopupsManager.AdPopups { adPopupFullScreen = AdPopup(root) };
            popups.facebookPopups = new PopupsManager.FacebookPopups
            {
                invitesOfferPopup = OfferPopup(root, "InvitesOfferPopup"),
                invitesOfferPopupDozer = OfferPopup(root, "InvitesOfferPopupDozer"),
                invitesConfirmationPopup = ConfirmationPopup(root),
            };
            popups.gameIsBeingDownloadedPopup = Hidden<Popup>(root, "GameIsBeingDownloadedPopup");
            Add<UILabel>(popups.gameIsBeingDownloadedPopup.gameObject, "DownloadingLabel").text = "Downloading the game";

            var timer = Hidden<TimerView>(root, "TimerIcon");
            Set(timer, "button", Add<UIButton>(timer.gameObject, "TimerButton"), "timeLabel", Add<UILabel>(timer.gameObject, "TimerLabel"));
            // The popup template and the wait icon stay hidden; the wait icon is a bare object,
            // passed as its GameObject.
            Add<OffersManager>(root, "OffersManager", "popupTemplate", Hidden<AnimatedPopup>(root, "PopupTemplate"),
                "timerIcon", timer, "waitIcon", Hidden<Transform>(root, "WaitIcon").gameObject);

            debugMail = Add<DebugMailController>(root, "DebugMail");
            // The mail view is hidden, so its inputs and SendButton cannot be typed into or
            // clicked until the view is shown.
            var view = Hidden<Transform>(debugMail.gameObject, "DebugMailView");
            Set(debugMail, "mail", Add<UIInput>(view.gameObject, "MailInput"), "message", Add<UIInput>(view.gameObject, "MessageInput"),
                "view", view.gameObject);
            // EventDelegate.Set hooks Send to the button's onClick, which the console click
            // command invokes.
            EventDelegate.Set(Add<UIButton>(view.gameObject, "SendButton").onClick, debugMail.Send);

            // Created last and at the top level, so every manager above already exists when it
            // awakes; the Managers root does not keep it.
            Add<StartSceneController>(null, "StartSceneController");
        }

        public static void BuildLoading()
        {
            var scene = new GameObject { name = "Loading" };
            // The loading and lobby scenes only show the application name through a template; the
            // lobby's is upper-cased.
            Add<ApplicationNameLabel>(scene, "LoadingLabel", "template", "{0} is loading", "toUpper", false);
        }

        public static void BuildLobby()
        {
            var scene = new GameObject { name = "Lobby" };
            Add<ApplicationNameLabel>(scene, "LobbyLabel", "template", "{0} lobby", "toUpper", true);
        }

        /// <summary>
        /// The slot screen: reels, coins, diamonds, bet, spin, gift coins, buy coins, the doubler, the
        /// Facebook invite and the debug mail.
        /// </summary>
        public static void BuildGame()
        {
            var scene = new GameObject { name = "Game" };
            // One template card for each symbol key from 0 to 8; the key equal to
            // Constants.SCATTER_VALUE gets a Scatter with its own animation. The templates have no
            // parent and are switched off, so they never show; CardsFactory clones them by key and
            // activates the clones.
            var cards = new Card[9];
            for (var key = 0; key < cards.Length; key++)
            {
                cards[key] = key == Constants.SCATTER_VALUE
                    ? Add<Scatter>(null, "Card" + key, "specialAnimation", new GameObject { name = "ScatterAnimation" }.AddComponent<Animation>())
                    : Add<Card>(null, "Card" + key);
                cards[key].gameObject.SetActive(false);
            }
            var factory = Add<CardsFactory>(scene, "CardsFactory", "cards", cards);
            var slots = Add<SlotsController>(scene, "Slots", "freeSpinParticles", Add<ParticleSystem>(scene, "FreeSpinParticles"),
                "background", Add<Background>(scene, "Background", "normalBackground", Add<Transform>(scene, "NormalBackground").gameObject,
                    "freeSpinBackground", Add<Transform>(scene, "FreeSpinBackground").gameObject));
            // Five columns, each with its own grid and a start delay of 0.1 second per column; for
            // example, Column3 gets a delay of 0.3.
            slots.columns = Enumerable.Range(0, 5).Select(col => Add<SlotColumnView>(scene, "Column" + col, "cardsFactory", factory,
                "columnGrid", Add<Transform>(scene, "Grid" + col), "delay", col * 0.1f)).ToArray();

            var doubler = Add<DoublerButtonController>(scene, "DoublerButton");
            // The button sits on the doubler's own object, so "click DoublerButton" reaches it.
            doubler.gameObject.AddComponent<UIButton>();
            Add<UILabel>(doubler.gameObject, "DoublerLabel").text = "Double";
            var buyCoins = Add<BuyCoinsController>(scene, "BuyCoins", "animationComponent", Add<Animation>(scene, "BuyCoinsAnimation"));
            buyCoins.buyCoinsButton = Add<UIButton>(scene, "BuyCoinsButton");
            var coins = Add<CoinsController>(scene, "Coins", "animationDuration", 0.5f, "delayBeforeFX", 0.5f,
                "odometer", Add<Odometer>(scene, "Odometer", "label", Add<UILabel>(scene, "OdometerLabel")),
                "winLabel", Add<UILabel>(scene, "WinLabel"), "doubleButton", doubler, "coinsFX", Add<ParticleSystem>(scene, "CoinsFX"),
                "buyCoinsController", buyCoins,
                "coinsAnimation", Add<CoinsAnimation>(scene, "CoinsAnimation", "label", Hidden<UILabel>(scene, "CoinsAnimationLabel")));
            // The two controllers refer to each other, so buyCoins is built first and given coins
            // once coins exists.
            Set(buyCoins, "coinsController", coins);

            // Three rows of five diamond animations, named by row and then column, from Diamond00
            // to Diamond24.
            var rows = Enumerable.Range(0, 3).Select(row => new DiamondsAnimationsRow
            {
                cardsAnimations = Enumerable.Range(0, 5).Select(col => DiamondsAnimation(scene, "Diamond" + row + col)).ToArray()
            }).ToArray();
            var progress = Add<DiamondsProgressBar>(scene, "DiamondsProgressBar", "format", DiamondsProgressBar.DiamondText.Value,
                "label", Add<UILabel>(scene, "DiamondsLabel"), "progressBar", Add<UISlider>(scene, "DiamondsSlider"),
                "runningLine", Add<RunningLine>(scene, "RunningLine", "label", Add<UILabel>(scene, "RunningLineLabel"), "speed", 200f),
                "timeAfterIdleToShowRunningLine", 10f, "timeBetweenRunningLineRepeating", 30f);
            var diamonds = Add<DiamondsController>(scene, "Diamonds", "animationDuration", 0.5f, "delayBeforeFX", 0.5f,
                "diamondsAnimation", DiamondsAnimation(scene, "SpinDiamond"), "diamondsAnimationsRows", rows,
                "diamondsFX", Add<ParticleSystem>(scene, "DiamondsFX"), "levelLabel", Add<UILabel>(scene, "LevelLabel"),
                "progressBar", progress);

            var bet = Add<BetController>(scene, "Bet", "betDownButton", Add<UIButton>(scene, "BetDownButton"),
                "betUpButton", Add<UIButton>(scene, "BetUpButton"), "betLabel", Add<UILabel>(scene, "BetLabel"));
            var spinButton = Add<UIButton>(scene, "SpinButton");
            // Kept hidden while its Animation and particle child are added, then activated, so
            // both exist when it awakes. Its button is the separate SpinButton object, which is
            // what "click SpinButton" finds.
            var spin = Hidden<SpinButtonController>(scene, "SpinButtonController", "button", spinButton);
            spin.gameObject.AddComponent<Animation>();
            Add<ParticleSystem>(spin.gameObject, "SpinButtonParticles");
            spin.gameObject.SetActive(true);
            // The glow and its fill helper sit under the spin button.
            Animated<UISprite, AnimatedFillSprite>(spinButton.gameObject, "SpinButtonGlow");

            var gift = Add<UIButton>(scene, "GiftButton");
            Add<GiftCoinsController>(scene, "GiftCoins", "animationDelay", 0.5f, "buttons", new[] { gift },
                "coinsController", coins, "giftLabel", Add<UILabel>(scene, "GiftLabel"), "mainAnimation", Add<Animation>(scene, "GiftAnimation"));
            Add<GiftTimeLabel>(scene, "GiftTimeLabel", "template", "{0}");
            Animated<UITexture, AnimatedFillTexture>(gift.gameObject, "GiftTimeFill");

            Add<AnimatedOffset>(scene, "ReelsShine").material = new Material();
            Animated<UIPanel, AnimatedPanelClip>(scene, "WinLine");
            Animated<UIPanel, AnimatedPanelClipY>(scene, "FreeSpinsBanner");

            Add<UIBridge>(scene, "UIBridge", "betController", bet, "coinsController", coins, "diamondsController", diamonds,
                "spinButtonController", spin, "gameMechanic", GameLogic.GameLogicList.MythicMaiden);
            Add<SpinController>(scene, "SpinController", "slotsController", slots);

            // debugMail is the controller BuildFirstScene created, so the first scene has to be
            // built before this one.
            EventDelegate.Set(Add<UIButton>(scene, "InviteButton").onClick, Invite);
            EventDelegate.Set(Add<UIButton>(scene, "DebugMailButton").onClick, debugMail.Show);
        }

        /// <summary>
        /// The invite button's click: the invite, with its prize added to the balance when it ends.
        /// </summary>
        private static void Invite()
        {
            // Removing the handler before adding it keeps at most one AddInvitePrize subscribed,
            // however often the button is clicked.
            FacebookManager.Instance.RequestFinished -= AddInvitePrize;
            FacebookManager.Instance.RequestFinished += AddInvitePrize;
            FacebookManager.Instance.Invite("start");
        }

        private static void AddInvitePrize(long prize)
        {
            // The handler unsubscribes on the first finished request, so a prize is added at most
            // once per click; a prize of zero or less adds nothing.
            FacebookManager.Instance.RequestFinished -= AddInvitePrize;
            if (prize > 0)
            {
                CoinsController.Instance.AddCoins(prize);
            }
        }

        /// <summary>
        /// Each popup builder creates the popup hidden, so Set fills its fields before it awakes,
        /// and gives it active child labels and buttons. OfferPopup prefixes the children with its
        /// own name, so the two invite offers get distinct names such as
        /// InvitesOfferPopupAcceptButton.
        /// </summary>
        private static LevelPopup LevelPopup(GameObject root)
        {
            var popup = Hidden<LevelPopup>(root, "LevelPopup");
            Set(popup, "levelLabel", Add<UILabel>(popup.gameObject, "LevelPopupLevelLabel"),
                "bonusLabel", Add<UILabel>(popup.gameObject, "BonusLabel"), "collectButton", Add<UIButton>(popup.gameObject, "CollectButton"));
            return popup;
        }

        private static AdPopup AdPopup(GameObject root)
        {
            var popup = Hidden<AdPopup>(root, "AdPopup");
            Set(popup, "texture", Add<UITexture>(popup.gameObject, "AdPopupTexture"), "nameLabel", Add<UILabel>(popup.gameObject, "AdPopupNameLabel"),
                "launchButton", Add<UIButton>(popup.gameObject, "AdPopupLaunchButton"), "closeButton", Add<UIButton>(popup.gameObject, "AdPopupCloseButton"));
            return popup;
        }

        private static OfferPopup OfferPopup(GameObject root, string name)
        {
            var popup = Hidden<OfferPopup>(root, name);
            Set(popup, "prizeLabel", Add<UILabel>(popup.gameObject, name + "PrizeLabel"), "textLabel", Add<UILabel>(popup.gameObject, name + "TextLabel"),
                "acceptButton", Add<UIButton>(popup.gameObject, name + "AcceptButton"), "closeButton", Add<UIButton>(popup.gameObject, name + "CloseButton"));
            return popup;
        }

        private static PurchaseConfirmationPopup ConfirmationPopup(GameObject root)
        {
            var popup = Hidden<PurchaseConfirmationPopup>(root, "InvitesConfirmationPopup");
            Set(popup, "prizeLabel", Add<UILabel>(popup.gameObject, "InvitesConfirmationPrizeLabel"),
                "textLabel", Add<UILabel>(popup.gameObject, "InvitesConfirmationTextLabel"),
                "okButton", Add<UIButton>(popup.gameObject, "InvitesConfirmationOkButton"));
            return popup;
        }

        private static DiamondsAnimation DiamondsAnimation(GameObject parent, string name)
        {
            // The Animation lives on a separate top-level object named after the animation, not
            // under parent.
            return Add<DiamondsAnimation>(parent, name, "animationComponent", new GameObject { name = name + "Animation" }.AddComponent<Animation>());
        }

        /// <summary>
        /// A widget with the helper that copies an animated field into it.
        /// </summary>
        private static void Animated<TWidget, THelper>(GameObject parent, string name) where TWidget : Component where THelper : Component
        {
            // The helper is added while the widget's object is still inactive, so both are present
            // when it is switched on.
            var widget = Hidden<TWidget>(parent, name);
            widget.gameObject.AddComponent<THelper>();
            widget.gameObject.SetActive(true);
        }

        public static T Add<T>(GameObject parent, string name, params object[] fields) where T : Component
        {
            // Fields are set while the object is inactive; only then is it switched on.
            var component = Hidden<T>(parent, name, fields);
            component.gameObject.SetActive(true);
            return component;
        }

        /// <summary>
        /// A new inactive object under parent with the component, its fields set from name and
        /// value pairs, as a scene sets them before the component awakes.
        /// </summary>
        public static T Hidden<T>(GameObject parent, string name, params object[] fields) where T : Component
        {
            var go = new GameObject { name = name };
            // The object is made inactive before AddComponent, so the component does not awake
            // until its fields are set.
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
            // Every GameObject already has a Transform, which AddComponent cannot add again, so
            // the existing one is returned.
            var component = typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
            Set(component, fields);
            return component;
        }

        /// <summary>
        /// fields alternates a field name and its value; for example, ("speed", 200f) sets speed to
        /// 200. An odd count runs past the end of the array on the last name.
        /// </summary>
        public static void Set(object target, params object[] fields)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            for (var i = 0; i < fields.Length; i += 2)
            {
                var type = target.GetType();
                // GetField does not return private fields declared in a base class, so the search
                // climbs the base types until one declares the name. A name that no type declares
                // ends with type set to null and a NullReferenceException.
                while (type.GetField((string)fields[i], flags) == null)
                {
                    type = type.BaseType;
                }
                type.GetField((string)fields[i], flags).SetValue(target, fields[i + 1]);
            }
        }
    }
}
