/*
 * Event arguments that carry a custom native template ad.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class CustomNativeEventArgs : EventArgs
    {
        public CustomNativeEventArgs() { }
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
