// Part of the phone stand-in: the screen and the device services a phone gives the app. Pages, popups,
// the loading page and alerts are shown as text; taps, typing and the back button act on them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LoyaltyApp.Dravonix;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Phone : ILodingPageService, IStatusBar, IQrCodeScanningService
    {
        public const double ScreenWidth = 360, ScreenHeight = 640;
        public static Phone Current { get; private set; }
        public UiThread Ui { get; } = new UiThread();
        public List<string> Errors { get; } = new List<string>();

        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly Dictionary<TabbedPage, Page> shownTab = new Dictionary<TabbedPage, Page>();
        readonly HashSet<NavigationPage> navigations = new HashSet<NavigationPage>();
        ContentPage loadingPage;
        TaskCompletionSource<string> camera;

        /// <summary>Sets up the platform once for this process.</summary>
        public static Phone Start()
        {
            if (Current != null) return Current;
            // Timers and the service's requests both need pool threads while the UI thread waits on HTTP.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            var phone = Current = new Phone();
            phone.Ui.Error += e => { phone.Errors.Add(e.ToString()); Console.WriteLine("[app error] " + e); };
            phone.Ui.Invoke(() =>
            {
                Device.PlatformServices = new PhonePlatform(phone.Ui);
                Device.Info = new PhoneDeviceInfo();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<ILodingPageService>(phone);
                DependencyService.RegisterSingleton<IStatusBar>(phone);
                DependencyService.RegisterSingleton<IQrCodeScanningService>(phone);
                // Alerts are only recorded here, not drawn as a dialog as the Xamarin.Forms
                // platforms do. The app's awaited DisplayAlert stays pending until a tap on Accept
                // or Cancel, or the back command, calls SetResult on the stored arguments.
                MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, alert) => phone.alerts.Add(alert));
            });
            return phone;
        }

        /// <summary>Starts the app afresh, as tapping its icon would, and returns the screen once it settles.</summary>
        public string Launch()
        {
            Ui.Invoke(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync(false);
                loadingPage = null;
                alerts.Clear();
                Errors.Clear();
                var app = new App();
                app.DescendantAdded += (s, e) => Enable(e.Element);
                app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
                app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(app.MainPage); };
                Show(app.MainPage);
            });
            return Screen();
        }

        void Show(Page page)
        {
            Enable(page);
            // Each shown page is laid out at the fixed 360 x 640 size and sent Appearing here. On
            // a phone, the platform renderer sizes the page to the device screen and raises
            // Appearing.
            page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
            page.SendAppearing();
        }

        /// <summary>Every element is platform-enabled as it joins the screen; pages get Appearing as a phone raises it.</summary>
        void Enable(Element element)
        {
            // No renderer is created for any element here, so IsPlatformEnabled is set by hand. On
            // a real platform, attaching a renderer sets it, and Forms skips layout of elements
            // that are not platform-enabled.
            if (element is VisualElement visual) visual.IsPlatformEnabled = true;
            if (element is NavigationPage nav && navigations.Add(nav))
            {
                nav.Pushed += (s, e) =>
                {
                    var stack = nav.Navigation.NavigationStack;
                    if (stack.Count > 1) stack[stack.Count - 2].SendDisappearing();
                    nav.ForceLayout();
                    e.Page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
                    e.Page.SendAppearing();
                };
                nav.Popped += (s, e) => { e.Page.SendDisappearing(); nav.CurrentPage.SendAppearing(); };
            }
            if (element is TabbedPage tabs && !shownTab.ContainsKey(tabs))
            {
                shownTab[tabs] = tabs.CurrentPage;
                tabs.CurrentPageChanged += (s, e) =>
                {
                    if (shownTab[tabs] != null && shownTab[tabs] != tabs.CurrentPage) shownTab[tabs].SendDisappearing();
                    shownTab[tabs] = tabs.CurrentPage;
                    tabs.CurrentPage?.SendAppearing();
                };
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Enable(child);
        }

        // ILodingPageService: a page shown over the current one until hidden.
        public void InitLoadingPage(ContentPage loadingIndicatorPage = null) => loadingPage = loadingIndicatorPage;

        public void ShowLoadingPage(ContentPage contentPage)
        {
            loadingPage = contentPage ?? loadingPage;
            Show(loadingPage);
        }

        public void HideLoadingPage()
        {
            loadingPage?.SendDisappearing();
            loadingPage = null;
        }

        // IStatusBar: the console has no status bar, so there is nothing to hide or show.
        public void HideStatusBar() { }
        public void ShowStatusBar() { }

        // IQrCodeScanningService: the camera returns what the user scans with the `scan` command.
        public Task<string> ScanAsync()
        {
            camera = new TaskCompletionSource<string>();
            return camera.Task;
        }

        /// <summary>Runs one command as the user would, lets the app settle and returns the screen.</summary>
        public string Do(string command)
        {
            var parts = command.Trim().Split(' ', 3);
            string verb = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? command.Trim().Substring(parts[0].Length).Trim() : "";
            string message = null;
            if (verb == "wait")
            {
                System.Threading.Thread.Sleep((int)(double.Parse(arg, CultureInfo.InvariantCulture) * 1000));
            }
            else if (verb != "show")
            {
                message = Ui.Invoke(() =>
                {
                    switch (verb)
                    {
                        case "tap": return Tap(arg);
                        case "type": return parts.Length < 2 ? "usage: type NAME TEXT" : Type(parts[1], parts.Length > 2 ? parts[2] : "");
                        case "back": return Back();
                        case "scan":
                            if (camera == null) return "the camera is not open";
                            var scanned = camera; camera = null; scanned.SetResult(arg); return null;
                        default: return "commands: show, tap TEXT, type NAME TEXT, back, scan TEXT, wait SECONDS, quit";
                    }
                });
            }
            return (message != null ? "! " + message + "\n" : "") + Screen();
        }

        public string Screen()
        {
            Ui.WaitIdle();
            return Ui.Invoke(Render);
        }

        Page CurrentPage()
        {
            Page page = Application.Current?.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null && !(page is TabbedPage)) page = container.CurrentPage;
            return page;
        }

        /// <summary>The layers on screen, top last: the page, its popups, the loading page.</summary>
        List<Page> Layers()
        {
            var layers = new List<Page> { CurrentPage() };
            layers.AddRange(PopupNavigation.Instance.PopupStack);
            if (loadingPage != null) layers.Add(loadingPage);
            foreach (var layer in layers.Where(l => l != null)) { if (layer.Parent == null) layer.Parent = Application.Current; Enable(layer); }
            return layers.Where(l => l != null).ToList();
        }

        string Render()
        {
            var text = new StringBuilder();
            var layers = Layers();
            for (int i = 0; i < layers.Count; i++)
            {
                var page = layers[i];
                text.AppendLine(i == 0 ? "== " + page.GetType().Name + (NavigationPage.GetHasNavigationBar(page) && !string.IsNullOrEmpty(page.Title) ? ": " + page.Title : "") + " ==" : "-- " + page.GetType().Name + " --");
                foreach (var line in Visible(page).Select(Describe).Where(d => d != null)) text.AppendLine("  " + line);
            }
            if (camera != null) text.AppendLine("-- camera: scanning (use: scan TEXT) --");
            foreach (var alert in alerts)
                text.AppendLine("-- alert: " + alert.Title + " --\n  " + alert.Message + "\n  [" + alert.Accept + "]" + (alert.Cancel != null ? " [" + alert.Cancel + "]" : ""));
            return text.ToString();
        }

        /// <summary>The visible elements of a page in screen order; for tabs, the bar and then the selected tab.</summary>
        IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            yield return element;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is TabbedPage tabs) children = new[] { tabs.CurrentPage };
            if (element is Xamarin.Forms.CarouselView carousel) children = CarouselItems(carousel);
            foreach (var child in children.Where(c => c != null).ToList())
                foreach (var e in Visible(child)) yield return e;
        }

        static IEnumerable<Element> CarouselItems(Xamarin.Forms.CarouselView carousel)
        {
            foreach (var item in carousel.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var view = carousel.ItemTemplate?.CreateContent() as View;
                if (view == null) continue;
                view.BindingContext = item;
                yield return view;
            }
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return null;
            }
        }

        static string Describe(Element e)
        {
            switch (e)
            {
                case TabbedPage tabs: return "tabs: " + string.Join(" | ", tabs.Children.Select(p => (p == tabs.CurrentPage ? "*" : "") + "[tab " + TabName(p) + "]"));
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(text) ? null : text;
                case Button button: return "[" + (string.IsNullOrEmpty(button.Text) ? button.StyleId : button.Text) + "]" + (button.IsEnabled ? "" : " (disabled)");
                case Entry entry:
                    var name = entry.Parent is Plugin.InputKit.Shared.Controls.AdvancedEntry advanced ? advanced.StyleId : entry.StyleId;
                    var shown = string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text;
                    return "<entry " + name + ": " + shown + ">" + (entry.IsEnabled ? "" : " (disabled)");
                case Picker picker: return "<picker " + picker.StyleId + ": " + picker.SelectedItem + ">";
                case DatePicker date: return "<date " + date.StyleId + ": " + date.Date.ToString("yyyy-MM-dd") + ">" + (date.IsEnabled ? "" : " (disabled)");
                case Switch sw: return (sw.IsToggled ? "(on) " : "(off) ") + sw.StyleId;
                case Plugin.InputKit.Shared.Controls.CheckBox check: return (check.IsChecked ? "[x] " : "[ ] ") + check.StyleId;
                case Plugin.InputKit.Shared.Controls.RadioButton radio: return (radio.IsChecked ? "(*) " : "( ) ") + radio.Text;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView qr: return "[QR " + qr.BarcodeValue + (qr.Matrix != null ? " " + qr.Matrix.Width + "x" + qr.Matrix.Height : "") + "]";
                case Image image: var source = Source(image.Source); return source == null ? null : "[img " + source + "]";
                case Lottie.Forms.AnimationView animation: return "[anim " + animation.Animation + "]";
                case ProgressBar progress: return "[progress " + progress.Progress.ToString("0.00", CultureInfo.InvariantCulture) + "]";
                case WebView web: return "[web " + (web.Source is UrlWebViewSource url ? url.Url : (web.Source as HtmlWebViewSource)?.Html) + "]";
                default: return null;
            }
        }

        static string TabName(Page page) => Source(page.IconImageSource) ?? page.GetType().Name;

        string Tap(string target)
        {
            if (alerts.Count > 0)
            {
                var alert = alerts[alerts.Count - 1];
                if (target != alert.Accept && target != alert.Cancel) return "an alert is open: tap " + alert.Accept + (alert.Cancel != null ? " or " + alert.Cancel : "");
                alerts.Remove(alert);
                alert.SetResult(target == alert.Accept);
                return null;
            }
            var elements = Visible(Layers().Last()).ToList();
            foreach (var exact in new[] { true, false })
            {
                bool Match(string s) => !string.IsNullOrEmpty(s) && (exact ? s == target : s.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
                foreach (var e in elements)
                {
                    if (e is Button button && (Match(button.Text) || Match(button.StyleId)))
                    {
                        if (!button.IsEnabled) return "the button is disabled";
                        ((IButtonController)button).SendClicked();
                        return null;
                    }
                    if (e is TabbedPage tabs && tabs.Children.FirstOrDefault(p => Match(TabName(p))) is Page tab)
                    {
                        tabs.CurrentPage = tab;
                        return null;
                    }
                    if (e is Switch sw && Match(sw.StyleId))
                    {
                        sw.IsToggled = !sw.IsToggled;
                        return null;
                    }
                    if (e is Label label && label.FormattedText != null)
                        foreach (var span in label.FormattedText.Spans.Where(s => Match(s.Text)))
                            foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                            {
                                tap.SendTapped(label);
                                return null;
                            }
                    var texts = new[] { e.StyleId, (e as Label)?.Text, (e as Plugin.InputKit.Shared.Controls.RadioButton)?.Text, (e as Image) != null ? Source(((Image)e).Source) : null, (e as Lottie.Forms.AnimationView)?.Animation };
                    if (texts.Any(Match) && TapAt(e)) return null;
                }
            }
            return "nothing to tap: " + target;
        }

        /// <summary>A finger on an element taps the nearest view up the tree that listens for taps.</summary>
        static bool TapAt(Element e)
        {
            for (; e != null; e = e.Parent)
            {
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped((View)e);
                    return true;
                }
            }
            return false;
        }

        string Type(string name, string value)
        {
            foreach (var e in Visible(Layers().Last()))
            {
                var owner = e.Parent is Plugin.InputKit.Shared.Controls.AdvancedEntry advanced ? advanced : e;
                bool named = owner.StyleId == name || (e as Entry)?.Placeholder == name;
                if (!named) continue;
                switch (e)
                {
                    case Entry entry:
                        if (!entry.IsEnabled) return "the entry is disabled";
                        entry.Text = value; return null;
                    case Picker picker:
                        var index = picker.Items.IndexOf(value);
                        if (index < 0) return "no such item: " + value;
                        picker.SelectedIndex = index; return null;
                    case DatePicker date: date.Date = DateTime.Parse(value, CultureInfo.InvariantCulture); return null;
                    case Xamarin.Forms.CarouselView carousel: carousel.Position = int.Parse(value); return null;
                }
            }
            return "nothing to type into: " + name;
        }

        string Back()
        {
            if (alerts.Count > 0)
            {
                var alert = alerts[alerts.Count - 1];
                alerts.Remove(alert);
                alert.SetResult(false);
                return null;
            }
            if (camera != null)
            {
                var closed = camera; camera = null; closed.SetResult(null); return null;
            }
            if (loadingPage != null) return null;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return null;
            }
            // On Android, a back press the app does not handle finishes the activity. Here the app
            // keeps running and only the message is returned.
            return Application.Current.MainPage.SendBackButtonPressed() ? null : "[the app would close]";
        }
    }
}
