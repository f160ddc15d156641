// Stand-in for Prism.Forms' Prism.Navigation and Prism.Services: navigation by registered page names on Application.Current.MainPage, and alerts.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Prism.Autofac;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class NavigationParameters : Dictionary<string, object> { }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);
        void OnNavigatedTo(NavigationParameters parameters);
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name, NavigationParameters parameters = null);
        Task GoBackAsync(NavigationParameters parameters = null);
    }

    public class NavigationService : INavigationService
    {
        // The pages shown: the main page, a master-detail's detail, a navigation page's top page.
        internal static IEnumerable<Page> Chain(Page page)
        {
            for (; page != null; page = (page as FlyoutPage)?.Detail ?? (page as NavigationPage)?.CurrentPage)
                yield return page;
        }

        // An absolute path ("/A/B/C") replaces the main page, each page built around the one after it;
        // a name is pushed on the current navigation page.
        public async Task NavigateAsync(string name, NavigationParameters parameters = null)
        {
            var app = (PrismApplication)Application.Current;
            var from = Chain(app.MainPage).LastOrDefault();
            // A plain name is pushed on the last NavigationPage shown and throws when there is
            // none, where Prism would show the page modally.
            if (name.StartsWith("/"))
            {
                Page child = null;
                foreach (var segment in name.Trim('/').Split('/').Reverse())
                {
                    var page = app.Container.ResolveNamed<Page>(segment, new TypedParameter(typeof(Page), child));
                    if (page is FlyoutPage flyout) flyout.Detail = child;
                    child = page;
                }
                app.MainPage = child;
            }
            else
                await Chain(app.MainPage).OfType<NavigationPage>().Last().PushAsync(app.Container.ResolveNamed<Page>(name));
            Notify(from, parameters);
        }

        public async Task GoBackAsync(NavigationParameters parameters = null)
        {
            var chain = Chain(Application.Current.MainPage).ToList();
            await chain.OfType<NavigationPage>().Last().PopAsync();
            Notify(chain.Last(), parameters);
        }

        static void Notify(Page from, NavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            (from?.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters);
            foreach (var viewModel in Chain(Application.Current.MainPage).Select(p => p.BindingContext).Distinct().OfType<INavigatedAware>())
                viewModel.OnNavigatedTo(parameters);
        }
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            Navigation.NavigationService.Chain(Application.Current.MainPage).Last().DisplayAlert(title, message, cancelButton);
    }
}
