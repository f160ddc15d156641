/*
 * Root page built from compiled XAML, which the constructor loads.
 */
using Xamarin.Forms.Xaml;

namespace BasicApp.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootMasterDetailPage
    {
        public RootMasterDetailPage() => InitializeComponent();

        /// <summary>
        /// Returning false leaves back presses unhandled, so the platform's default back behavior
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed() => false;
    }
}
