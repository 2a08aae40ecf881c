/*
 * Drives the phone-verification step of login. The constructor stores the phone number, Id and
 * guid, wires the back tap, and starts a 60-second countdown that ends by turning the countdown
 * label into a tappable resend link. Resending posts to SmsGonder and, once the reply parses,
 * swaps this page for a fresh instance. The login button sends the phone number and typed code to
 * Musteri/GirisKontrol, and the reply decides between an error view, the registration page, or
 * saving the account locally and building the main screens. Network and parse errors are caught
 * and not shown to the user.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Loyalty.Dto.Enums;
using Loyalty.Dto.Integration;
using LoyaltyApp.Dravonix.Objects;
using LoyaltyApp.Dravonix.Popup;
using LoyaltyApp.Dravonix.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{ [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPhoneOk : ContentPage
    {
        /// <summary>
        /// Holds the code last submitted from the entry; LoginButton_Clicked sets it just before
        /// the login request.
        /// </summary>
        string dogrulamaKodu = "";
        string phoneNumber = "";
        string Guid = "";
        /// <summary>
        /// Customer Id handed in by the caller; it is passed on to RegisterPage when the service
        /// reports a new user.
        /// </summary>
        private int id = 0;

        /// <summary>
        /// The timer callback returns this value, so setting it false stops Device.StartTimer after
        /// the current tick.
        /// </summary>
        private bool TimerActive { get; set; }
       

        public LoginPhoneOk(string PhoneNumber, int Id,string guid)
        {
            InitializeComponent();

            DependencyService.Get<IStatusBar>().ShowStatusBar();
            
            //iOS tarafında statusbar gözükmeme hatası alınıyor bu hatayı gidermek için eklenildi.
            NavigationPage.SetHasNavigationBar(this, false);

            // The back tap pops through Application.Current.MainPage's navigation rather than this
            // page's own Navigation.
            TapGestureRecognizer BackGes = new TapGestureRecognizer();
            BackGes.Tapped += BackGes_Tapped;

            phoneNumber = PhoneNumber;

            Guid = guid;
        
            id = Id;

            LoginButton.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);

            BackButton.GestureRecognizers.Add(BackGes);

            TimerActive = true;

            // The countdown runs in milliseconds: 60 * 1000 = 60000, reduced by 100 on each 100 ms
            // tick, giving 600 steps.
            var SecondForSendSms = 60;
            var TotalMiliSecond = SecondForSendSms * 1000;
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                if (!TimerActive) //Ticker false yapıldığında bu kontrol işe yarıyor.
                    return false;

                // Worked example: at 59000, miliSecond is 0 and second is 59, so the label shows
                // 59. At 58900, miliSecond is 900 and the label is left alone. The text therefore
                // changes once per second.
                var miliSecond = TotalMiliSecond % 1000; //Saniye kontrolü.
                var second = TotalMiliSecond / 1000;

                if (miliSecond == 0)
                {
                    labelSure.Text = second.ToString() + " saniye bekleyip tekrar isteyebilirsiniz.";
                    labelSure.TextColor = Color.Gray;
                }

                // The total reaches 0 on the tick after 100 is subtracted. On that tick the "0
                // saniye" text is written and then overwritten here. TimerActive goes false, so
                // the callback returns false and the timer stops.
                if (TotalMiliSecond < 100)
                {
                    labelSure.Text = "Tekrar Gönder!";
                    labelSure.TextColor = Color.FromHex(SystemParameters.GenelRenkKodu);
                    TimerActive = false;
                    // Each time the countdown expires, another recognizer is added to the label.
                    // Its command calls SmsWebServiceAsync without awaiting it, then resets the
                    // flag and the counter and hides the label.
                    labelSure.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
                    {
                        // Uses the constructor parameters captured by the lambda, which hold the
                        // same values as the phoneNumber and Guid fields.
                        SmsWebServiceAsync(PhoneNumber, guid);
                        TimerActive = true;
                        TotalMiliSecond=SecondForSendSms*1000;
                        labelSure.IsVisible = false;
                    }) });
                }

                TotalMiliSecond = TotalMiliSecond - 100;

                return TimerActive;
            });

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The 250 ms delay on the main thread lets the page finish appearing before the code
            // entry takes focus.
            Device.BeginInvokeOnMainThread(async () => {
               await Task.Delay(250);
                DogrulamaKodu.Focus();
            });
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or see its errors. It fills a
        /// MusteriTelefonIstek with the service credentials, the firm id and the notification id,
        /// and sends the guid as girisKodu.
        /// </summary>
        private async void SmsWebServiceAsync(string telefonNumarasi, string guid)
        {
            MusteriTelefonIstek values = new MusteriTelefonIstek();

            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USER";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.telefonNumarasi = telefonNumarasi;
            values.girisKodu = guid;
            values.bildirimId = SystemParameters.BildirimId;

            string json = JsonConvert.SerializeObject(values);

            string URL = SystemParameters.BaseUrl+"/SmsGonder";

            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                try
                {
                    // The JSON body must be written and the stream disposed before
                    // GetResponseAsync is called.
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
                            SmsSonuc sonuc = JsonConvert.DeserializeObject<SmsSonuc>(result);

                            // If the reply has no musteriDto, the resulting exception is swallowed
                            // by the catch below and the page stays as it is.
                            int Id = sonuc.musteriDto.Id;
                            await Task.Delay(10);
                            // The new page, with its own countdown, takes this one's place.
                            Navigation.InsertPageBefore(new LoginPhoneOk(telefonNumarasi, Id, guid), this);
                            await Navigation.PopAsync();
                        }
                        catch (Exception e)
                        {
                            
                        }
                    }
                }
                catch (WebException ex)
                {
                    // GetResponseAsync raises WebException for error status codes; when the server
                    // sent a response, its body is read here.
                    var resp = ex.Response != null ? new StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                }
            }
            catch (Exception excep)
            {
                excep.ToString();
            }
        }


        void BackGes_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Public and async void, so the outcome shows only through navigation or the popups below.
        /// The code is sent as the password (Sifre).
        /// </summary>
        public async void WebServiceAsync(string mailYadaTelefon, string sifre, int Id, string guid)
        {
            MusteriGirisIstek values = new MusteriGirisIstek();

            values.ServisKullaniciBilgileri = new ServisKullaniciBilgileri();
            values.ServisKullaniciBilgileri.KullaniciAdi = "SERVICE_USER";
            values.ServisKullaniciBilgileri.Sifresi = "SERVICE_PASSWORD";
            values.ServisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;

            values.MailYadaTelefon = mailYadaTelefon;
            values.Sifre = sifre;

            string json = JsonConvert.SerializeObject(values);

            string URL = SystemParameters.BaseUrl + "/Musteri/GirisKontrol";

            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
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
                            MusteriGirisSonuc sonuc = JsonConvert.DeserializeObject<MusteriGirisSonuc>(result);
                            Loyalty.Dto.Objects.MusteriDto musteri = sonuc.Musteri;

                            // Only three ServisSonuc values are handled; any other result leaves
                            // the page unchanged.
                            if (sonuc.Sonuc == ServisSonuc.KullaniciBulunamadi)
                            {
                                await Task.Delay(10);
                                // Init and Show each receive their own new PhoneViewOkError
                                // instance.
                                DependencyService.Get<ILodingPageService>().InitLoadingPage(new PhoneViewOkError());
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage(new PhoneViewOkError());
                            }
                            else if(sonuc.Sonuc == ServisSonuc.YeniKullanici)
                            {
                                // For a new user, only FirmaTest is kept from the reply;
                                // RegisterPage receives the phone number, Id and code.
                                SystemParameters.FirmaTest = sonuc.FirmaTest;

                                await Navigation.PushAsync(new RegisterPage(mailYadaTelefon,Id,sifre));
                            }
                            else if (sonuc.Sonuc == ServisSonuc.Basarili)
                            {
                                // The credentials are saved first, then the user info is set in
                                // SystemParameters, and only then are the bottom-bar screens
                                // built.
                                WriteAccountToDevice(mailYadaTelefon, sifre, guid);
                                SystemParameters.SetUserInfo(musteri, sonuc.FirmaIsmi, sonuc.BonusIsmi, sonuc.FirmaId, sonuc.FirmaTest);

                                await Task.Delay(10);

                                ScreenFactory.CreateBottomBarCreater(false);
                            }
                        }
                        catch(Exception ex)
                        {
                            ex.ToString();
                        }
                    }
                }
                catch (WebException ex)
                {
                    var resp = ex.Response != null ? new StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                }
            }
            catch (Exception excep)
            {
                excep.ToString();
            }
        }

        /// <summary>
        /// Overwrites the account file in LocalApplicationData on every call. The id parameter
        /// receives the phone number or mail, not a numeric Id.
        /// </summary>
        public void WriteAccountToDevice(string id, string sifre, string guid)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DravonixLoyaltyUserAccountDetail.txt");

            LoginObject loginObject = new LoginObject();
            loginObject.id = id;
            loginObject.password = sifre;
            loginObject.girisKodu = guid;

            string serializeLoginObject = loginObject.SerializeObject();

            File.WriteAllText(path, serializeLoginObject);
        }

        private async void LoginButton_Clicked(object sender, EventArgs e)
        {
            // The code needs at least four characters; for example, "123" shows the warning popup
            // instead of sending a request.
            if (!string.IsNullOrEmpty(DogrulamaKodu.Text) && DogrulamaKodu.Text.Length > 3)
            {
                dogrulamaKodu = DogrulamaKodu.Text;

                await Task.Delay(10);
                // Not awaited, so the handler returns while the login request is still in flight.
                WebServiceAsync(phoneNumber, dogrulamaKodu, id, Guid);
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new MessagePopup("Lütfen doğrulama kodunu eksiksiz girin.", "Tamam", false, true), true);
            }
        }


    }
}
