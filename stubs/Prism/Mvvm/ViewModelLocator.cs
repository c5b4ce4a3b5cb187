// Stand-in for Prism.Mvvm.ViewModelLocator: a view marked AutowireViewModel gets <Root>.ViewModels.<ViewName>ViewModel from the container.
using System;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutowireChanged);

        // XamlC takes the attached property's type from this getter.
        public static bool GetAutowireViewModel(BindableObject view) => (bool)view.GetValue(AutowireViewModelProperty);

        private static void OnAutowireChanged(BindableObject view, object oldValue, object newValue)
        {
            var container = PrismApplicationBase.Current?.Extension;
            var viewModel = ViewModelType(view.GetType());
            if ((bool)newValue && container != null && viewModel != null)
                view.BindingContext = container.ResolveFor(viewModel, view as Page);
        }

        // Lorrorix.Views.MainPage -> Lorrorix.ViewModels.MainPageViewModel
        internal static Type ViewModelType(Type view)
        {
            var ns = view.Namespace ?? "";
            var i = ns.IndexOf(".Views", StringComparison.Ordinal);
            // A view named FooView maps to FooViewViewModel here, where Prism gives FooViewModel,
            // and namespace parts after .Views are dropped here but kept by Prism.
            return i < 0 ? null : view.Assembly.GetType($"{ns.Substring(0, i)}.ViewModels.{view.Name}ViewModel");
        }
    }
}
