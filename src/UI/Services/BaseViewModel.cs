/*
 * Base for the page view models. It carries the loading state that UIServices sets and the overlay
 * shows, along with the navigation commands the pages share. Three commands navigate relative to
 * the current page. Logout instead clears the user from the session and goes to the absolute start
 * path. The navigation hooks are empty, so subclasses override only the ones they need.
 */
using Autofac;
using BasicApp.Session;
using Prism.Autofac;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace BasicApp.UI.Services
{
    public class BaseViewModel : BindableBase, INavigatedAware
    {
        // Where the app starts, and where logout goes.
        public const string StartPath = "/RootMasterDetailPage/RootNavigationPage/MainMenuPage";

        protected readonly IUIServices uiServices;

        /// <summary>
        /// Starts true, so a new screen counts as not busy.
        /// </summary>
        private bool _isActive = true;
        private bool _isLoading;
        private string _loadingMessage;

        public BaseViewModel(IUIServices uiServices, INavigationService navigationService)
        {
            this.uiServices = uiServices;
            GoBackCommand = new DelegateCommand(async () => await navigationService.GoBackAsync());
            // Relative names push onto the current navigation page, so Back returns to the caller.
            GoToCouponPageCommand = new DelegateCommand(async () => await navigationService.NavigateAsync("RedeemCouponPage"));
            GoToEventListPageCommand = new DelegateCommand(async () => await navigationService.NavigateAsync("EventListPage"));
            LogoutCommand = new DelegateCommand(async () =>
            {
                ((PrismApplication)Application.Current).Container.Resolve<ISessionManager>().Logout();
                await navigationService.NavigateAsync(StartPath);
            });
        }

        // False while the screen is busy.
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public string LoadingMessage
        {
            get => _loadingMessage;
            set => SetProperty(ref _loadingMessage, value);
        }

        public DelegateCommand GoBackCommand { get; }

        public DelegateCommand LogoutCommand { get; }

        public DelegateCommand GoToCouponPageCommand { get; }

        public DelegateCommand GoToEventListPageCommand { get; }

        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
        }
    }
}
