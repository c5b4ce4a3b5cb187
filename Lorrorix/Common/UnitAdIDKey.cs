/*
 * Holds ad unit ID strings as constants so ad views pick one by banner size or interstitial.
 */
namespace Lorrorix.Common
{
    public struct UnitAdIDKey
    {
        public const string BANNER = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
        public const string BANNER_SMALL_HEIGHT = "YOUR_ADMOB_BANNER_SMALL_HEIGHT_AD_UNIT_ID";
        public const string INTERSTITIAL = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
    }
}
