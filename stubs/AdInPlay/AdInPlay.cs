// Stand-in for the AdInPlay web ads plug-in (Plugins.AdInPlay): no ad is shown, no adblock is detected, the pre-roll promise completes at once.
using System;

namespace Plugins
{
    public class AdInPlay
    {
        public void HideAds()
        {
        }

        public void ShowBottomAds()
        {
        }

        public void ShowRightAds()
        {
        }

        public bool IsAdblockDetected()
        {
            return false;
        }

        public AdPromise ShowPreRollPromise()
        {
            return new AdPromise();
        }
    }

    public class AdPromise
    {
        public AdPromise Finally(Action onComplete)
        {
            onComplete();
            return this;
        }
    }
}
