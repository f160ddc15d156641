using Prism.Services;
using Xamarin.Forms;

namespace BasicApp.UI.Services
{
    public interface IUIServices
    {
        BaseViewModel GetCurrentViewModel();

        void ShowLoading(string message);

        void HideLoading();

        IPageDialogService GetPageDialogService();
    }

    public class UIServices : IUIServices
    {
        private readonly IPageDialogService _pageDialogService;
        private BaseViewModel _loadingViewModel;

        public UIServices(IPageDialogService pageDialogService) => _pageDialogService = pageDialogService;

        // The view model of the page on top of the navigation stack.
        public BaseViewModel GetCurrentViewModel()
        {
            var page = Application.Current.MainPage;
            if (page is FlyoutPage flyout) page = flyout.Detail;
            if (page is NavigationPage navigation) page = navigation.CurrentPage;
            return page?.BindingContext as BaseViewModel;
        }

        public void ShowLoading(string message)
        {
            _loadingViewModel = GetCurrentViewModel();
            _loadingViewModel.LoadingMessage = message;
            _loadingViewModel.IsLoading = true;
        }

        // The screen that showed the message, which may no longer be the current one.
        public void HideLoading() => _loadingViewModel.IsLoading = false;

        public IPageDialogService GetPageDialogService() => _pageDialogService;
    }
}
