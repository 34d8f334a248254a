namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The processor decides the outcome itself and reports it through the purchase's
    /// RecordResolution.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Describes how to process a purchase from the app store.
        /// </summary>
        /// <param name="purchase">
        /// The result of a purchase, with information required to process it,
        /// and convenience methods to process it.
        /// </param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
