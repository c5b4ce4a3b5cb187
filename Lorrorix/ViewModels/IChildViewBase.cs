using System;
using Lorrorix.Events;

namespace Lorrorix.ViewModels
{
    /// <summary>
    /// What MainPage's title bar and navigation need from the view model of the child view it shows.
    /// </summary>
    public interface IChildViewBase
    {
        event EventHandler<bool> ShowRefreshUpdated;
        event EventHandler<bool> ShowTitleBarUpdated;
        event EventHandler<bool> IsRefreshEnableUpdated;
        event EventHandler<string> ChildViewTitleUpdated;
        event EventHandler<RootNavigationRequestedEventArgs> RootNavigationRequested;

        string Title { get; }

        void InvokeRefreshClick();
    }
}
