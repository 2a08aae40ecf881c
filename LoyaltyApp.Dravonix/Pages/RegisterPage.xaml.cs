/*
 * A Xamarin.Forms registration page collects name, surname, phone, an optional email, a birth
 * date, a gender and consent toggles, then sends them to the server as a customer update. The
 * submit flow runs btnKayit_Clicked, then the required-field check in BosAlanSorgulama, then the
 * email pattern, then the consent checks and DTO building in MusteriKayit, and finally the JSON
 * POST in WebServiceAsync. Page fields, the static SystemParameters (UserInfo, FirmaId, BaseUrl)
 * and the consent flags set by the switch handlers carry state between these steps. On a
 * successful result the login details are written to a local file and the bottom bar screens are
 * built.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Loyalty.Dto.Helpers;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using LoyaltyApp.Dravonix.Objects;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// Both tap commands ignore their string parameter, and each read of the property builds a
        /// new Command. They reach the XAML through BindingContext = this, which is set at the end
        /// of the constructor.
        /// </summary>
        public ICommand TapCommandKvkk => new Command<string>(async (url) => await Application.Current.MainPage.Navigation.PushAsync(new KvkkPage()));

        public ICommand TapCommandUye => new Command<string>(async (url) => await Application.Current.MainPage.Navigation.PushAsync(new UyelikSozlesme()));
        /// <summary>
        /// The switch Toggled handlers below write these flags. MusteriKayit reads khkkonay and
        /// sozlesme as gates for registration and maps smsonay to SmsBildirim.
        /// </summary>
        private bool khkkonay = false, sozlesme = false, smsonay = false, postaonay = false, kvkkDurum = false;
        /// <summary>
        /// The password comes from the caller. It is copied into the DTO and UserInfo.Pass, and on
        /// success it is written to the account file.
        /// </summary>
        private string Sifre;
        /// <summary>
        /// Id is stored in the shared UserInfo before WebService is called, because WebService
        /// reads UserInfo.Id to build its request.
        /// </summary>
        public RegisterPage(string telefon, int Id, string sifre)
        {
            InitializeComponent();
            if (SystemParameters.UserInfo.Phone == "6666666666")
            {
                labelWithDogumTarihi.IsVisible = false;
            }
            SystemParameters.UserInfo.Id = Id;
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            btnKayit.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            // WebService is an async void call and is not awaited, so the lines below run before
            // its request completes.
            WebService();
            if (kvkkDurum == true)
            {
                khkkonay = true;
            }
            entryTel.Text = telefon;
            if (SystemParameters.FirmaTest)
            {
                Sex.IsVisible = false;
            }
            
            // MusteriKayit reads index 0 as "Erkek" and any other index (in practice 1) as
            // "Kadın".
            CinsiyetRadio.SelectedIndex = 0;
            entryTel.IsDisabled = true;
            Sifre = sifre;
            BindingContext = this;
        }

        /// <summary>
        /// Returning true regardless of the base result tells Xamarin.Forms the press was handled,
        /// so the hardware back button does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }

        private void btnKayit_Clicked(object sender, EventArgs e)
        {
            // The button is hidden to block repeated submits while validating and posting. Each
            // branch in this method that stops the flow shows it again.
            btnKayit.IsVisible = false;
            if (BosAlanSorgulama())
            {
                if (string.IsNullOrEmpty(entryMail.Text))//Mail boşsa
                {
                    MusteriKayit();
                }
                else//Mail doluysa
                {
                    Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
                    Match match = regex.Match(entryMail.Text);
                    if (match.Success)
                        MusteriKayit();
                    else
                    {
                        labelHata.Text = "Epostanız (" + entryMail.Text + ") hatalıdır.";
                        labelHata.IsVisible = true;
                        btnKayit.IsVisible = true;
                    }
                }
            }
            else
            {
                labelHata.IsVisible = true;
                labelHata.Text = "Boş alanları doldurun.";
                btnKayit.IsVisible = true;
            }
        }

        /// <summary>
        /// Consent is checked in order: the personal-data toggle first, then the membership
        /// agreement. Only when both are on is a DTO built and sent.
        /// </summary>
        private void MusteriKayit()
        {
            if (khkkonay)//kvkk onaylı
            {
                if (sozlesme)//sozlesme onaylı
                {
                    MusteriDto musteri = new MusteriDto();
                    LdateTime dt = new LdateTime();

                    musteri.Adi = entryIsim.Text;
                    musteri.Soyadi = entrySoyIsim.Text;
                    musteri.Id = SystemParameters.UserInfo.Id;
                    musteri.Telefon = entryTel.Text;
                    // An empty email is sent as a single space rather than null.
                    musteri.Mail = entryMail.Text ?? " ";
                    musteri.Sifre = Sifre;
                    dt.Month = dateDogumTarihi.Date.Month;
                    dt.Day = dateDogumTarihi.Date.Day;
                    dt.Year = dateDogumTarihi.Date.Year;
                    // A picker date equal to today is treated as "no birth date" and replaced with
                    // 1 January 1900. BosAlanSorgulama only lets today's date through when
                    // chkDogumKontrol is checked, so that is the only way this branch is reached.
                    // For example, with the box ticked and the picker left on today, the server
                    // receives 1900-01-01.
                    if (dt.Value.Date == System.DateTime.Now.Date)
                    {
                        dt.Month = 1;
                        dt.Day = 1;
                        dt.Year = 1900;
                    }
                    int cinsiyet = CinsiyetRadio.SelectedIndex;

                    if (cinsiyet == 1)
                    {
                        musteri.Cinsiyet = "Kadın";
                    }
                    else
                    {
                        musteri.Cinsiyet = "Erkek";
                    }
                    musteri.DogumTarihi = dt;
                    musteri.UyelikIptali = false;
                    musteri.MobilBildirim = true;
                    musteri.ilkGuncelleme = true;
                    musteri.FirmaId = SystemParameters.FirmaId;
                    // UserInfo is filled before the server answers. On success, WebServiceAsync
                    // overwrites Ismi with the full "Adi Soyadi" form.
                    SystemParameters.UserInfo.Ismi = musteri.Adi;
                    SystemParameters.UserInfo.Soyismi = musteri.Soyadi;
                    SystemParameters.UserInfo.Phone = musteri.Telefon;
                    SystemParameters.UserInfo.Pass = musteri.Sifre;
                    musteri.GirisKodu = SystemParameters.GirisKodu;
                    musteri.BildirimId = SystemParameters.BildirimId;
                    if (smsonay)
                        musteri.SmsBildirim = true;
                    else
                        musteri.SmsBildirim = false;

                    // The call is not awaited, so MusteriKayit returns at once and the button
                    // stays hidden until WebServiceAsync's handlers show it again.
                    WebServiceAsync(musteri);
                }
                else
                {
                    labelHata.Text = "Kullanım koşulları ve üyelik sözleşmesi onaylamanız gerekmektedir.";
                    labelHata.IsVisible = true;
                    btnKayit.IsVisible = true;
                }
            }
            else
            {
                // When kvkkDurum is true, no message is shown, but the button is still restored.
                if (!kvkkDurum)
                {
                    labelHata.Text = "Kişisel verileri saklama metnini onaylamanız gerekmektedir.";
                    labelHata.IsVisible = true;
                }
                btnKayit.IsVisible = true;
            }
        }

        /// <summary>
        /// Every field is checked instead of stopping at the first failure, so all empty fields
        /// turn their placeholder red at once and the caller gets a single combined result.
        /// </summary>
        public bool BosAlanSorgulama()
        {
            bool durum = true;
            if (string.IsNullOrEmpty(entryIsim.Text))
            {
                entryIsim.PlaceholderColor = Color.Red;
                durum = false;
            }
            if (string.IsNullOrEmpty(entrySoyIsim.Text))
            {
                entrySoyIsim.PlaceholderColor = Color.Red;
                durum = false;
            }
            if (string.IsNullOrEmpty(entryTel.Text))
            {
                entryTel.PlaceholderColor = Color.Red;
                durum = false;
            }
            // A birth date is required only while the checkbox is unchecked, and today's date
            // counts as "not chosen".
            if (!chkDogumKontrol.IsChecked && dateDogumTarihi.Date == System.DateTime.Now.Date)
            {
                dateDogumTarihi.TextColor = Color.Red;
                durum = false;
            }
            return durum;
        }

        /// <summary>
        /// The method wraps the DTO with service credentials and the company id, posts it as JSON
        /// to BaseUrl + "/MusteriGuncelle", and reads a MusteriSonuc whose Sonuc code decides
        /// whether the session is stored.
        /// </summary>
        public async void WebServiceAsync(MusteriDto musteriDto)
        {
            var values = new MusteriKayitIstek();
            values.ServisKullaniciBilgileri = new ServisKullaniciBilgileri();
            values.ServisKullaniciBilgileri.KullaniciAdi = "<SERVICE_USER>";
            values.ServisKullaniciBilgileri.Sifresi = "<SERVICE_PASSWORD>";
            values.ServisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriDto = musteriDto;

            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/MusteriGuncelle";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {

                    // The body must be written and the request stream closed before
                    // GetResponseAsync is called, because the response is requested only after the
                    // full JSON is sent.
                    using (var streamWriter = new System.IO.StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }



                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();

                    using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            MusteriSonuc sonuc = JsonConvert.DeserializeObject<MusteriSonuc>(result);
                            var durum = sonuc.Sonuc;
                            // StrIlkUyelik is stored in the shared parameters whatever the result
                            // code is.
                            SystemParameters.StrIlkUyelik = sonuc.StrIlkUyelik;
                            // The two accepted codes run the same steps and differ only in the
                            // flag passed to CreateBottomBarCreater: false for Basarili and true
                            // for HediyeKazanarakGiris. Both read sonuc.FirmaDto, so a null
                            // FirmaDto throws into the catch below.
                            if (sonuc.Sonuc == Loyalty.Dto.Enums.ServisSonuc.Basarili)
                            {
                                SystemParameters.UserInfo.Id = musteriDto.Id;
                                SystemParameters.UserInfo.Ismi = musteriDto.Adi + " " + musteriDto.Soyadi;
                                SystemParameters.UserInfo.Phone = musteriDto.Telefon;
                                SystemParameters.UserInfo.BonusIsmi = sonuc.FirmaDto.BonusIsmi;
                                WriteAccountToDevice(musteriDto.Telefon, musteriDto.Sifre, musteriDto.GirisKodu);
                                ScreenFactory.CreateBottomBarCreater(false);
                            }
                            else if (sonuc.Sonuc == Loyalty.Dto.Enums.ServisSonuc.HediyeKazanarakGiris)
                            {
                                SystemParameters.UserInfo.Id = musteriDto.Id;
                                SystemParameters.UserInfo.Ismi = musteriDto.Adi + " " + musteriDto.Soyadi;
                                SystemParameters.UserInfo.Phone = musteriDto.Telefon;
                                SystemParameters.UserInfo.BonusIsmi = sonuc.FirmaDto.BonusIsmi;
                                WriteAccountToDevice(musteriDto.Telefon, musteriDto.Sifre, musteriDto.GirisKodu);
                                ScreenFactory.CreateBottomBarCreater(true);
                            }
                            // This line is reached for every parsed result. For codes other than
                            // the two handled, only the button comes back and labelHata is left as
                            // it was.
                            btnKayit.IsVisible = true;
                        }
                        catch (Exception ex)
                        {
                            // A response that cannot be parsed, or a null sonuc, ends up here and
                            // shows a generic error.
                            labelHata.Text = "Hata oluştu!.";
                            labelHata.IsVisible = true;
                            btnKayit.IsVisible = true;
                        }
                    }
                }
                catch (WebException ex)
                {
                    // GetResponseAsync raises WebException for error status codes. The error body
                    // is read only when a response object exists, and the user sees the generic
                    // message.
                    string resp = ex.Response != null ? new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                    labelHata.Text = "Hata oluştu!.";
                    labelHata.IsVisible = true;
                    btnKayit.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The method sends the current UserInfo.Id with the service credentials to BaseUrl +
        /// "/MusteriGetir" and deserializes the reply into a MusteriDto.
        /// </summary>
        public async void WebService()
        {

            var values = new MusteriIdIstek();

            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "<SERVICE_USER>";
            values.skb.Sifresi = "<SERVICE_PASSWORD>";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = SystemParameters.UserInfo.Id;


            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/MusteriGetir";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    using (var streamWriter = new System.IO.StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }



                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();

                    using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {

                            MusteriDto musteriDto = JsonConvert.DeserializeObject<MusteriDto>(result);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (WebException ex)
                {
                    // Reads the error body returned with a failed status code.
                    string resp = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The serialized LoginObject holds the phone as id, the password and the GirisKodu. It is
        /// stored in the app's local data folder, and File.WriteAllText replaces any earlier
        /// account file.
        /// </summary>
        private void WriteAccountToDevice(string telefon, string sifre, string guid)//Hesabı telefona yazar
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DravonixLoyaltyUserAccountDetail.txt");
            LoginObject account = new LoginObject();
            account.id = telefon;
            account.password = sifre;
            account.girisKodu = guid;
            var loginString = account.SerializeObject();
            System.IO.File.WriteAllText(path, loginString);
        }

        private void switchKhkkonay_Toggled(object sender, ToggledEventArgs e)
        {
            // Sets the personal-data consent flag that MusteriKayit checks first.
            khkkonay = e.Value;
        }

        private void switchSozlesmeonay_Toggled(object sender, ToggledEventArgs e)
        {
            // Sets the membership agreement flag, which is checked after the personal-data
            // consent.
            sozlesme = e.Value;
        }

        private void switchSmsOnay_Toggled(object sender, ToggledEventArgs e)
        {
            // Copied into musteri.SmsBildirim when the DTO is built.
            smsonay = e.Value;
        }

        private void BtnKVKK_Clicked(object sender, EventArgs e)
        {
            // PushAsync is not awaited, so the handler returns while navigation runs.
            Application.Current.MainPage.Navigation.PushAsync(new KvkkPage());
        }

        private void BtnUyelikSozlesmesi_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new UyelikSozlesme());
        }

        private void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            // Ticking the box hides the birth date row and greys its label, which also relaxes the
            // birth date check in BosAlanSorgulama. Unticking restores both.
            if (chkDogumKontrol.IsChecked)
            {
                labelWithDogumTarihi.IsVisible = false;
                labeldogumtarihi.TextColor = Color.LightGray;
            }
            else
            {
                labelWithDogumTarihi.IsVisible = true;
                labeldogumtarihi.TextColor = Color.Black;
            }
        }
    }
}
