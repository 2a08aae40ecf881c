/*
 * Code-behind for the main page. The constructor shows the status bar, optionally pushes a welcome
 * popup, and attaches left and right swipe recognizers to SwipeLayout. Three button handlers slide
 * the bxAnasayfa indicator and switch which of AnasayfaView and SubelerView is visible. WebService
 * posts credentials as JSON and returns campaign data. The back button asks for confirmation
 * before the process is ended.
 */
using CarouselView.FormsPlugin.Abstractions;
using Loyalty.Dto.Integration;
using LoyaltyApp.Dravonix.Popup;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Xam.Plugin.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private TabViewControl TabView;
        private StackLayout KampanyalarLayout;
        private StackLayout MenuLayout;
        private StackLayout SubeLayout;
        private CarouselViewControl myCarousel;

        public MainPage(bool IlkUye)
        {
            InitializeComponent();

            DependencyService.Get<IStatusBar>().ShowStatusBar();


            // IlkUyelikHediyePopupAsync is async void, so the constructor continues without
            // waiting for the popup. The popup text is fixed inside that method and does not
            // depend on its argument.
            if (IlkUye) IlkUyelikHediyePopupAsync(SystemParameters.StrIlkUyelik);

            var LeftSwipeGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            LeftSwipeGesture.Swiped += LeftSwipeGesture_Swiped;

            var RightSwipeGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            RightSwipeGesture.Swiped += RightSwipeGesture_Swiped;

            // Both recognizers share SwipeLayout, one for each direction.
            SwipeLayout.GestureRecognizers.Add(LeftSwipeGesture);
            SwipeLayout.GestureRecognizers.Add(RightSwipeGesture);
        }


        public async void IlkUyelikHediyePopupAsync(string strIlkUyelik)
        {
             await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new MessagePopup("Size avantajlar sunan Lumora üyeliğine hoşgeldiniz. İlk üyelik hediyenizi CÜZDANIM bölümünden görebilirsiniz.", "Tamam", true, true));
        }

        private void RightSwipeGesture_Swiped(object sender, SwipedEventArgs e)
        {

        }

        private void LeftSwipeGesture_Swiped(object sender, SwipedEventArgs e)
        {

        }

        internal void Starting()
        {
           
        }

        internal void Stoping()
        {
          
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Serializes the credential object and POSTs it synchronously with HttpWebRequest,
        /// blocking the calling thread until the response is read. If any step throws, the
        /// exception is caught and the freshly constructed SonucKampanya is returned with its
        /// defaults, so callers never receive null.
        /// </summary>
        public KampanyaKampanyaDetaySonuc WebService()
        {

            KampanyaKampanyaDetaySonuc SonucKampanya = new KampanyaKampanyaDetaySonuc();
            ServisKullaniciBilgileri KullaniciBilgileri = new ServisKullaniciBilgileri();
            KullaniciBilgileri.KullaniciAdi = "SERVICE_USERNAME";
            KullaniciBilgileri.Sifresi = "SERVICE_PASSWORD";
            KullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;
            var json = JsonConvert.SerializeObject(KullaniciBilgileri);
            string URL = SystemParameters.BaseUrl + "/Kampanya/IlkUyelikListele";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                HttpWebResponse httpResponse;
                // The body must be written and the stream closed before GetResponse, because
                // GetResponse is what completes the request.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    // When the body is empty or the JSON literal null, DeserializeObject returns
                    // null. The next line then throws, and that exception is handled by the catch
                    // below.
                    KampanyaKampanyaDetaySonuc sonuc = JsonConvert.DeserializeObject<KampanyaKampanyaDetaySonuc>(result);
                    // Only Kampanya and KampanyaDetay are copied into the returned object.
                    SonucKampanya.Kampanya = sonuc.Kampanya;
                    SonucKampanya.KampanyaDetay = sonuc.KampanyaDetay;
                }
            }
            catch (Exception)
            {
            }

            return SonucKampanya;
        }

        private void BtnAnasayfa_Clicked(object sender, EventArgs e)
        {
            // Slides the indicator back to x = 0 over 300 ms and restores its colour from
            // SystemParameters.GenelRenkKodu.
            bxAnasayfa.TranslateTo(0, 0, 300, Easing.Linear);
            AnasayfaView.IsVisible = true;
            SubelerView.IsVisible = false;
            bxAnasayfa.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
        }

        private void BtnSubeler_Clicked(object sender, EventArgs e)
        {
            double width = Application.Current.MainPage.Width;
            // The offset is half the page width. For example, a width of 360 gives 180.
            bxAnasayfa.TranslateTo(width / 2, 0, 300, Easing.Linear);
            AnasayfaView.IsVisible = false;
            SubelerView.IsVisible = true;
          
        }

        private void BtnMenu_Clicked(object sender, EventArgs e)
        {
            double width = Application.Current.MainPage.Width;
            // The offset is two thirds of the page width. For example, a width of 360 gives 360 /
            // 3 * 2 = 240.
            bxAnasayfa.TranslateTo(width / 3 * 2, 0, 300, Easing.Linear);
            AnasayfaView.IsVisible = false;
            // Both views are hidden here, and neither is made visible.
            SubelerView.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // logoutAsync is not awaited. Returning true marks the back press as handled straight
            // away, so the page stays open while the dialog waits for an answer.
            logoutAsync();
            base.OnBackButtonPressed();
            return true;
        }
        public async void logoutAsync()
        {

            bool action = await base.DisplayAlert("Uyarı", "Uygulamadan çıkış yapmak istediğinizden emin misiniz?", "Evet", "Hayır");
            // Choosing "Evet" ends the whole process. Choosing "Hayır" leaves the page as it was.
            if (action)
                Process.GetCurrentProcess().Kill();


        }


    }
}
