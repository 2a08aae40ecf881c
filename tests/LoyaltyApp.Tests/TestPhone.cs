using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LoyaltyService;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoyaltyApp.Tests
{
    /// <summary>
    /// The app on the phone stand-in against the service stand-in, both in this process, with the account
    /// file in a folder of its own.
    /// </summary>
    public static class TestPhone
    {
        static readonly Lazy<Phone> phone = new Lazy<Phone>(() =>
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("loyalty-tests").FullName);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Program.UseLocalService(port);
            return Phone.Start();
        });

        public static Phone Phone => phone.Value;
        public static Store Service => LoyaltyServer.Store;
        public static string AccountFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DravonixLoyaltyUserAccountDetail.txt");

        /// <summary>Starts the app, signed out unless keepAccount, and returns the screen after the splash.</summary>
        public static string Start(bool keepAccount = false)
        {
            if (!keepAccount) File.Delete(AccountFile);
            Phone.Launch();
            return Phone.Do("wait 2.5");
        }

        /// <summary>Runs the commands in turn and returns the last screen.</summary>
        public static string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands) screen = Phone.Do(command);
            return screen;
        }

        /// <summary>The element of the app named NAME in its XAML.</summary>
        public static Xamarin.Forms.VisualElement Find(string name) => Phone.Ui.Invoke(() => Find(Xamarin.Forms.Application.Current.MainPage, name));

        static Xamarin.Forms.VisualElement Find(Xamarin.Forms.Element element, string name)
        {
            if (element.StyleId == name) return (Xamarin.Forms.VisualElement)element;
            var children = element is Xamarin.Forms.IPageContainer<Xamarin.Forms.Page> pages ? new Xamarin.Forms.Element[] { pages.CurrentPage } : ((Xamarin.Forms.IElementController)element).LogicalChildren.ToArray();
            return children.Select(c => Find(c, name)).FirstOrDefault(e => e != null);
        }

        /// <summary>Registers a new customer from the start and returns the screen the form leads to.</summary>
        public static string Register(string telefon)
        {
            SignIn(telefon);
            return Do("type entryIsim Ali", "type entrySoyIsim Demir", "tap chkDogumKontrol", "tap switchKhkkonay", "tap switchSozlesmeonay", "tap Kayıt Ol", "tap Tamam");
        }

        /// <summary>Runs the steps while the service refuses the app: it answers another company 403.</summary>
        public static void WhileTheServiceRefuses(Action steps)
        {
            var firma = LoyaltyApp.Dravonix.SystemParameters.FirmaId;
            LoyaltyApp.Dravonix.SystemParameters.FirmaId = 999;
            try { steps(); }
            finally { LoyaltyApp.Dravonix.SystemParameters.FirmaId = firma; }
        }

        /// <summary>Scans a receipt on the barcode tab and closes the service's answer.</summary>
        public static string Scan(string barkod) => Do("tap ic_action_barcode.png", "wait 2", "tap Hesaptaki QR Kodu Oku", "scan " + barkod, "tap Tamam");

        public static string SmsCode(string telefon) => Service.Musteriler.First(m => m.Telefon == telefon).Sifre;

        /// <summary>Signs in from the start with the phone number and the code the service sent to it.</summary>
        public static string SignIn(string telefon = "5321234567")
        {
            Start();
            Do("type PhoneNumberLabel " + telefon, "tap DEVAM");
            return Do("type DogrulamaKodu " + SmsCode(telefon), "tap DEVAM");
        }
    }
}
