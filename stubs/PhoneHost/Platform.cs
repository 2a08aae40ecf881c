// Part of the phone stand-in: the Xamarin.Forms platform a phone would give the app (this machine has
// none). One UI thread runs the app's code, its timers, async continuations and the animation ticker;
// sizes are estimated from text on a 360 x 640 screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class UiThread : SynchronizationContext, IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        readonly BlockingCollection<(Action action, bool tick)> queue = new BlockingCollection<(Action, bool)>();
        int pending, requests;
        long lastWork;
        public Thread Thread { get; }
        public event Action<Exception> Error;

        public UiThread()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "ui" };
            Thread.Start();
            System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(this);
        }

        // The app's HTTP requests in flight keep the screen from settling too: the screen waits on their answers.
        public void OnNext(System.Diagnostics.DiagnosticListener listener) { if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this); }
        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref requests);
            else if (e.Key == "System.Net.Http.Response") { Interlocked.Exchange(ref lastWork, Environment.TickCount64); Interlocked.Decrement(ref requests); }
        }
        public void OnCompleted() { }
        public void OnError(Exception error) { }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (action, tick) in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Error?.Invoke(e); }
                finally
                {
                    if (!tick)
                    {
                        Interlocked.Exchange(ref lastWork, Environment.TickCount64);
                        Interlocked.Decrement(ref pending);
                    }
                }
            }
        }

        /// <summary>Timer ticks don't keep the screen from settling; all other work does.</summary>
        public void Enqueue(Action action, bool tick = false)
        {
            if (!tick) Interlocked.Increment(ref pending);
            queue.Add((action, tick));
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == Thread) return func();
            var done = new TaskCompletionSource<T>();
            Enqueue(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>Waits until no work has been queued or run for quietMs.</summary>
        public void WaitIdle(int quietMs = 200, int maxMs = 20000)
        {
            var end = Environment.TickCount64 + maxMs;
            while (Environment.TickCount64 < end)
            {
                if (Volatile.Read(ref pending) == 0 && Volatile.Read(ref requests) == 0 && Environment.TickCount64 - Interlocked.Read(ref lastWork) >= quietMs) return;
                Thread.Sleep(20);
            }
        }
    }

    public class PhoneTicker : Ticker
    {
        readonly UiThread ui;
        Timer timer;

        public PhoneTicker(UiThread ui) { this.ui = ui; }

        protected override void EnableTimer() => timer = new Timer(_ => ui.Enqueue(() => SendSignals(-1), true), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    public class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These are fixed sizes for a 1080 x 1920 screen at scale 3, whereas a real device reports
        /// its own display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);
        public override double ScalingFactor => 3;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so Device.Styles keys such as TitleStyle find no system style
        /// here, unlike the Android and iOS providers, which fill them.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's own storage (Forms keeps its image cache there), in a folder of the temp directory.</summary>
    public class AppStorage : IIsolatedStorageFile
    {
        static readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "phonehost-storage")).FullName;
        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    public class PhonePlatform : IPlatformServices
    {
        readonly UiThread ui;
        static readonly HttpClient http = new HttpClient();

        public PhonePlatform(UiThread ui) { this.ui = ui; }

        public bool IsInvokeRequired => Thread.CurrentThread != ui.Thread;
        /// <summary>
        /// The theme is always Light here, whereas the platforms report the device's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => ui.Enqueue(action);
        public Ticker CreateTicker() => new PhoneTicker(ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Every name gives Color.Default, whereas the platforms look up system colors by name.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
        /// <summary>
        /// The address is only printed, whereas Device.OpenUri on a phone hands it to the browser
        /// or another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] opening " + uri);
        public void QuitApplication() => Console.WriteLine("[app closed]");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Enqueue(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }, true), null, interval, Timeout.InfiniteTimeSpan);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 20;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        /// <summary>Text is about half its font size wide a character and wraps at the width given.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Sizes are estimated from the text instead of measured by a native control. A
            // 10-character Label at font size 14 gives 10 × 14 × 0.55 = 77 wide on one line, 14 ×
            // 1.3 = 18.2 high. At width 360, a 60-character Label is 462 wide, so it is capped at
            // 360, wraps to 2 lines and is 36.4 high.
            double width = Math.Min(widthConstraint, Phone.ScreenWidth);
            string text = null;
            double fontSize = 14, padding = 0, minHeight = 0;
            switch (view)
            {
                case Label label: text = label.FormattedText?.ToString() ?? label.Text; fontSize = label.FontSize; break;
                case Button button: text = button.Text; fontSize = button.FontSize; padding = 32; minHeight = 44; break;
                case InputView _: case Picker _: case DatePicker _: return new SizeRequest(new Size(Math.Min(200, width), 44));
                case Switch _: return new SizeRequest(new Size(50, 30));
                case ProgressBar _: case WebView _: case ItemsView _: return new SizeRequest(new Size(width, view is ProgressBar ? 4 : 200));
                default: return new SizeRequest(new Size(40, 40));
            }
            double textWidth = (text ?? "").Length * fontSize * 0.55 + padding;
            int lines = Math.Max(1, (int)Math.Ceiling(textWidth / Math.Max(1, width)));
            return new SizeRequest(new Size(Math.Min(textWidth, width), Math.Max(minHeight, lines * fontSize * 1.3)));
        }
    }
}
