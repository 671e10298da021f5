namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;
    using System;

    /// <summary>
    /// The client used to communicate with IAdLoader implementations.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Loads an ad.
        /// </summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Occurs when an <see cref="IAdLoaderClient"/> received a
        /// CustomNative ad.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Occurs when an <see cref="IAdLoaderClient"/> has failed to
        /// receive an ad.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    }
}
