/*
 * Runs the login screen: it checks that both entries are filled, posts a MusteriGirisIstek as JSON
 * to the server, and reacts to the MusteriGirisSonuc reply. Button_Clicked starts WebServiceAsync.
 * WebServiceAsync shows a looping loading animation, then either reports an error through
 * labelHata or, on success, saves the account to a file, stores the user info in SystemParameters
 * and builds the next screen. The guid field is created once per page and is written to the
 * account file on success.
 */
using LoyaltyApp.Dravonix.Objects;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lottie.Forms;
using Loyalty.Dto.Integration;
using System.Net;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System;
using LoyaltyApp.Dravonix;
using Loyalty.Dto.Enums;
using System.IO;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Generated once per page instance, so every login attempt from this page writes the same
        /// girisKodu in WriteAccountToDevice.
        /// </summary>
        private Guid guid = Guid.NewGuid();
        public LoginPage()
        {
            // Must run first, because the lines below reference labelRegister, entryId and
            // entryPass, which the XAML creates.
            InitializeComponent();
            DependencyService.Get<IStatusBar>().HideStatusBar();
            labelRegister.GestureRecognizers.Add(new TapGestureRecognizer(view => OnLabelClicked()));
            // Tapping either entry calls ScrollView, which scrolls loginbtn into view inside
            // scrollView.
            entryId.GestureRecognizers.Add(new TapGestureRecognizer(view => onEntryIdClicked()));
            entryPass.GestureRecognizers.Add(new TapGestureRecognizer(view => OnEntryPass()));
        }
        void OnEntryPass()
        {
            ScrollView();
        }

        void onEntryIdClicked()
        {
            ScrollView();
        }

        void OnLabelClicked()
        {     
        }
        /// <summary>
        /// Clears any earlier error, then either starts the request or, for each empty field,
        /// shakes it and turns its placeholder red. Each animation is awaited, so when both fields
        /// are empty the id entry moves first and the password entry after it.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        { 
            labelHata.IsVisible = false;
            if (!string.IsNullOrEmpty(entryId.Text) && !string.IsNullOrEmpty(entryPass.Text))
            {
                // Not awaited, so the handler returns while the request is still running;
                // WebServiceAsync reports its own outcome through labelHata.
                WebServiceAsync(entryId.Text, entryPass.Text, guid.ToString());
            }
            else 
            {
                if (String.IsNullOrEmpty(entryId.Text))
                {
                    // Slides the entry 100 units right over 500 ms with a bounce, then back to its
                    // place over 250 ms.
                    await entryId.TranslateTo(100, 0, 500, Easing.BounceOut);
                    await entryId.TranslateTo(0, 0, 250);
                    entryId.PlaceholderColor = Color.Red;
                    labelHata.IsVisible = true;
                    labelHata.Text = "Gerekli alanları doldurun.";

                }
                if (String.IsNullOrEmpty(entryPass.Text))
                {
                    await entryPass.TranslateTo(100, 0, 500, Easing.BounceOut);
                    await entryPass.TranslateTo(0, 0, 250);
                    entryPass.PlaceholderColor = Color.Red;
                    labelHata.IsVisible = true;
                    labelHata.Text = "Gerekli alanları doldurun.";
                }
            }
        }
        public async void ScrollView() {
            await scrollView.ScrollToAsync(loginbtn, ScrollToPosition.MakeVisible, true);
        }
        public async void WebServiceAsync(string mailYadaTelefon, string sifre, string guid)
        {
            // Looping animation shown while the request is pending; the non-looping one below
            // replaces it only on success.
            AnimationView animationVieww = new AnimationView
            {
                Animation = "glow_loading.json",
                Loop = true,
                AutoPlay = false,
                HeightRequest = 80,
                WidthRequest = 90,
            };
            AnimationView animationView = new AnimationView
            {
                Animation = "abc.json",
                Loop = false,
                AutoPlay = false,
                HeightRequest = 80,
                WidthRequest = 90,
            };
            animationLayout.Children.Add(animationVieww);
            animationVieww.IsVisible = true; animationVieww.Play();
            // Local helper shared by the failure paths: it shows the message and removes the
            // loading animation so it stops showing.
            void HataGoster(string mesaj)
            {
                labelHata.IsVisible = true;
                labelHata.Text = mesaj;
                animationLayout.Children.Remove(animationVieww);
            }
            MusteriGirisIstek values = new MusteriGirisIstek();
            values.ServisKullaniciBilgileri = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();
            values.ServisKullaniciBilgileri.KullaniciAdi = "<service-user>";
            values.ServisKullaniciBilgileri.Sifresi = "<service-password>";
            values.ServisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;
            values.MailYadaTelefon = mailYadaTelefon;
            values.Sifre = sifre;
            string json = JsonConvert.SerializeObject(values);
            // The path is appended with a leading slash, so a BaseUrl that ends in a slash gives a
            // URL with two slashes.
            var URL = SystemParameters.BaseUrl + "/Musteri/GirisKontrol";
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    // The body is written and the writer closed before GetResponseAsync is called.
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
                            // A KullaniciGirisHata result takes priority over everything else.
                            // Otherwise, success needs a non-null customer with both KhkkOnay and
                            // UyelikOnay true. A null customer shows the generic error, and a
                            // customer without both approvals shows the agreement message.
                            if (sonuc.Sonuc == ServisSonuc.KullaniciGirisHata)
                            {
                                await Task.Delay(10);
                                labelHata.IsVisible = true;
                                labelHata.Text = "Kullanıcı adınız veya şifreniz yanlış.";
                                animationLayout.Children.Remove(animationVieww);
                            }
                            else if (musteri != null && musteri.KhkkOnay==true && musteri.UyelikOnay==true)
                            {
                                // Writes the entered credentials to disk before the user info is
                                // set and the next screen is built.
                                WriteAccountToDevice();
                                await Task.Delay(10);
                                animationLayout.Children.Remove(animationVieww);
                                animationLayout.Children.Add(animationView);
                                animationView.Play();
                                await Task.Delay(10);
                                // Stores the customer and firm details from the reply, after which
                                // CreateBottomBarCreater(false) builds the next screen.
                                SystemParameters.SetUserInfo(musteri,sonuc.FirmaIsmi, sonuc.BonusIsmi, sonuc.FirmaId,sonuc.FirmaTest);
                                ScreenFactory.CreateBottomBarCreater(false);
                            }
                            else
                                HataGoster(musteri == null ? "Hata oluştu!." : "KVKK ve üyelik sözleşmesi onaylanmamış.");
                        }
                        catch (Exception ex)
                        {
                            // Any exception while parsing or handling the reply, including a null
                            // sonuc, ends in the generic error message.
                            System.Diagnostics.Debug.WriteLine(ex);
                            HataGoster("Hata oluştu!.");
                        }                  
                    }
                                        
                }
                catch (WebException ex)
                {
                    // A WebException, such as one for an error status or a failed connection, also
                    // ends in the generic message.
                    string resp = ex.Response != null ? new StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                    HataGoster("Hata oluştu!.");
                }
            }
            catch (Exception ex)
            {

                // Only logs the exception; labelHata and the loading animation are left as they
                // were.
                System.Diagnostics.Debug.WriteLine(ex);
            }
           
        }
        /// <summary>
        /// Reads the entries at call time and serializes them, together with this page's guid,
        /// through LoginObject.SerializeObject. The result goes to a fixed file name in the app's
        /// local data folder.
        /// </summary>
        public void WriteAccountToDevice()
        {
            var fullPath = Path.Combine(
                System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData),
                    "DravonixLoyaltyUserAccountDetail.txt"
                    );
            LoginObject loginObject = new LoginObject
            { id = entryId.Text, password = entryPass.Text,girisKodu = guid.ToString() };

            // WriteAllText replaces any earlier contents. If it throws, the reply-handling catch
            // shows the generic error.
            File.WriteAllText(fullPath, loginObject.SerializeObject());
        }
    }
}
