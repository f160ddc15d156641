/*
 * Main menu view model that passes its navigation and UI services to BaseViewModel and also keeps
 * its own references to them. Its navigation handling defers entirely to the base class.
 */
using BasicApp.UI.Services;
using Prism.Navigation;

namespace BasicApp.UI
{
    public class MainMenuViewModel : BaseViewModel
    {
        private IUIServices _uiServices;
        private INavigationService _navigationService;

        public MainMenuViewModel(INavigationService navigationService,
                             IUIServices uiServices)
                             : base(uiServices, navigationService)
        {
            _navigationService = navigationService;
            _uiServices = uiServices;
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
    }
}
