using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    // The central class for the Mobile Ads SDK. This class provides methods for
    // SDK initialization.
    public class MobileAds
    {
        /// <summary>
        /// Created once, the first time the class is used. The client is found by name at runtime;
        /// if that type or method is missing, every MobileAds call throws
        /// TypeInitializationException.
        /// </summary>
        private static readonly IMobileAdsClient client = GetMobileAdsClient();

        public static void Initialize(string appId)
        {
            client.Initialize(appId);
        }

        private static IMobileAdsClient GetMobileAdsClient()
        {
            Type type = Type.GetType("GoogleMobileAds.GoogleMobileAdsClientFactory,Assembly-CSharp");
            var method = type.GetMethod("MobileAdsInstance",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            return (IMobileAdsClient) method.Invoke(null, null);
        }
    }
}
