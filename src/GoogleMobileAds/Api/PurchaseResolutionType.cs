/*
 * Four purchase outcomes with fixed values, Failure 0 through InvalidProduct 3.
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
}
