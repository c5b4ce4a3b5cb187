/*
 * Event-args holder for a root navigation request: a page name, Prism navigation parameters and
 * several flags, all freely settable, defaulting to null and false.
 */
using System;
using Prism.Navigation;

namespace Lorrorix.Events
{
    public class RootNavigationRequestedEventArgs : EventArgs
    {
        public NavigationParameters Parameters { get; set; }
        public string PageName { get; set; }
        public bool IsAnimated { get; set; }
        public bool IsChildViewNavigation { get; set; }
        public bool IsBackNavigation { get; set; }
        public bool NavigateWithService { get; set; }
        public bool IgnoreStackInsertation { get; set; }
    }
}
