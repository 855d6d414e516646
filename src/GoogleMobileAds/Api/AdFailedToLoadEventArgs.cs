using System;

namespace GoogleMobileAds.Api
{
    // Defines the event arguments given with an AdFailedToLoad event.
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Message stays null unless the raiser sets it.
        /// </summary>
        public AdFailedToLoadEventArgs() { }
        // The message describing why the ad failed to load.
        public string Message { get; set; }
    }
}
