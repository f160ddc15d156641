/*
 * Builds the app on Prism with Autofac. RegisterTypes fills the container with the navigable pages
 * and the services. OnInitialized then loads the XAML, connects Firebase push events to the
 * session and the push service, and opens the start path. The session, the UI services and the
 * push service are single instances, so a token the push handler writes is the one every later
 * resolve sees. Repositories, policies and the voucher services are created anew for each resolve.
 */
using System;
using Autofac;
using BasicApp.Connectivity;
using BasicApp.Database;
using BasicApp.Policies;
using BasicApp.PushSync;
using BasicApp.Session;
using BasicApp.UI;
using BasicApp.UI.Services;
using BasicApp.Voucher.Services;
using BasicApp.Voucher.ViewModels;
using BasicApp.Voucher.Views;
using Plugin.FirebasePushNotification;
using Prism.Autofac;
using Xamarin.Forms;

namespace BasicApp
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Both services are resolved once, here, and the handlers capture them, so every token
        /// refresh and every message uses the same instances.
        /// </summary>
        protected override void OnInitialized()
        {
            InitializeComponent();

            // A new push token is kept in the session and registered, again at the next token when
            // the server cannot be reached; each message is handled.
            var sessionManager = Container.Resolve<ISessionManager>();
            var pushService = Container.Resolve<PushService>();
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (sender, e) =>
            {
                // The token is stored before registering, so it stays in the session even when
                // Register throws.
                sessionManager.FirebaseToken = e.Token;
                try
                {
                    await pushService.Register();
                }
                catch (Exception)
                {
                }
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (sender, e) => await pushService.Manage(e);

            // Navigation comes last, after the handlers are attached.
            NavigationService.NavigateAsync(BaseViewModel.StartPath);
        }

        protected override void RegisterTypes(ContainerBuilder builder)
        {
            // RootNavigationPage is registered by name only, with no view model, so the start path
            // can name it as one of its segments.
            builder.RegisterType<RootNavigationPage>().Named<Page>(nameof(RootNavigationPage));
            builder.RegisterForNavigation<RootMasterDetailPage, RootMasterDetailViewModel>();
            builder.RegisterForNavigation<MainMenuPage, MainMenuViewModel>();
            builder.RegisterForNavigation<RedeemCouponPage, RedeemCouponViewModel>();
            builder.RegisterForNavigation<EventListPage, EventListViewModel>();
            builder.RegisterForNavigation<EventVoucherListPage, EventVoucherListViewModel>();

            // Autofac's default for the registrations without SingleInstance is a new object per
            // resolve.
            builder.RegisterType<SessionManager>().As<ISessionManager>().SingleInstance();
            builder.RegisterType<UIServices>().As<IUIServices>().SingleInstance();
            builder.RegisterType<PushService>().SingleInstance();
            builder.RegisterType<ConnectivityService>().As<IConnectivityService>();
            // Open generics: any closed interface, such as IBaseRepository<Event>, resolves to the
            // matching closed class, BaseRepository<Event>.
            builder.RegisterGeneric(typeof(BaseRepository<>)).As(typeof(IBaseRepository<>));
            builder.RegisterGeneric(typeof(PolicyWrapper<>)).As(typeof(IPolicyWrapper<>));
            builder.RegisterType<CouponService>().As<ICouponService>();
            builder.RegisterType<EventService>().As<IEventService>();
            builder.RegisterType<BarCodeService>().As<IBarCodeService>();
            builder.RegisterType<TotpCodeService>().As<ITotpCodeService>();
        }
    }
}
