/*
 * Lists the events and opens the vouchers of the one the user picks. Events is always replaced
 * whole, never edited in place, so the list redraws through that single property change. The
 * reload command and pull-to-refresh both run the same server fetch as arrival does.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BasicApp.UI.Services;
using BasicApp.Voucher.Models;
using BasicApp.Voucher.Services;
using Prism.Commands;
using Prism.Navigation;

namespace BasicApp.Voucher.ViewModels
{
    public class EventListViewModel : BaseViewModel
    {
        private readonly IEventService _eventService;

        private List<Event> _events;
        public List<Event> Events
        {
            get => _events;
            private set => SetProperty(ref _events, value);
        }

        public string ButtonRecarregarText => "Recarregar";

        /// <summary>
        /// Pull-to-refresh is always on.
        /// </summary>
        public bool IsPullToRefreshEnabled => true;

        public ICommand GetEventsFromServerCommand { get; }

        public ICommand SelectEventCommand { get; }

        public EventListViewModel(IEventService eventService, INavigationService navigationService, IUIServices uiServices) : base(uiServices, navigationService)
        {
            _eventService = eventService;

            GetEventsFromServerCommand = new DelegateCommand(async () => await GetEventsFromServer());
            // The Event object itself goes under "event", which the voucher list reads, so that
            // page shows the same vouchers collection.
            SelectEventCommand = new DelegateCommand<Event>(async e =>
                await navigationService.NavigateAsync("EventVoucherListPage", new NavigationParameters { { "event", e } }));
        }

        // The stored events show at once, then the server's replace them.
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // This is set before the server call, so the stored list stays on screen when the
            // server can't be reached.
            Events = await _eventService.GetStoredEvents();
            await GetEventsFromServer();
        }

        /// <summary>
        /// Shared by the command and by arrival.
        /// </summary>
        private async Task GetEventsFromServer()
        {
            // Null means the server could not be reached, and the list shown stays.
            var events = await _eventService.GetEventsFromServer();
            if (events != null)
                Events = events;
        }
    }
}
