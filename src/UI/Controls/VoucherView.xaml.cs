/*
 * Shows a bound voucher with a horizontal progress bar drawn on a SkiaSharp canvas that fills over
 * a repeating 30-second animation. When a Voucher becomes the binding context, the view publishes
 * a QrCodeRefreshEvent through the Prism event aggregator and starts the animation, whose finish
 * callback publishes the event again. Each animation frame stores the progress in _endAngle and
 * invalidates the canvas, and the paint handler draws the bar from that value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Autofac;

using Prism.Autofac;
using Prism.Events;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using BasicApp.Voucher.Models;
using BasicApp.UI.PubSubEvents;

namespace BasicApp.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoucherView : ContentView
    {
        const float START_ANGLE = -90;
        const float CANVAS_SIZE = 20;
        const float STROKE_WIDTH = 15;
        
        /// <summary>
        /// Holds progress from 0 to 100, not an angle; the paint handler turns it into bar length
        /// and colour.
        /// </summary>
        private float _endAngle = 0;
        private Animation _circleProgress;
        private readonly IEventAggregator _eventAggregator;
        private Voucher.Models.Voucher _voucher;

        public VoucherView()
        {
            InitializeComponent();

            _eventAggregator = (Application.Current as PrismApplication).Container.Resolve<IEventAggregator>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if(BindingContext is Voucher.Models.Voucher)
            {
                _voucher = BindingContext as Voucher.Models.Voucher;
                _eventAggregator.GetEvent<QrCodeRefreshEvent>().Publish(new VoucherEventArgs(_voucher));
                BeginAnimation();
            }
        }

        bool _repeatAnimation = true;

        private void BeginAnimation()
        {
            // Removing before adding keeps a single handler attached when the binding context
            // changes more than once.
            canvasView.PaintSurface -= OnCanvasViewPaintSurface;
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            
            _circleProgress = new Animation(d =>
            {
                // The animation value d runs from 0 to 1, so d = 0.5 gives 50, which is half the
                // bar.
                _endAngle = (float)(d * 100d);
                canvasView.InvalidateSurface();
            }, 0, 1);

            // Runs for 30000 ms at 8 ms per frame with linear easing, and repeats while
            // _repeatAnimation is true.
            _circleProgress.Commit(this, "cicleProgress", 8, 30000, Easing.Linear, (d, b) =>
            {
                _eventAggregator.GetEvent<QrCodeRefreshEvent>().Publish(new VoucherEventArgs(_voucher));
            }, () => { return _repeatAnimation; });
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            using var fillPaint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = CANVAS_SIZE, Color = SKColors.Black };
            using var progressGreen = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = STROKE_WIDTH, Color = new SKColor(148, 220, 77) };
            using var progressYellow = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = STROKE_WIDTH, Color = new SKColor(255, 241, 91) };
            using var progressRed = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = STROKE_WIDTH, Color = new SKColor(255, 91, 91) };

            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            SKRect rectangle = new SKRect(10 /* left */, CANVAS_SIZE /* top */, info.Width - 10 /* right */, info.Height - CANVAS_SIZE /* bottom */);

            // Green up to 75, yellow above 75 and below 95, and red from 95 upward.
            var progressPaint = (_endAngle <= 75) ? progressGreen :
                                (_endAngle >= 95) ? progressRed : progressYellow;

            // Full-width black track along the bottom edge of the rectangle.
            canvas.DrawLine(rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Bottom, fillPaint);

            rectangle.Left += 1; rectangle.Right -= 1; // just a little spacing!
            // The bar length is the progress fraction of the inset width, so a width of 200 at
            // progress 50 draws 100 units.
            canvas.DrawLine(rectangle.Left, rectangle.Bottom,
                            rectangle.Left + (_endAngle * rectangle.Width / 100), rectangle.Bottom,
                            progressPaint);          
        }
    }
}
