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
            var viewModel = GetCurrentViewModel();
            viewModel.LoadingMessage = message;
            viewModel.IsLoading = true;
        }

        public void HideLoading() => GetCurrentViewModel().IsLoading = false;

        public IPageDialogService GetPageDialogService() => _pageDialogService;
    }
}
