/*
 * A translucent overlay built in code, with a white activity indicator and a label under it. Both
 * controls bind to the view's own IsLoading and LoadingMessage, so a page binds those two
 * properties to its view model and the overlay follows them.
 */
using Xamarin.Forms;

namespace BasicApp.UI.Controls
{
    // A running activity indicator with LoadingMessage under it, over the page while IsLoading.
    public class LoadingIndicatorView : ContentView
    {
        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingIndicatorView), false);

        public static readonly BindableProperty LoadingMessageProperty =
            BindableProperty.Create(nameof(LoadingMessage), typeof(string), typeof(LoadingIndicatorView));

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public string LoadingMessage
        {
            get => (string)GetValue(LoadingMessageProperty);
            set => SetValue(LoadingMessageProperty, value);
        }

        public LoadingIndicatorView()
        {
            // ARGB hex: black with alpha 0xAA, which is 170 of 255, about two-thirds opaque.
            BackgroundColor = Color.FromHex("#AA000000");
            var indicator = new ActivityIndicator { Color = Color.White };
            // The binding source is the view itself rather than its BindingContext, so the
            // indicator follows whatever the page binds to IsLoading.
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsLoading), source: this));
            var message = new Label { TextColor = Color.White, HorizontalOptions = LayoutOptions.Center };
            message.SetBinding(Label.TextProperty, new Binding(nameof(LoadingMessage), source: this));
            Content = new StackLayout { VerticalOptions = LayoutOptions.Center, Children = { indicator, message } };
        }
    }
}
