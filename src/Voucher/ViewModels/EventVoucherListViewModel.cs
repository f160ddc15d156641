/*
 * Shows one event's vouchers and keeps their QR codes and contents current. While the page is
 * shown it listens for two Prism events. A QR refresh request regenerates an active voucher's code
 * from its TOTP secret and the last stored clock offset. A pushed voucher replaces the one with
 * the same Id in the list. Subscribing happens on navigation to the page and unsubscribing on
 * navigation from it, so the two must stay paired.
 */
using System;
using System.Linq;
using BasicApp.Database;
using BasicApp.UI.PubSubEvents;
using BasicApp.UI.Services;
using BasicApp.Voucher.Models;
using BasicApp.Voucher.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace BasicApp.Voucher.ViewModels
{
    public class EventVoucherListViewModel : BaseViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IBarCodeService _barCodeService;
        private readonly ITotpCodeService _totpCodeService;
        private readonly IBaseRepository<TokenOffset> _tokenOffsetRepository;

        private Event _event;
        public Event Event
        {
            get => _event;
            private set => SetProperty(ref _event, value);
        }

        private ImageSource _eventImageCache;
        public ImageSource EventImageCache
        {
            get => _eventImageCache;
            private set => SetProperty(ref _eventImageCache, value);
        }

        public EventVoucherListViewModel(IEventAggregator eventAggregator, IBarCodeService barCodeService, ITotpCodeService totpCodeService,
                                         IBaseRepository<TokenOffset> tokenOffsetRepository, INavigationService navigationService, IUIServices uiServices)
                                         : base(uiServices, navigationService)
        {
            _eventAggregator = eventAggregator;
            _barCodeService = barCodeService;
            _totpCodeService = totpCodeService;
            _tokenOffsetRepository = tokenOffsetRepository;
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Precondition: the caller passes an Event under "event", as the event list does.
            Event = (Event)parameters["event"];
            // Image1 must be an absolute URI. Caching keeps the downloaded image between visits.
            EventImageCache = new UriImageSource { Uri = new Uri(Event.Image1), CachingEnabled = true };
            _eventAggregator.GetEvent<QrCodeRefreshEvent>().Subscribe(OnQrCodeRefresh);
            _eventAggregator.GetEvent<RefreshVoucherPushEvent>().Subscribe(OnVoucherPushed);
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Once these are removed, only the page being shown reacts, and coming back subscribes
            // again.
            _eventAggregator.GetEvent<QrCodeRefreshEvent>().Unsubscribe(OnQrCodeRefresh);
            _eventAggregator.GetEvent<RefreshVoucherPushEvent>().Unsubscribe(OnVoucherPushed);
        }

        // An active voucher's QR code holds the TOTP code of its secret at the server's time.
        private async void OnQrCodeRefresh(VoucherEventArgs args)
        {
            // Only active vouchers get a code; others keep whatever QrCode they already have.
            if (!args.Voucher.IsVoucherActive)
                return;
            // With no stored row the offset is TimeSpan.Zero; otherwise the last row read is used.
            var offset = (await _tokenOffsetRepository.GetAllAsync()).LastOrDefault()?.Offset ?? TimeSpan.Zero;
            // The image is 300 by 300 with the default margin of 0.
            args.Voucher.QrCode = _barCodeService.GenerateQrCode(_totpCodeService.GenerateCode(args.Voucher.Secret, offset), 300, 300);
            // The time shown is the device's local time, not shifted by the offset, and includes
            // seconds so each refresh shows a change.
            args.Voucher.RefreshDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
        }

        // The pushed voucher takes the place of the one shown.
        private void OnVoucherPushed(VoucherEventArgs args)
        {
            // The voucher is matched by Id; a pushed voucher that isn't in this event is ignored.
            var shown = Event.Vouchers.FirstOrDefault(v => v.Id == args.Voucher.Id);
            if (shown != null)
                Event.Vouchers[Event.Vouchers.IndexOf(shown)] = args.Voucher;
        }
    }
}
