// Stand-in for Prism.Ioc's container registry and provider, over a Unity container as in Prism.Unity.Forms.
using System;
using System.Collections.Generic;
using Prism.Navigation;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterInstance<T>(T instance);

        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;

        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;
    }

    internal sealed class ContainerExtension : IContainerProvider, IContainerRegistry
    {
        internal readonly IUnityContainer Unity = new UnityContainer();

        // Navigation name -> page type and, where given, view model type.
        internal readonly Dictionary<string, (Type View, Type ViewModel)> Pages = new Dictionary<string, (Type, Type)>();

        public T Resolve<T>() => Unity.Resolve<T>();

        public object Resolve(Type type) => Unity.Resolve(type);

        // A view model for a page gets a navigation service that navigates from that page.
        internal object ResolveFor(Type type, Page page) =>
            Unity.Resolve(type, new DependencyOverride(typeof(INavigationService), new PageNavigationService(page)));

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            Unity.RegisterType<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            Unity.RegisterSingleton<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            Unity.RegisterInstance(instance);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            // The page is recorded only in this table here, while Prism also registers the page
            // type in the container under the navigation name.
            Pages[name ?? typeof(TView).Name] = (typeof(TView), null);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            Pages[name ?? typeof(TView).Name] = (typeof(TView), typeof(TViewModel));
            return this;
        }
    }
}
