/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in paired XAML.
 */
using Xamarin.Forms;
namespace BasicApp.Voucher.Views {
    
    public partial class RedeemCouponPage : ContentPage {
        
        public RedeemCouponPage() {
            // Builds the XAML elements, so named controls are null until this runs.
            this.InitializeComponent();
        }
    }
}
