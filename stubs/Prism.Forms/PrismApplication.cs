// Stand-in for Prism.Autofac.Forms' PrismApplication: an Application on an Autofac container, with navigation by registered page names.
using Autofac;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Autofac
{
    public abstract class PrismApplication : Application
    {
        public IContainer Container { get; }

        protected INavigationService NavigationService { get; }

        protected PrismApplication()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
            builder.RegisterType<PageDialogService>().As<IPageDialogService>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            RegisterTypes(builder);
            Container = builder.Build();
            NavigationService = Container.Resolve<INavigationService>();
            OnInitialized();
        }

        protected abstract void RegisterTypes(ContainerBuilder builder);

        protected abstract void OnInitialized();
    }

    public static class ContainerBuilderExtensions
    {
        // The page under its class name, and the view model that AutowireViewModel gives it.
        public static void RegisterForNavigation<TPage, TViewModel>(this ContainerBuilder builder) where TPage : Page
        {
            builder.RegisterType<TPage>().Named<Page>(typeof(TPage).Name);
            builder.RegisterType<TViewModel>();
            ViewModelLocator.ViewModels[typeof(TPage)] = typeof(TViewModel);
        }
    }
}
