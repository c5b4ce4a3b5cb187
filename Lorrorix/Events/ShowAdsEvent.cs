/*
 * Five Prism events with no payload and no members, so each subscriber receives only the fact that
 * it fired.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ReloadAdsEvent : PubSubEvent
    {

    }

    public class ExitFullScreenEvent : PubSubEvent
    {

    }

    public class AppLoadedEvent : PubSubEvent
    {

    }

    public class ShowInterstitialAdEvent : PubSubEvent
    {

    }

    public class ShowDetailBannerAdEvent : PubSubEvent
    {

    }
}
