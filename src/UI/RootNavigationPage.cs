/*
 * A navigation page that starts at the given root page and shows white bar text.
 */
using Xamarin.Forms;

namespace BasicApp.UI
{
    public class RootNavigationPage : NavigationPage
    {
        public RootNavigationPage(Page root) : base(root)
        {
            BarTextColor = Color.White;
        }
    }
}
