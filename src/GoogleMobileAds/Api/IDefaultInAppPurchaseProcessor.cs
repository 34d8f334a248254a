namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Unlike the custom processor, this one filters SKUs with IsValidPurchase and supplies the
    /// Android key for receipt validation. Completion goes through IInAppPurchaseResult.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Describes how to process a purchase from the app store.
        /// </summary>
        /// <param name="result">The result of a purchase. Use it to record purchases in the record step.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Describes whether a purchase id is valid for validation.
        /// </summary>
        /// <param name="sku">A product Identifier describing the purchase.</param>
        /// <returns>True, if the purchase id is a valid id format.</returns>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// The Android license key, which is used in validating In App Purchase receipts.
        /// </summary>
        string AndroidPublicKey { get; }
    }
}
