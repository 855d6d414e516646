// Stand-in for the ads plug-in.
using GoogleMobileAds.Common;

namespace GoogleMobileAds
{
    public class GoogleMobileAdsClientFactory
    {
        public static IMobileAdsClient MobileAdsInstance()
        {
            return new MobileAdsClient();
        }
    }

    class MobileAdsClient : IMobileAdsClient
    {
        public void Initialize(string appId)
        {
            System.Console.WriteLine("ads initialized " + appId);
        }
    }
}
