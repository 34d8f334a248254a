/*
 * Declares a purchase with a product id whose outcome is reported back through one of four
 * resolution values.
 */
namespace GoogleMobileAds.Api
{
    public enum PurchaseResolutionType
    {
       Failure = 0,
       Success = 1,
       Cancelled = 2,
       InvalidProduct = 3
    }

    public interface ICustomInAppPurchase
    {
        string ProductId { get; }

        void RecordResolution(PurchaseResolutionType resolution);
    }
}
