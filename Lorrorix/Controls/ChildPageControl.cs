/*
 * Swaps its Content to a named child view, building each view and view model once through the
 * Prism container and reusing them later. A change to the name or the parameters only posts Apply
 * to the main thread, and the pending flag drops further changes until Apply runs, so it reads
 * both settled values at once. Apply then notifies the view being left and shows the new one. A
 * first visit gets OnNavigatedTo and a return gets OnViewReAppearing, while OnRecurringNavigatedTo
 * follows every time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lorrorix.Attributes;
using Lorrorix.ViewModels;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Lorrorix.Controls
{
    /// <summary>
    /// Shows the child view named by ChildViewName (a view of Lorrorix.Views), with the view model
    /// that its ChildViewModel attribute names, both made through the container and kept for
    /// later visits. The change is applied on the main thread once the bound values have settled,
    /// so a name and its parameters set one after the other arrive together.
    /// </summary>
    public class ChildPageControl : ContentView
    {
        /// <summary>
        /// Both this property and NavigationParameters route their changes to OnNavigationChanged,
        /// so setting either one schedules an Apply.
        /// </summary>
        public static readonly BindableProperty ChildViewNameProperty = BindableProperty.Create(nameof(ChildViewName), typeof(string), typeof(ChildPageControl), null, BindingMode.TwoWay, propertyChanged: OnNavigationChanged);
        public static readonly BindableProperty ChildViewTitleProperty = BindableProperty.Create(nameof(ChildViewTitle), typeof(string), typeof(ChildPageControl));
        public static readonly BindableProperty CurrentViewBaseProperty = BindableProperty.Create(nameof(CurrentViewBase), typeof(IChildViewBase), typeof(ChildPageControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty NavigationParametersProperty = BindableProperty.Create(nameof(NavigationParameters), typeof(NavigationParameters), typeof(ChildPageControl), propertyChanged: OnNavigationChanged);

        /// <summary>
        /// Cache of built views, keyed by view name. InitiateView fills it, and Apply reads it to
        /// find the view being left.
        /// </summary>
        private readonly Dictionary<string, (ChildView View, ChildBaseViewModel ViewModel)> _views = new Dictionary<string, (ChildView, ChildBaseViewModel)>();
        private readonly HashSet<string> _visited = new HashSet<string>();
        private string _shownName;
        private NavigationParameters _shownParameters;
        /// <summary>
        /// Stays true from the moment an Apply is posted until that Apply starts, so several
        /// property changes in a row post only one Apply.
        /// </summary>
        private bool _applyPending;

        public string ChildViewName
        {
            get => (string)GetValue(ChildViewNameProperty);
            set => SetValue(ChildViewNameProperty, value);
        }

        public string ChildViewTitle
        {
            get => (string)GetValue(ChildViewTitleProperty);
            set => SetValue(ChildViewTitleProperty, value);
        }

        public IChildViewBase CurrentViewBase
        {
            get => (IChildViewBase)GetValue(CurrentViewBaseProperty);
            set => SetValue(CurrentViewBaseProperty, value);
        }

        public NavigationParameters NavigationParameters
        {
            get => (NavigationParameters)GetValue(NavigationParametersProperty);
            set => SetValue(NavigationParametersProperty, value);
        }

        /// <summary>
        /// Builds the named view and its view model ahead of their first visit.
        /// </summary>
        public (ChildView View, ChildBaseViewModel ViewModel) InitiateView(string viewName)
        {
            lock (_views)
            {
                if (_views.TryGetValue(viewName, out var built))
                {
                    return built;
                }

                var container = PrismApplicationBase.Current.Container;
                // throwOnError is true, so a name with no matching type in Lorrorix.Views throws
                // here, and Apply logs the exception.
                var viewType = typeof(ChildPageControl).Assembly.GetType($"Lorrorix.Views.{viewName}", true);
                var view = (ChildView)container.Resolve(viewType);
                // The view type must carry ChildViewModelAttribute. The type that attribute names
                // is resolved and then set as the view's BindingContext.
                var viewModel = (ChildBaseViewModel)container.Resolve(viewType.GetCustomAttribute<ChildViewModelAttribute>().ViewModelType);
                view.BindingContext = viewModel;
                _views[viewName] = (view, viewModel);
                return (view, viewModel);
            }
        }

        private static void OnNavigationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ChildPageControl)bindable;
            if (control._applyPending)
            {
                return;
            }

            control._applyPending = true;
            Device.BeginInvokeOnMainThread(control.Apply);
        }

        private async void Apply()
        {
            // The flag is cleared before the values are read, so a change that arrives while this
            // Apply is awaiting posts another Apply.
            _applyPending = false;
            var name = ChildViewName;
            var parameters = NavigationParameters;
            try
            {
                // When the shown name is set again with null parameters, or with the parameters
                // already shown, Apply returns here. A new parameters object under the same name
                // skips the switch below and reaches only OnRecurringNavigatedTo.
                if (string.IsNullOrWhiteSpace(name) || (name == _shownName && (parameters == null || parameters == _shownParameters)))
                {
                    return;
                }

                _shownParameters = parameters;
                var (view, viewModel) = InitiateView(name);
                if (name != _shownName)
                {
                    // The view being left is told before Content changes, and it receives the new
                    // parameters rather than the ones it was shown with.
                    if (_shownName != null && _views.TryGetValue(_shownName, out var left))
                    {
                        left.ViewModel.OnNavigatedFrom(parameters);
                        left.View.OnViewDisappearing();
                    }

                    _shownName = name;
                    Content = view;
                    CurrentViewBase = viewModel;
                    App.ActiveChildVM = viewModel;

                    // HashSet.Add returns true only for a name not seen before, and that is what
                    // selects OnNavigatedTo for a first visit.
                    if (_visited.Add(name))
                    {
                        await viewModel.OnNavigatedTo(parameters);
                    }
                    else
                    {
                        view.OnViewReAppearing();
                    }
                }

                await viewModel.OnRecurringNavigatedTo(parameters);
            }
            catch (Exception ex)
            {
                // Apply is async void, so exceptions from building the view or from the view
                // model's hooks are caught and logged here instead of escaping.
                App.LogError($"{nameof(ChildPageControl)}.{nameof(Apply)}: {ex.Message}", ex);
            }
        }
    }
}
