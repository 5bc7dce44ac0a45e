// Stand-in for Prism.Forms' application base: it builds the container, lets the platform and the
// app register their types, then calls OnInitialized, where the app navigates to its first page.
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase() : this(null)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            var container = CreateContainerExtension();
            Container = container;
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = new PageNavigationService(container, null);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>Navigates from the page on screen (absolute names replace MainPage).</summary>
        protected INavigationService NavigationService { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected abstract void OnInitialized();
    }
}
