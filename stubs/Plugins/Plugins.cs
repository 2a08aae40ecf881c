// Stand-ins for the C#-only Xamarin plug-ins that NuGet does not serve here: only the members this app
// calls. The tab page and the progress ring do their work with Xamarin.Forms itself; the push service,
// phone dialer and map navigation are devices this machine lacks, so they say what the phone would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BottomBar.XamarinForms
{
    public class BottomBarPage : TabbedPage
    {
        public bool FixedMode { get; set; }
        public new object SelectedItem { get; set; }
    }
}

namespace Com.OneSignal.Abstractions
{
    public delegate void IdsAvailableCallback(string playerID, string pushToken);
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        // No push service reaches this machine, so no device id ever becomes available.
        public void IdsAvailable(Abstractions.IdsAvailableCallback callback)
        {
        }
    }
}

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal, Vertical }

    /// <summary>
    /// This stub draws nothing from ItemsSource and Position never moves, unlike the plug-in's
    /// carousel, which shows its items as pages the user can swipe through.
    /// </summary>
    public class CarouselViewControl : View
    {
        public IEnumerable ItemsSource { get; set; }
        public int Position { get; set; }
        public int InterPageSpacing { get; set; }
        public CarouselViewOrientation Orientation { get; set; }
    }
}

namespace Xam.Plugin.TabView
{
    public class TabItem
    {
        public TabItem(string headerText, View content, ImageSource headerIcon = null)
        {
            HeaderText = headerText;
            Content = content;
            HeaderIcon = headerIcon;
        }

        public string HeaderText { get; }
        public View Content { get; }
        public ImageSource HeaderIcon { get; }
    }

    public class TabViewControl : ContentView
    {
        public TabViewControl(IList<TabItem> tabItems, int selectedTabIndex = 0)
        {
            // Only the content of the tab at selectedTabIndex is shown, with no header strip and
            // no way to switch tabs, whereas the plug-in's TabViewControl draws tab headers and
            // switches content when one is tapped.
            Content = tabItems[selectedTabIndex].Content;
        }
    }
}

namespace Plugin.Messaging
{
    public class PhoneDialer
    {
        public void MakePhoneCall(string number)
        {
            Console.WriteLine("[phone dialer] calling " + number);
        }
    }

    public class CrossMessaging
    {
        public static CrossMessaging Current { get; } = new CrossMessaging();
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }
}

namespace Plugin.ExternalMaps.Abstractions
{
    public interface IExternalMaps
    {
        Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode);
    }
}

namespace Plugin.ExternalMaps
{
    public class CrossExternalMaps : Abstractions.IExternalMaps
    {
        public static Abstractions.IExternalMaps Current { get; } = new CrossExternalMaps();

        public Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode)
        {
            Console.WriteLine("[maps] navigating to " + name + ": " + string.Join(", ", street, city, state, zip, country, countryCode));
            return Task.FromResult(true);
        }
    }
}

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : ProgressBar
    {
        double animatedProgress;
        public double RingThickness { get; set; }
        public uint AnimationLength { get; set; } = 250;
        public Easing AnimationEasing { get; set; } = Easing.Linear;

        public double AnimatedProgress
        {
            get => animatedProgress;
            set
            {
                animatedProgress = value;
                this.ProgressTo(value, AnimationLength, AnimationEasing);
            }
        }
    }
}
