/*
 * Scrolls this view's title collection back to its first item whenever a ScrollToTopEvent is
 * published. The handler is subscribed when the view reappears and removed when it disappears.
 */
using Lorrorix.Controls;
using Lorrorix.Events;
using Prism.Events;
using System;
using Lorrorix.Attributes;
using Lorrorix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ChildViewModel(typeof(RecentTitlesViewModel), true)]
    public partial class RecentTitlesView : ChildView
    {
        readonly IEventAggregator _eventAggregator;
		public RecentTitlesView(IEventAggregator eventAggregator)
		{
			InitializeComponent();
            _eventAggregator = eventAggregator;
        }

		public override void OnViewReAppearing()
		{
			base.OnViewReAppearing();
            _eventAggregator
	            .GetEvent<ScrollToTopEvent>()
	            ?.Subscribe(ScrollToTop);
        }

		public override void OnViewDisappearing()
		{
			base.OnViewDisappearing();
			
			// Removes the ScrollToTop subscription added in OnViewReAppearing, so a hidden view no
			// longer reacts to the event.
			_eventAggregator
				.GetEvent<ScrollToTopEvent>()
				?.Unsubscribe(ScrollToTop);
		}

		void ScrollToTop()
		{
			try
			{
				// Index 0 with ScrollToPosition.Start brings the first item to the top; any
				// exception is written to the console instead of propagating.
				colVwTitles.ScrollTo(0, position: ScrollToPosition.Start, animate: true);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
	}
}
