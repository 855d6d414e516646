using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
    // A representation of a mediation network to be used in AdMob mediation.
    public abstract class MediationExtras
    {
        /// <summary>
        /// Only subclasses can assign Extras, and it stays null until one does.
        /// </summary>
        public Dictionary<string, string> Extras { get; protected set; }

        protected MediationExtras() { }

        // The name of the mediation extras builder class on Android.
        public abstract string AndroidMediationExtraBuilderClassName { get; }

        // The name of the mediation extras builder class on iOS.
        public abstract string IOSMediationExtraBuilderClassName { get; }
    }
}
