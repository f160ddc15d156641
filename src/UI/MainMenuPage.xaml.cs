/*
 * Turns two stack layouts on the main menu into tap targets, and each one runs a navigation
 * command from the page's view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BasicApp.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public MainMenuPage()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates the named layouts used
            // below. The as cast gives null for any other context type.
            var bindingContext = BindingContext as MainMenuViewModel;

            var buttons = new System.Collections.Generic.Dictionary<StackLayout, System.Windows.Input.ICommand>(){
                { stackCoupons, bindingContext.GoToCouponPageCommand },
                { stackEvents, bindingContext.GoToEventListPageCommand }
            };

            foreach (var d in buttons)
            {
                d.Key.GestureRecognizers.Add(new TapGestureRecognizer() { Command = d.Value });
            }
              
            
        }
    }
}
