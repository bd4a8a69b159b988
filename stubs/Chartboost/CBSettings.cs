// Stands in for the Chartboost SDK's CBSettings (the app ids and secrets set in the editor).
// A plain stand-in: each value comes from an environment variable, else a plain stand-in value.
using System;

namespace ChartboostSDK
{
    public class CBSettings
    {
        public static string getAndroidAppId()
        {
            return Setting("PROGRAM_CB_ANDROID_APP_ID", "stand-in-android-app");
        }

        public static string getAndroidAppSecret()
        {
            return Setting("PROGRAM_CB_ANDROID_APP_SECRET", "stand-in-android-secret");
        }

        public static string getAmazonAppId()
        {
            return Setting("PROGRAM_CB_AMAZON_APP_ID", "stand-in-amazon-app");
        }

        public static string getAmazonAppSecret()
        {
            return Setting("PROGRAM_CB_AMAZON_APP_SECRET", "stand-in-amazon-secret");
        }

        private static string Setting(string name, string standInValue)
        {
            return Environment.GetEnvironmentVariable(name) ?? standInValue;
        }
    }
}
