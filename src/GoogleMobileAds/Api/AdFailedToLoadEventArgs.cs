/*
 * Event data for an ad load failure, carrying its message.
 */
namespace GoogleMobileAds.Api {
    using System;
    

    public class AdFailedToLoadEventArgs : EventArgs {
        // Gets the error message from the load failure.
        public string Message { get; set; }
    }
}
