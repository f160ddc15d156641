// Stand-in for the phone: starts the app on a main thread, renders its pages as a renderer would, and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BasicApp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessDevice
{
    public static class Phone
    {
        static readonly ConditionalWeakTable<CarouselView, List<(object Item, View View)>> CarouselItems =
            new ConditionalWeakTable<CarouselView, List<(object Item, View View)>>();

        internal static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        internal static Thread MainThread;

        // The alerts shown since the last command.
        static readonly List<string> Alerts = new List<string>();

        // Starts the main thread and the platform once, then a new App, which gets a push token.
        public static void Start()
        {
            if (MainThread == null)
            {
                MainThread = new Thread(RunMainThread) { IsBackground = true };
                MainThread.Start();
                Invoke(() =>
                {
                    var platform = new Platform();
                    Device.PlatformServices = platform;
                    Device.Info = new Platform.ScreenInfo();
                    DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
                    DependencyService.RegisterSingleton<IDeserializer>(platform);
                    MessagingCenter.Subscribe<Page, AlertArguments>(Queue, Page.AlertSignalName, (page, alert) =>
                    {
                        Alerts.Add($"alert: {alert.Title} | {alert.Message}");
                        // A phone shows the alert and waits for a button; here each alert is only
                        // recorded for Text and answered at once with false, the cancel answer.
                        alert.SetResult(false);
                    });
                    // An action sheet likewise gets its cancel choice at once and is not listed
                    // among the alerts.
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(Queue, Page.ActionSheetSignalName, (page, sheet) => sheet.SetResult(sheet.Cancel));
                    // A renderer lays out on each change; here layout happens every 100 ms and
                    // again before each Text.
                    Device.StartTimer(TimeSpan.FromMilliseconds(100), () => { Render(); return true; });
                });
            }
            Invoke(() =>
            {
                Alerts.Clear();
                CrossFirebasePushNotification.Current = new FirebasePushNotificationManager();
                new App();
                CrossFirebasePushNotification.Current.RefreshToken(Guid.NewGuid().ToString("N"));
            });
        }

        static void RunMainThread()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.Error.WriteLine("app error: " + e); }
            }
        }

        public static void Invoke(Action action)
        {
            if (Thread.CurrentThread == MainThread) { action(); return; }
            var done = new TaskCompletionSource<bool>();
            Queue.Add(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            done.Task.GetAwaiter().GetResult();
        }

        // Runs one typed command; false once the app has closed.
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1] : "";
            var open = true;
            Invoke(() =>
            {
                Alerts.Clear();
                switch (parts[0])
                {
                    case "tap": Tap(argument); break;
                    case "type": Shown(CurrentPage()).OfType<Entry>().First().Text = argument; break;
                    case "back": open = Application.Current.MainPage.SendBackButtonPressed(); break;
                    case "push":
                        CrossFirebasePushNotification.Current.Receive(JObject.Parse(argument).Properties().ToDictionary(
                            p => p.Name, p => (object)(p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))));
                        break;
                    default: Console.WriteLine("commands: tap TEXT, type TEXT, back, push JSON, quit"); break;
                }
            });
            return open;
        }

        // The page's title and toolbar, the texts of its visible elements, the side menu's and the alerts.
        public static string Text() => InvokeFunc(() =>
        {
            Render();
            var page = CurrentPage();
            var lines = new List<string> { page.Title + string.Concat(page.ToolbarItems.Select(t => $"  ({t.Text})")) };
            lines.AddRange(Shown(page).Select(Text).Where(t => t != null));
            if (Application.Current.MainPage is FlyoutPage flyout)
            {
                lines.Add("menu:");
                lines.AddRange(Shown(flyout.Flyout).Select(Text).Where(t => t != null));
            }
            lines.AddRange(Alerts);
            return string.Join(Environment.NewLine, lines);
        });

        public static T InvokeFunc<T>(Func<T> func)
        {
            var result = default(T);
            Invoke(() => result = func());
            return result;
        }

        static string Text(Element element)
        {
            switch (element)
            {
                case Button button: return button.IsEnabled ? $"({button.Text})" : $"({button.Text}, disabled)";
                case Entry entry: return $"[{entry.Text}]";
                case Label label: return string.IsNullOrEmpty(label.Text) ? null : label.Text;
                case Image _: return "[image]";
                default: return null;
            }
        }

        static Page CurrentPage()
        {
            var page = Application.Current.MainPage;
            while (page is FlyoutPage || page is NavigationPage)
                page = (page as FlyoutPage)?.Detail ?? ((NavigationPage)page).CurrentPage;
            return page;
        }

        static void Tap(string text)
        {
            var page = CurrentPage();
            var toolbarItem = page.ToolbarItems.FirstOrDefault(t => t.Text == text);
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return;
            }
            var menu = (Application.Current.MainPage as FlyoutPage)?.Flyout;
            var shown = Shown(page).Concat(menu == null ? Enumerable.Empty<Element>() : Shown(menu))
                .FirstOrDefault(e => (e as Button)?.Text == text || (e as Label)?.Text == text);
            if (shown is Button button)
            {
                if (button.IsEnabled) button.SendClicked();
                return;
            }
            for (var element = shown; element != null; element = element.Parent)
            {
                if (element is ViewCell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(list.TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                    return;
                }
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            }
            Console.WriteLine($"nothing to tap shows \"{text}\"");
        }

        // What a renderer does each frame: list rows and carousel items made from their templates,
        // every element ready, and the pages laid out at a phone's size.
        static void Render()
        {
            var root = Application.Current?.MainPage;
            if (root == null) return;
            foreach (var element in All(root, false).OfType<VisualElement>())
                element.IsPlatformEnabled = true;
            if (root is IFlyoutPageController flyout)
                flyout.FlyoutBounds = flyout.DetailBounds = Platform.ScreenInfo.Bounds;
            root.Layout(Platform.ScreenInfo.Bounds);
            foreach (var element in All(root, true))
            {
                if (element is ListView list && list.Width > 0)
                {
                    var y = 0.0;
                    // Unlike a native list, which makes rows as they scroll into view, every row
                    // is laid out here, stacked at its measured height: rows 30 and 50 high sit at
                    // y 0 and 30.
                    foreach (View row in Children(list))
                    {
                        var height = row.Measure(list.Width, double.PositiveInfinity).Request.Height;
                        row.Layout(new Rectangle(0, y, list.Width, height));
                        y += height;
                    }
                }
                if (element is CarouselView carousel)
                    foreach (View item in Children(carousel))
                        item.Layout(new Rectangle(0, 0, carousel.Width, carousel.Height));
            }
        }

        static IEnumerable<Element> Shown(Element root) => All(root, true);

        static IEnumerable<Element> All(Element element, bool visibleOnly)
        {
            if (element == null || visibleOnly && element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element).ToList())
                foreach (var descendant in All(child, visibleOnly))
                    yield return descendant;
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case NavigationPage navigation: return new[] { navigation.CurrentPage };
                case ListView list: return list.TemplatedItems.OfType<ViewCell>().Select(cell => cell.View);
                case CarouselView carousel: return Realise(carousel);
                default: return ((IElementController)element).LogicalChildren;
            }
        }

        // One view per item, made again when the items change.
        static IEnumerable<View> Realise(CarouselView carousel)
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var realised = CarouselItems.GetOrCreateValue(carousel);
            if (!realised.Select(r => r.Item).SequenceEqual(items))
            {
                realised.ForEach(r => carousel.RemoveLogicalChild(r.View));
                realised.Clear();
                foreach (var item in items)
                {
                    var view = (View)carousel.ItemTemplate.CreateContent();
                    carousel.AddLogicalChild(view);
                    view.BindingContext = item;
                    realised.Add((item, view));
                }
            }
            return realised.Select(r => r.View);
        }
    }
}
