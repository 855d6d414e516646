using System;

namespace GoogleMobileAds.Api
{
    // A reward for the user for actions taken within the ad.
    public class Reward : EventArgs
    {
        /// <summary>
        /// Amount is a double, so fractional rewards pass through unrounded.
        /// </summary>
        public Reward() { }

        // The reward type (e.g. coins, points, etc.)
        public string Type { get; set; }

        // The amount of reward.
        public double Amount { get; set; }
    }
}
