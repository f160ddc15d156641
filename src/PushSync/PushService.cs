/*
 * Sends push-related calls to a REST API and reacts to incoming push messages. Register sends the
 * session's user, device and Firebase tokens. Manage handles the data dictionary of each incoming
 * message. Both API calls run inside the shared policy wrapper and are skipped when there is no
 * connection. Manage first acknowledges any message that carries a non-empty GUID identifier, then
 * acts on its action value: voucher updates go to the repository and an event, while password or
 * device changes show an alert and log the user out.
 */
using BasicApp.Connectivity;
using BasicApp.Database;
using BasicApp.Policies;
using BasicApp.Session;
using BasicApp.UI;
using BasicApp.UI.PubSubEvents;
using BasicApp.UI.Services;
using BasicApp.Voucher.Models;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification.Abstractions;
using Prism.Events;
using Prism.Services;
using Polly;
using Refit;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BasicApp.PushSync
{
    public class PushService
    {
        private IPushAPI PushAPI;
        private ISessionManager _sessionManager;
        private IEventAggregator _eventAggregator;
        private IUIServices _uiServices;
        private IPageDialogService _pageDialogService;
        private IPolicyWrapper<object> _policyWrapper;
        private IConnectivityService _connectivityService;
        private IBaseRepository<Voucher.Models.Voucher> _voucherRepository;

        public PushService(IBaseRepository<TokenOffset> tokenOffsetRepository, 
                                    ISessionManager sessionManager, IEventAggregator eventAggregator,
                                    IUIServices UIServices, IPageDialogService pageDialogService, IPolicyWrapper<object> policyWrapper,
                                    IConnectivityService connectivityService, IBaseRepository<Voucher.Models.Voucher> voucherRepository)
        {
            _eventAggregator = eventAggregator;
            _sessionManager = sessionManager;
            _uiServices = UIServices;
            _pageDialogService = pageDialogService;
            _policyWrapper = policyWrapper;
            _connectivityService = connectivityService;
            _voucherRepository = voucherRepository;

            // The client is built once here and reused by every call below; the token-offset
            // repository is passed to the helper but not stored.
            PushAPI = RestService.For<IPushAPI>(Helper.APIClient(tokenOffsetRepository, 10));
        }

        public async Task Register()
        {
            // The lambda returns null only to satisfy the object-typed policy; when offline it
            // returns early, so no registration is sent.
            await _policyWrapper.GetPolicies().ExecuteAsync(async () =>
            {
                if (!_connectivityService.IsConnected()) { return null; }

                await PushAPI.Register(_sessionManager.GetUserToken(), Helper.AppVersion, _sessionManager.GetDeviceToken(), _sessionManager.FirebaseToken);

                return null;
            });
        }

        public async Task Manage(FirebasePushNotificationDataEventArgs message)
        {
            // Any exception from the casts, the API call, deserialization or the repository ends
            // the handling of this message in the empty catch below.
            try
            {       
                // All three checks must pass for the acknowledgement to be sent. A missing,
                // unparsable or Guid.Empty identifier skips the acknowledgement but still lets the
                // action run.
                if (message.Data.ContainsKey("identifier") && Guid.TryParse((string)message.Data["identifier"], out Guid identifier) && identifier != Guid.Empty)
                {
                    await _policyWrapper.GetPolicies().ExecuteAsync(async () =>
                    {
                        if (!_connectivityService.IsConnected()) { return null; }

                        await PushAPI.NotifyRecieved(_sessionManager.GetUserToken(), Helper.AppVersion, _sessionManager.GetDeviceToken(), identifier);

                        return null;
                    });
                }

                if (message.Data.ContainsKey("action"))
                {
                    // Action values not listed in the switch do nothing.
                    switch (message.Data["action"].ToString())
                    {
                        case "VOUCHERSTATUS":
                            // The payload JSON becomes a voucher that is passed to the repository
                            // update and then published, so listeners receive the same instance.
                            Voucher.Models.Voucher voucher = (Voucher.Models.Voucher)JsonConvert.DeserializeObject(message.Data["payload"].ToString(), typeof(Voucher.Models.Voucher));

                            await _voucherRepository.UpdateAsync(voucher);

                            _eventAggregator.GetEvent<RefreshVoucherPushEvent>().Publish(new VoucherEventArgs(voucher));
                            break;
                        case "NEWPASSWORD":
                        case "NEWDEVICE":
                            // Both actions share this branch and run it on the UI thread. The
                            // alert is not awaited, so logout runs right after the alert is shown,
                            // with or without a title.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (message.Data.ContainsKey("title"))
                                {
                                   _pageDialogService.DisplayAlertAsync("Atenção", message.Data["title"].ToString(), "Fechar");
                                }

                                _uiServices.GetCurrentViewModel().LogoutCommand.Execute();
                            });

                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
