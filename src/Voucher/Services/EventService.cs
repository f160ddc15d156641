/*
 * Supplies events with their vouchers, either from the local tables or from the server.
 * GetStoredEvents joins the two tables in memory. GetEventsFromServer shows the loading overlay
 * and calls the API under the retry policy, checking connectivity on each attempt. It then
 * replaces both tables with the answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BasicApp.Connectivity;
using BasicApp.Database;
using BasicApp.Policies;
using BasicApp.Policies.Exceptions;
using BasicApp.Session;
using BasicApp.UI.Services;
using BasicApp.Voucher.Models;
using Refit;

namespace BasicApp.Voucher.Services
{
    public interface IEventService
    {
        Task<List<Event>> GetStoredEvents();

        Task<List<Event>> GetEventsFromServer();
    }

    /// <summary>
    /// GetEventsFromServer stores what the server sends and returns null on any failure, so callers
    /// keep the stored events.
    /// </summary>
    public class EventService : IEventService
    {
        private readonly IEventAPI _eventAPI;
        private readonly ISessionManager _sessionManager;
        private readonly IConnectivityService _connectivityService;
        private readonly IPolicyWrapper<List<Event>> _eventPolicies;
        private readonly IUIServices _uiServices;
        private readonly IBaseRepository<Event> _eventRepository;
        private readonly IBaseRepository<Models.Voucher> _voucherRepository;

        public EventService(
            ISessionManager sessionManager,
            IConnectivityService connectivityService,
            IPolicyWrapper<List<Event>> eventPolicies,
            IUIServices uiServices,
            IBaseRepository<Event> eventRepository,
            IBaseRepository<Models.Voucher> voucherRepository,
            IBaseRepository<TokenOffset> tokenOffsetRepository)
        {
            // The Refit client is built once per service from Helper's client; the token-offset
            // repository is handed to it and used nowhere else here.
            _eventAPI = RestService.For<IEventAPI>(Helper.APIClient(tokenOffsetRepository, 10));
            _sessionManager = sessionManager;
            _connectivityService = connectivityService;
            _eventPolicies = eventPolicies;
            _uiServices = uiServices;
            _eventRepository = eventRepository;
            _voucherRepository = voucherRepository;
        }

        public async Task<List<Event>> GetStoredEvents()
        {
            // All vouchers are read once and filtered per event. An event with no vouchers gets an
            // empty collection, not null, and vouchers whose EventId matches no event are dropped.
            var vouchers = await _voucherRepository.GetAllAsync();
            var events = await _eventRepository.GetAllAsync();
            foreach (var e in events)
                e.Vouchers = new ObservableCollection<Models.Voucher>(vouchers.Where(v => v.EventId == e.Id));
            return events;
        }

        public async Task<List<Event>> GetEventsFromServer()
        {
            try
            {
                // The overlay goes on the current page's view model; finally takes it off on
                // success, on failure and after the retries.
                _uiServices.ShowLoading("Carregando eventos, aguarde...");
                var events = await _eventPolicies.GetPolicies().ExecuteAsync(async () =>
                {
                    // The check sits inside the policy, so every attempt checks the connection
                    // again.
                    if (!_connectivityService.IsConnected())
                        throw new NoInternetException();
                    // Under PolicyWrapper's policy, a call that keeps failing with a handled error
                    // runs up to four times, waiting 200, 400 and 600 ms between runs.
                    return await _eventAPI.GetEvents(_sessionManager.GetUserToken(), Helper.AppVersion, _sessionManager.GetDeviceToken());
                });

                // Events are replaced first and vouchers second, in two separate transactions.
                await _eventRepository.ReplaceAllAsync(events);
                // The vouchers of all the events are flattened into one list for the voucher
                // table.
                await _voucherRepository.ReplaceAllAsync(events.SelectMany(e => e.Vouchers));
                return events;
            }
            catch (Exception)
            {
                // Any exception, from the call or from storing, ends here.
                return null;
            }
            finally
            {
                // This runs after the return value has been chosen, on both paths.
                _uiServices.HideLoading();
            }
        }
    }
}
