namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A result exposes only the product id, and FinishPurchase is the only completion call
    /// offered.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        string ProductId { get; }

    /// <summary>
        /// Designates that a purchase being processed is complete and successful.
        ///
    /// Purchases that are not finished can neither be confirmed nor consumed by the processor.
    /// If an app store can issue refunds, unfinished purchases can be considered pending (or deferred).
    /// </summary>
        void FinishPurchase();
    }
}
