/*
 * Scrolls the favorites list back to its first item whenever a ScrollToTopEvent is published
 * through the injected Prism event aggregator. The handler is subscribed when the view reappears
 * and unsubscribed when it disappears, so it acts only while the view is showing.
 */
using System;

using Lorrorix.Attributes;
using Lorrorix.ViewModels;

using Prism.Events;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Lorrorix.Controls;
using Lorrorix.Events;
using Lorrorix.Common;

namespace Lorrorix.Views
{
    [ChildViewModel(typeof(FavoritesViewModel), true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesView : ChildView
    {
        private readonly IEventAggregator _eventAggregator;
        public FavoritesView(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;
        }

        public override void OnViewReAppearing()
        {
            base.OnViewReAppearing();
            // The subscription is paired with the Unsubscribe in OnViewDisappearing.
            _eventAggregator.GetEvent<ScrollToTopEvent>()?.Subscribe(ScrollToTop);
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            _eventAggregator.GetEvent<ScrollToTopEvent>()?.Unsubscribe(ScrollToTop);
        }

        private void ScrollToTop()
        {
            try
            {
                // Index 0 is aligned to the top. Any exception is written to the console and
                // swallowed.
                colVwTitles.ScrollTo(0, position: ScrollToPosition.Start);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
