/*
 * Page code-behind that loads compiled XAML, then makes the event list's pull-to-refresh stop
 * immediately.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BasicApp.Voucher.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventListPage : ContentPage
    {
        public EventListPage()
        {
            InitializeComponent();

            lvwEvents.Refreshing += (s, e) =>
            {
                // Ends the refresh spinner at once; no data is reloaded here.
                lvwEvents.EndRefresh();
            };
        }
    }
}
