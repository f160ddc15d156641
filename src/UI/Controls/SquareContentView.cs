using Xamarin.Forms;

namespace BasicApp.UI.Controls
{
    // A ContentView whose content is as high as it is wide.
    public class SquareContentView : ContentView
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, width);
        }
    }
}
