/*
 * Product identifiers and fixed strings for purchases and subscriptions, kept together as
 * constants.
 */
namespace JALRITO.Constants
{
    public static class IAP
    {
        public static string kPlatformPrefix
        {
            get
            {
                return "market://";
            }
        }

        public const string kSubscriptionYear = "jalrito_sub_year1";
        public const string kSubscriptionMonth = "jalrito_sub_monthly1";
        public const string kSubscriptionWeek = "jalrito_sub_week1";
        public const string kSubscriptionLifetime = "jalrito_lifetime1";
        public const string kRemoteLocalizationLink = "";
        public const string kFreeTrailFinished = "free_trial_finished";
    }
}
