using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The type native ad that can be requested.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Native custom template ad.
        /// </summary>
        CustomTemplate = 0
    }
}
