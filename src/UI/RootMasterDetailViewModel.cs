/*
 * Root master-detail menu view model that exposes the signed-in user, a version label and logout
 * and coupon commands. The user and version are set once in the constructor. The commands are
 * borrowed on each navigation to this page from whatever view model the UI services report as
 * current, so they stay null until OnNavigatedTo has run. Each property setter raises
 * PropertyChanged only when the value actually differs.
 */
using System;
using System.Windows.Input;
using BasicApp.Login;
using BasicApp.Session;
using BasicApp.UI.Services;
using Prism.Mvvm;
using Prism.Navigation;

namespace BasicApp.UI
{
    public class RootMasterDetailViewModel : BindableBase, INavigatedAware
    {
        private IUIServices _uiServices;

        #region Properties

        private Login.Models.User _user;
        public Login.Models.User User
        {
            get { return _user; }
            private set
            {
                // Equals skips the change notification when the same user object, or null over
                // null, is assigned again.
                if (Equals(_user, value)) return;
                _user = value;
                RaisePropertyChanged(nameof(User));
            }
        }

        private ICommand _logoutCommand;
        public ICommand LogoutCommand
        {
            get { return _logoutCommand; }
            private set
            {
                if (Equals(_logoutCommand, value)) return;
                _logoutCommand = value;
                RaisePropertyChanged(nameof(LogoutCommand));
            }
        }

        private ICommand _goToCouponPageCommand;
        public ICommand GoToCouponPageCommand
        {
            get { return _goToCouponPageCommand; }
            private set
            {
                if (Equals(_goToCouponPageCommand, value)) return;
                _goToCouponPageCommand = value;
                RaisePropertyChanged(nameof(GoToCouponPageCommand));
            }
        }

        string _versionText;
        public string VersionText
        {
            get { return _versionText; }
            private set
            {
                // Ordinal comparison, so a label that differs only in case still counts as a
                // change and notifies bindings.
                if (string.Equals(_versionText, value, StringComparison.Ordinal))
                    return;

                _versionText = value;
                // The parameterless overload takes the caller's member name, here VersionText.
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public RootMasterDetailViewModel(ISessionManager sessionManager,
                                         IUIServices uiServices)
        {
            // The session is queried only here, so a different user signing in later is not picked
            // up by this instance.
            User = sessionManager.GetUser();
            VersionText = "Versão " + Helper.AppVersion;
            _uiServices = uiServices;
        }

        #endregion

        #region Methods

        public void OnNavigatedFrom(NavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(NavigationParameters parameters)
        {
            // Both commands are copied from the current view model on every arrival, so the menu
            // always follows whichever page is current.
            LogoutCommand = _uiServices.GetCurrentViewModel().LogoutCommand;
            GoToCouponPageCommand = _uiServices.GetCurrentViewModel().GoToCouponPageCommand;
        }

        #endregion
    }
}
