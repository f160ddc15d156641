/*
 * Draws a row of indicator images for a carousel. All six bindable properties share one change
 * callback, and that callback rebuilds every child from the current values. Any change, including
 * a new Position as the carousel moves, therefore redraws the whole row. Only assigning a new
 * ItemsSource triggers a redraw; adding items to the same collection does not.
 */
using System.Collections;
using Xamarin.Forms;

namespace BasicApp.UI.Controls
{
    // One image per item of ItemsSource: SelectedIndicator at Position, UnselectedIndicator for the others.
    public class CarouselViewIndicator : StackLayout
    {
        /// <summary>
        /// Defaults are zero size, no image names, position 0 and no items, which together draw
        /// nothing.
        /// </summary>
        public static readonly BindableProperty IndicatorHeightProperty = Create(nameof(IndicatorHeight), typeof(double), 0.0);
        public static readonly BindableProperty IndicatorWidthProperty = Create(nameof(IndicatorWidth), typeof(double), 0.0);
        public static readonly BindableProperty UnselectedIndicatorProperty = Create(nameof(UnselectedIndicator), typeof(string), null);
        public static readonly BindableProperty SelectedIndicatorProperty = Create(nameof(SelectedIndicator), typeof(string), null);
        public static readonly BindableProperty PositionProperty = Create(nameof(Position), typeof(int), 0);
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null);

        public double IndicatorHeight { get => (double)GetValue(IndicatorHeightProperty); set => SetValue(IndicatorHeightProperty, value); }

        public double IndicatorWidth { get => (double)GetValue(IndicatorWidthProperty); set => SetValue(IndicatorWidthProperty, value); }

        public string UnselectedIndicator { get => (string)GetValue(UnselectedIndicatorProperty); set => SetValue(UnselectedIndicatorProperty, value); }

        public string SelectedIndicator { get => (string)GetValue(SelectedIndicatorProperty); set => SetValue(SelectedIndicatorProperty, value); }

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public CarouselViewIndicator()
        {
            // Horizontal, so the indicators sit side by side.
            Orientation = StackOrientation.Horizontal;
        }

        /// <summary>
        /// Redraw reads every current value, so the order in which XAML sets the properties doesn't
        /// matter; the last change leaves the full picture.
        /// </summary>
        private static BindableProperty Create(string name, System.Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(CarouselViewIndicator), defaultValue, propertyChanged: (b, o, n) => ((CarouselViewIndicator)b).Redraw());

        private void Redraw()
        {
            // Clearing first keeps exactly one image per item.
            Children.Clear();
            var index = 0;
            // A null ItemsSource draws nothing. The index counts the items: with three items and
            // Position 1 the images are unselected, selected, unselected. A Position outside the
            // range leaves every image unselected.
            foreach (var item in ItemsSource ?? new object[0])
                Children.Add(new Image
                {
                    Source = index++ == Position ? SelectedIndicator : UnselectedIndicator,
                    WidthRequest = IndicatorWidth,
                    HeightRequest = IndicatorHeight
                });
        }
    }
}
