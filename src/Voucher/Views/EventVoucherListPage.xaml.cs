/*
 * Xamarin.Forms page with no logic beyond loading its XAML layout.
 */
namespace BasicApp.Voucher.Views
{
	/// <summary>
	///EventVoucherListPage
	/// </summary>
	public partial class EventVoucherListPage : global::Xamarin.Forms.ContentPage
	{
		
		public EventVoucherListPage()
		{
			// Must run before any named XAML element is used.
			this.InitializeComponent();
		}
	}
}
