/*
 * Holds static values for the app: a cached identity rotation, installer checks, the package names
 * of sister apps, and the product keys, preference keys and store links used for in-app purchases
 * and promotions. The platform properties read Application.installerName every time they are
 * accessed, so their result depends on how the running build was installed rather than on the
 * build itself.
 */
namespace CR.Constants
{
    using UnityEngine;

    public static class Utils
    {
        /// <summary>
        /// Quaternion is a struct, so the getter hands out a copy of this cached value and callers
        /// cannot change the shared field.
        /// </summary>
        static Quaternion m_quaternionIdentity = Quaternion.identity;

        public static Quaternion quaternionIdentity
        {
            get
            {
                return m_quaternionIdentity;
            }
        }
    }

    public static class App
    {
        public static bool kIsAmazonPlatform
        {
            get
            {
                // Requires an exact ordinal match with one store's installer name. kPlatformPrefix
                // below uses Contains instead, so the two can disagree for an installer name that
                // only contains that text.
                return Application.installerName.Equals("com.amazon.venezia", System.StringComparison.Ordinal);
            }
        }

        public static string kTomPackageName
        {
            get
            {
                return "com.example.games.tomthetowtruck";
            }
        }

        public static string kCarlPackageName
        {
            get
            {
                return "com.example.games.carlthesupertruck.roadworks";
            }
        }

        public static string kEvraLioTVPackageName
        {
            get
            {
                return "com.example.games.evraliotv2";
            }
        }
    }

    public static class IAP
    {
        #region Constants

        public const string kCurrent_promotion_ID = "current_promotion_ID";
        public const string kLast_promotion_ID = "last_promotion_ID";
        public const string kProduct = "product";
        public const string kProductIDFullProductGlobal = "full_product";
        public const string kProductIDFullProductSales = "full_product_sales";
        /// <summary>
        /// kPremiumUser holds the same string as kProductIDFullProductGlobal, so both refer to one
        /// key.
        /// </summary>
        public const string kPremiumUser = "full_product";
        public const string kBulldozerAvailable = "cr_bulldozer_product";
        public const string kForeuseAvailable = "cr_foreuse_product";
        public const string kPelleteuseAvailable = "cr_pelleteuse_product";
        public const string Promotion_times_showed = "promotion_times_showed";
        public const string Remote_localization_link = "https://s3.amazonaws.com/example-studio-applications/Carl_Roadworks/carl_localization_remote.tsv";
        public const string Sales_link = "https://s3.amazonaws.com/example-studio-applications/Carl_Roadworks/carl_sales.tsv";

        #endregion

        #region Properties

        public static string kPlatformPrefix
        {
            get
            {
                // Picks one of two store URI schemes, depending on whether the installer name
                // contains that store's package name. Any other installer gets the second scheme.
                return (Application.installerName.Contains("com.amazon.venezia") ? "amzn://" : "market://");
            }
        }

        public static string kDefaultUrl
        {
            get
            {
                return "https://studio.example/";
            }
        }

        public static string kTomStoreUrl
        {
            get
            {
                // These store links hard-code the second scheme and do not use kPlatformPrefix, so
                // they stay the same whichever store installed the app.
                return "market://details?id=com.example.games.tomthetowtruck&referrer=utm_source%3DEvraLioTV%26utm_medium%3DOtherGames%26utm_term%3DApp%26utm_content%3DTomtheTowTruck%26utm_campaign%3DOtherGames";
            }
        }

        public static string kCarlStoreUrl
        {
            get
            {
                return "market://details?id=com.example.games.carlthesupertruck.roadworks&referrer=utm_source%3DEvraLioTV%26utm_medium%3DOtherGames%26utm_term%3DApp%26utm_content%3DRoadworks%26utm_campaign%3DOtherGames";
            }
        }

        public const string kBuyFullProduct = "key_not_implemented";
        /// <summary>
        /// Holds the same address as Remote_localization_link above.
        /// </summary>
        public const string kRemoteLocalizationLink = "https://s3.amazonaws.com/example-studio-applications/Carl_Roadworks/carl_localization_remote.tsv";

        #endregion
    }
}
