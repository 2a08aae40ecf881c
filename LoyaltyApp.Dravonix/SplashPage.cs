/*
 * Startup page that shows a full-screen splash image, checks network reachability, and then either
 * signs the user in from saved credentials or opens LoginWithPhone. OnAppearing runs the probe; on
 * success, controlAsync waits two seconds, reads the saved account file and calls WebServiceAsync
 * when the file holds an id, a password and an entry code. The push id that OneSignal reports
 * through IdsAvailable is stored in bildirimId and sent with the login request, so it is empty if
 * the callback has not yet fired. Failures end on LoginWithPhone, or on InternetPopup when there
 * is no connection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System;
using System.ComponentModel;
using System.IO;
using LoyaltyApp.Dravonix.Objects;
using LoyaltyApp.Dravonix.Popup;
using Rg.Plugins.Popup.Services;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Loyalty.Dto.Objects;
using LoyaltyApp.Dravonix.Pages;
using Com.OneSignal;
using Com.OneSignal.Abstractions;

namespace LoyaltyApp.Dravonix
{
    [DesignTimeVisible(false)]
    public class SplashPage : ContentPage
    {
        private Image splashImage;
        private string bildirimId = string.Empty;

        public SplashPage()
        {
            // The status bar is resolved through DependencyService, so each platform needs a
            // registered IStatusBar implementation for this constructor to succeed.
            DependencyService.Get<IStatusBar>().HideStatusBar();

            NavigationPage.SetHasNavigationBar(this, false);

            splashImage = new Image
            {
                Source = "newSplash.png",
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            };
            // The callback can arrive at any time; controlAsync reads bildirimId only after its
            // delay.
            OneSignal.Current.IdsAvailable(IdsAvailable);
            Content = splashImage;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs each time the page is shown again, so the probe and login can
            // repeat. controlAsync is started without being awaited.
            if (await CheckInternetConnection())
                controlAsync();
            else
            {
                // Without a connection, the login flow is not started from here.
                await PopupNavigation.Instance.PushAsync(new InternetPopup(), true);
            }
        }
        private void IdsAvailable(string userID, string pushToken)
        {
            bildirimId = userID;
        }
        public async void controlAsync()
        {
            // Keeps the splash on screen for two seconds before any navigation.
            await Task.Delay(2000);

            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DravonixLoyaltyUserAccountDetail.txt");

            if (!string.IsNullOrEmpty(fileName))
            {
                LoginObject hesapbilgileri = new LoginObject();

                // A missing or unreadable file, or content that fails to deserialize, is swallowed
                // and leaves the freshly created LoginObject in place for the check below.
                try
                {
                    string reading = File.ReadAllText(fileName);
                    hesapbilgileri = hesapbilgileri.DeserializeObject(reading);
                }
                catch (Exception)
                {
                }
                // All three saved values must be non-empty; if any one is blank, the user goes to
                // phone login.
                if (!string.IsNullOrEmpty(hesapbilgileri.id) && !string.IsNullOrEmpty(hesapbilgileri.password) && !string.IsNullOrEmpty(hesapbilgileri.girisKodu))
                {
                    await WebServiceAsync(hesapbilgileri.id, hesapbilgileri.password, hesapbilgileri.girisKodu,bildirimId);
                }
                else
                {
                    await Navigation.PushAsync(new LoginWithPhone());
                }
            }
            else
                await Navigation.PushAsync(new LoginWithPhone());
        }
        /// <summary>
        /// Posts the saved id and password as JSON to the GirisKontrol endpoint, together with
        /// service-level account details, the company id and the push id, and then routes on the
        /// reply. giriskodu is not sent; it is only compared with the code in the returned customer
        /// record.
        /// </summary>
        public async Task WebServiceAsync(string mailYadaTelefon, string sifre,string giriskodu,string bildirimId)
        {
            Loyalty.Dto.Integration.MusteriGirisIstek values = new Loyalty.Dto.Integration.MusteriGirisIstek();
            values.ServisKullaniciBilgileri = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();
            values.ServisKullaniciBilgileri.KullaniciAdi = "<service-user>";
            values.ServisKullaniciBilgileri.Sifresi = "<service-password>";
            values.ServisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;

            values.MailYadaTelefon = mailYadaTelefon;
            values.Sifre = sifre;
            values.BildirimId = bildirimId;
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(values);

            string URL = SystemParameters.BaseUrl + "/Musteri/GirisKontrol";
            try
            {
                // Failures outside the inner try are swallowed by the outer catch and leave the
                // splash page showing. These include an invalid URL in WebRequest.Create and
                // navigation failing inside an inner catch.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                try
                {
                    using (var streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            var sonuc = Newtonsoft.Json.JsonConvert.DeserializeObject<Loyalty.Dto.Integration.MusteriGirisSonuc>(result);
                            var musteri = sonuc.Musteri;
                            
                            // An explicit login error, a missing customer, or a customer whose
                            // GirisKodu differs from the saved one all return to phone login. Only
                            // a match stores the user details and builds the bottom bar with
                            // ilkUye false.
                            if (sonuc.Sonuc == Loyalty.Dto.Enums.ServisSonuc.KullaniciGirisHata)
                            {
                                await Navigation.PushAsync(new LoginWithPhone());
                            }
                            else if (musteri != null && musteri.GirisKodu == giriskodu)
                            {
                                SystemParameters.SetUserInfo(musteri, sonuc.FirmaIsmi,sonuc.BonusIsmi, sonuc.FirmaId, sonuc.FirmaTest);
                                ScreenFactory.CreateBottomBarCreater(false);
                            }
                            else
                            { 
                                await Navigation.PushAsync(new LoginWithPhone());
                            }
                        }
                        catch (Exception ex)
                        {
                            await Navigation.PushAsync(new LoginWithPhone());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Request and response failures fall back to phone login; this includes a
                    // non-success HTTP status, which GetResponseAsync raises as a WebException.
                    await Navigation.PushAsync(new LoginWithPhone());
                }
            }
            catch (Exception ex)
            {
               
            }
        }

        /// <summary>
        /// Any successful response from InternetKontrolUrl counts as connectivity; any exception,
        /// including a timeout or an error status, returns false.
        /// </summary>
        public async Task<bool> CheckInternetConnection()
        {
            string URL = SystemParameters.InternetKontrolUrl;
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.Timeout = 5000;
                var httpWebResponse = await httpWebRequest.GetResponseAsync();
                // Closing the response releases its connection.
                httpWebResponse.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
