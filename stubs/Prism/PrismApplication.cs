// Stand-in for Prism.Forms' PrismApplicationBase and Prism.Unity.Forms' PrismApplication: container, registrations, then OnInitialized.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Unity")]

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        internal readonly ContainerExtension Extension = new ContainerExtension();

        protected PrismApplicationBase()
        {
            Extension.RegisterInstance<IContainerProvider>(Extension);
            Extension.RegisterInstance<IContainerRegistry>(Extension);
            Extension.RegisterInstance<IEventAggregator>(new EventAggregator());
            Extension.Unity.RegisterFactory<INavigationService>(c => new PageNavigationService(null));
            NavigationService = new PageNavigationService(null);
            PageNavigationService.Watch(this);
            RegisterTypes(Extension);
            OnInitialized();
        }

        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container => Extension;

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
    }
}
