// Stand-in for the ads plug-in.
namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd
    {
    }
}
