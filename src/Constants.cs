/// <summary>
/// Holds compile-time constants grouped by concern in nested classes: a layer index, a scatter
/// value, action and ad-type names, audio cue names, context keys, effect names, numbered error
/// messages, social reward amounts, a debug hybrid catalog and the lobby group size. Every member
/// is const, so its value is copied into each caller when compiled, and a change takes effect only
/// once the callers are rebuilt. The reel code passes audio names such as REEL_STOP,
/// FX_REEL_STOP_BONUS and FX_REEL_STOP_DRUM_ROLL to AudioManager.PlaySound and
/// MasterAudio.StopAllOfSound.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Unity layer index; Unity only supports layers 0 to 31.
    /// </summary>
    public const int NGUI_LAYER = 9;
    public const int SCATTER_VALUE = 0;

    /// <summary>
    /// Action identifiers are plain strings, and C# string equality is ordinal and case-sensitive,
    /// so any == comparison against them needs the exact spelling.
    /// </summary>
    public class Action
    {
        public const string AD = "Ad";
        public const string BUY_COINS = "BuyCoins";
        public const string CLOSE = "Close";
        public const string CONFIRM = "Confirm";
        public const string FACEBOOK_CONNECT = "FacebookConnect";
    }

    /// <summary>
    /// The two ad kinds. Like every string here, they are matched by value.
    /// </summary>
    public class AdTypes
    {
        public const string INTERSTITIAL = "Interstitial";
        public const string REWARDED_VIDEO = "RewardedVideo";
    }

    /// <summary>
    /// Sound names handed to the audio calls. Several contain spaces or mixed case, and each must
    /// match the name registered with the audio system character for character.
    /// </summary>
    public class Audio
    {
        public class CardsOfFate
        {
            public const string CARDS_OF_FATE_INTRO_FX = "Cards of Fate - Intro FX";
            public const string CARDS_OF_FATE_MUSIC = "CardsOfFateMusic";
            public const string CRYSTAL_MAGIC_04 = "Crystal_Magic_04";
            public const string FIREBALL_IMPACT = "Fireball_Impact";
        }

        public class WheelOfFortune
        {
            public const string NEXT_WHEEL = "Next Wheel Sound";
            public const string PLAYLIST = "Wheel Of Fortune";
            public const string WHEEL_ROTATION = "Wheel Rotation Loop";
            public const string WHEEL_STOP = "Wheel Stop Sound";
        }

        public const string BIG_WIN = "big-win";
        public const string FIVE_OF_KIND = "five-of-kind";
        public const string FX_COIN_ADD = "fx-coin-add";
        /// <summary>
        /// The constant name and its value differ. Callers get the sound named by the value.
        /// </summary>
        public const string FX_DIAMONS_ADD = "exp-appear";
        public const string FX_REEL_STOP_BONUS = "fx-reel-stop-bonus";
        public const string FX_REEL_STOP_DRUM_ROLL = "fx-reel-stop-drum-roll";
        public const string FX_WIN = "fx-win";
        public const string MEGA_WIN = "mega-win";
        public const string MUSIC = "Music";
        /// <summary>
        /// Both popup sounds reuse win cue names with a suffix, so they name different sounds from
        /// WIN_LONG and WIN_MED.
        /// </summary>
        public const string NOTIFICATION_POPUP_1 = "win-long_4";
        public const string NOTIFICATION_POPUP_2 = "win-med_4";
        public const string REEL_STOP = "reel-stop";
        public const string WIN_LONG = "win-long";
        public const string WIN_MED = "win-med";
        public const string WIN_SHORT = "win-short";
    }

    /// <summary>
    /// Keys for context entries such as button, label and texture IDs. The key text is what gets
    /// matched, not the constant name.
    /// </summary>
    public class ContextKeys
    {
        public const string BUTTON_ID = "ButtonId";
        public const string DISABLED_BUTTON_ID = "DisabledButtonId";
        public const string LABEL_ID = "LabelId";
        /// <summary>
        /// The stored text is spelled differently from the constant name. Data keyed by hand must
        /// use this text.
        /// </summary>
        public const string LEVEL_LABEL_ID = "LavelLabelId";
        public const string REAL_PRODUCT_IS_LABEL_ID = "RealProductIsLabelId";
        public const string REAL_PRODUCT_WAS_LABEL_ID = "RealProductWasLabelId";
        public const string TEXTURE_ID = "TextureId";
        public const string TITLE_LABEL_ID = "TitleLabelId";

        public const string REWARD = "Reward";
        public const string MULTIPLIER = "Multiplier";
        public const string TITLE_TEXT = "TitleText";
        public const string LABEL_TEXT = "LabelText";

        public const string VIRTUAL_GAIN_MORE_PERCENTS_LABEL_ID = "VirtualGainMorePercentsLabelId";
        public const string VIRTUAL_GAIN_PERCENTS_LABEL_ID = "VirtualGainPercentsLabelId";
        public const string VIRTUAL_PRODUCT_IS_LABEL_ID = "VirtualProductIsLabelId";
        public const string VIRTUAL_PRODUCT_WAS_LABEL_ID = "VirtualProductWasLabelId";
    }

    public class Effects
    {
        public const string ANGLER_WILD = "AnglerWild";
        public const string STARBURST_WILD = "StarburstWild";
    }

	/// <summary>
	/// Error messages numbered 100 to 121, one constant per code. The code in the constant name
	/// identifies the error, and the text is for reading.
	/// </summary>
	public class Errors
	{
		public const string E_100 = "Error during raldano bridge function call";
		public const string E_101 = "Failed to read configuration from resources";
		public const string E_102 = "Error during HasOffers initialization";
		public const string E_103 = "Error during track event";
		public const string E_104 = "Error during payment manager initialization";
		public const string E_105 = "Error during billing connection";
		public const string E_106 = "Failed to consume product";
		public const string E_107 = "Failed to purchase product";
		public const string E_108 = "Failed to retrieve products";
		public const string E_109 = "Failed to send mail";
		public const string E_110 = "Failed to load configuration file";
		/// <summary>
		/// Has the same text as E_109, so only the code tells the two apart in a log.
		/// </summary>
		public const string E_111 = "Failed to send mail";
		public const string E_112 = "Sync info is null or empty";
		public const string E_113 = "Failed to deserialize json";
		public const string E_114 = "Name is null or empty";
		public const string E_115 = "Icon is null or empty";
		public const string E_116 = "Failed to load icon";
		public const string E_117 = "Transaction receipt is not valid";
		public const string E_118 = "Failed to load asset bundles configuration";
		public const string E_119 = "Time out without download progress";
		public const string E_120 = "Failed to load asset bundle";
		public const string E_121 = "Failed to load splash";
	}

	/// <summary>
	/// Reward amounts per game family for connecting and for inviting, typed long. In each family
	/// the connect prize is the larger, for example 20 against 5.
	/// </summary>
	public class Facebook
	{
		public const long DOZER_CONNECT_PRIZE = 20;
		public const long DOZER_INVITE_PRIZE = 5;
		public const long FRUIT_CONNECT_PRIZE = 3;
		public const long FRUIT_INVITE_PRIZE = 1;
		public const long SLOT_CONNECT_PRIZE = 20;
		public const long SLOT_INVITE_PRIZE = 5;
	}

	public class Hybrid
	{
		/// <summary>
		/// Verbatim string holding a JSON array of game entries for editor debugging; inside it
		/// each doubled quote is one quote character. Entries carry pckg, name, p_image, status,
		/// reward, splashUrl and splashPrefab. reward_unlocked and unorderedSync appear on only
		/// some entries, and several entries repeat the same pckg and name, so a reader cannot
		/// treat pckg as unique.
		/// </summary>
		public const string EDITOR_DEBUG_CONFIGURATION = @"[{ ""pckg"": ""com.demoreels.unicorn"", ""name"": ""Magic Unicorn"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-amazon.data"", ""status"": ""own"", ""reward"": ""500"", ""reward_unlocked"": ""true"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-amazon.data"", ""splashPrefab"": ""UnicornSplash"" }, { ""pckg"": ""com.samplestudio.piratequeen"", ""name"": ""Pirate Queen"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-diamonds2.data"", ""status"": ""in"", ""reward"": ""500"", ""reward_unlocked"": ""true"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-diamonds2.data"", ""splashPrefab"": ""OlympusSplash"" }, { ""pckg"": ""com.samplestudio.bears2"", ""name"": ""Snowy Slots"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-rhino.data"", ""status"": ""nin"", ""reward"": ""500"", ""reward_unlocked"": ""true"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-rhino.data"", ""splashPrefab"": ""TR29UnicornSplash"" }, { ""pckg"": ""com.UnityApps.dolphin3"", ""name"": ""Dolphin's Treasure"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-helloween2.data"", ""status"": ""nin"", ""reward"": ""500"", ""unorderedSync"": ""true"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-helloween2.data"", ""splashPrefab"": ""TR34Dolphin3Splash""},{ ""pckg"": ""com.UnityApps.Test1"", ""name"": ""Unity Test1"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-vegascasino2.data"", ""status"": ""nin"", ""reward"": ""500"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-vegascasino2.data"", ""splashPrefab"": ""TR30PharaohSplash"" },{ ""pckg"": ""com.UnityApps.Test1"", ""name"": ""Unity Test1"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-zeus2.data"", ""status"": ""nin"", ""reward"": ""500"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-zeus2.data"", ""splashPrefab"": ""TR31BeachPartySplash"" },{ ""pckg"": ""com.UnityApps.Test1"", ""name"": ""Unity Test1"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-tiger2.data"", ""status"": ""nin"", ""reward"": ""500"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-tiger2.data"", ""splashPrefab"": ""TR32Witch2Splash"" },{ ""pckg"": ""com.UnityApps.Test1"", ""name"": ""Unity Test1"", ""p_image"": ""http://cdn.reels.example/a_h_royal_casino_1_4/portal-panda2.data"", ""status"": ""nin"", ""reward"": ""500"", ""splashUrl"": ""http://cdn.reels.example/a_h_royal_casino_1_4/splash-panda2.data"", ""splashPrefab"": ""TR33CarnivalSplash"" }]";
	}

	public class HybridLobby
	{
		/// <summary>
		/// Group size for the hybrid lobby. With 10 items, integer division gives 10 / 4 = 2 full
		/// groups and 10 % 4 = 2 left over.
		/// </summary>
		public const int ITEMS_IN_GROUP = 4;
	}
}
