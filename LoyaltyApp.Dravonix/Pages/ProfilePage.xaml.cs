/*
 * Shows and edits the signed-in customer's profile. The host calls Starting, which runs
 * WebService: it POSTs the customer id to the MusteriGetir endpoint, fills the entries, date
 * picker, radio and switches from the reply, and locks some fields. The update button runs
 * MusteriGuncelleServisi, which validates the mail, rebuilds a MusteriDto from the controls and
 * POSTs it to MusteriGuncelle. The service and the page exchange a missing birth date as
 * 1900-01-01, and the date picker shows such a date as today. Logging out deletes a local account
 * file and swaps in a new login page as the main page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

//Bu profil sayfası firma ayarlarına göre if durumlarında verilerini değiştirmektedir.

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Settings from SystemParameters decide the initial visibility and colours, so they must
        /// be loaded before this page is built; customer data arrives later through Starting.
        /// </summary>
        public ProfilePage()
        {
            InitializeComponent();
            // When FirmaTest is set, the gender radio is hidden, though WebService still sets its
            // index and the update still reads it.
            if (SystemParameters.FirmaTest == true)
            {
                CinsiyetRadio.IsVisible = false;
            }

            // Users whose phone equals this fixed number never see the birth-date label;
            // WebService and the update handler check the same number before showing it again.
            if (SystemParameters.UserInfo.Phone=="6666666666")
            {
                labelWithDogumTarihi.IsVisible = false;
            }
                // GenelRenkKodu must be a hex colour string that Color.FromHex can parse.
                btnGuncelle.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);

            // The header name comes from the cached user info, not from the MusteriGetir reply, so
            // it does not change after WebService returns.
            profilename.Text = SystemParameters.UserInfo.Ismi + " " + SystemParameters.UserInfo.Soyismi;

            versiyonlbl.Text = SystemParameters.AppName + " Version: " + SystemParameters.VersiyonNumber;
        }

        /// <summary>
        /// Sends the FirmaId to the Firma endpoint and opens a WebViewPopup with the Hakkimizda
        /// text from the reply. A failed request, a failed parse or a null reply ends silently with
        /// no message, unlike the other service calls on this page.
        /// </summary>
        private void HakkimizdaWebService()
        {
            Loyalty.Dto.Integration.ServisKullaniciBilgileri servisKullaniciBilgileri = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();

            servisKullaniciBilgileri.KullaniciAdi = "SERVICE_USERNAME";
            servisKullaniciBilgileri.Sifresi = "SERVICE_PASSWORD";
            servisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;

            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(servisKullaniciBilgileri);
            string URL = SystemParameters.BaseUrl + "/Firma/";

            try
            {
                var httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                try
                {
                    using (var streamWriter =
                        new System.IO.StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(jsonString);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // GetRequestStream and GetResponse are the synchronous calls, so the calling
                    // thread waits until the server answers.
                    var httpResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            Loyalty.Dto.Objects.FirmaDto firmaDto = Newtonsoft.Json.JsonConvert.DeserializeObject<Loyalty.Dto.Objects.FirmaDto>(result);

                            // A body that deserializes to null, such as the text "null", opens no
                            // popup.
                            if (firmaDto != null)
                            {
                                Application.Current.MainPage.Navigation.PushAsync(new Popup.WebViewPopup(firmaDto.Hakkimizda));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// WebService is async void, so this returns at its first await and the controls are filled
        /// later on the UI context.
        /// </summary>
        internal void Starting()
        {
            WebService();
        }

        internal void Stoping()
        {
        }

        /// <summary>
        /// Loads the customer identified by SystemParameters.UserInfo.Id and copies the reply into
        /// the controls. A reply that cannot be mapped, for example a null body that makes musteri
        /// null, shows the generic error popup. An HTTP error status raises WebException and shows
        /// the same popup.
        /// </summary>
        public async void WebService()
        {
            Loyalty.Dto.Integration.MusteriIdIstek values = new Loyalty.Dto.Integration.MusteriIdIstek();
            values.skb = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USERNAME";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = SystemParameters.UserInfo.Id;

            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/MusteriGetir";

            try
            {
                var httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                try
                {
                    // The request body is written and closed before GetResponseAsync; the request
                    // is not sent until its stream is finished.
                    using (var streamWriter = new System.IO.StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(jsonString);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    var httpResponse = (System.Net.HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            Loyalty.Dto.Objects.MusteriDto musteri = Newtonsoft.Json.JsonConvert.DeserializeObject<Loyalty.Dto.Objects.MusteriDto>(result);

                            entryIsim.Text = musteri.Adi;
                            entrySoyIsim.Text = musteri.Soyadi;
                            entryTel.Text = musteri.Telefon;
                            // The phone entry is locked after loading, yet MusteriGuncelleServisi
                            // still sends entryTel.Text, so the loaded value is posted back
                            // unchanged.
                            entryTel.IsEnabled = false;
                            // Trim turns the single-space mail that the update sends for an empty
                            // entry back into an empty string.
                            entryMail.Text = musteri.Mail?.Trim();
                            // Rebuilding from Year, Month and Day keeps only the calendar date of
                            // the LdateTime.
                            dateDogumTarihi.Date = new DateTime(musteri.DogumTarihi.Year, musteri.DogumTarihi.Month, musteri.DogumTarihi.Day);
                            // The gender choice is loaded but cannot be changed on this page.
                            CinsiyetRadio.IsEnabled = false;
                            // The birth-date checkbox row stays hidden unless the stored date is
                            // the 1900-01-01 placeholder handled below.
                            checkstack.IsVisible = false;

                            // A stored date of 1900-01-01 means no birth date was saved. For users
                            // other than the fixed number, the picker is unlocked and set to
                            // today, the checkbox row is shown and checked, and the label is
                            // hidden. A real date, such as 1990-05-12, leaves the picker locked.
                            if (dateDogumTarihi.Date == new Loyalty.Dto.Helpers.LdateTime(1900, 1, 1).Value.Date)
                            {

                                if (SystemParameters.UserInfo.Phone != "6666666666")
                                {
                                    checkstack.IsVisible = true;
                                    chkDogumKontrol.IsChecked = true;
                                    labelWithDogumTarihi.IsVisible = false;
                                    dateDogumTarihi.IsEnabled = true;
                                    dateDogumTarihi.Date = new Loyalty.Dto.Helpers.LdateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).Value.Date;
                                }
                            }

                            else
                            {
                                dateDogumTarihi.IsEnabled = false;
                            }

                            // Any Cinsiyet other than these two strings leaves the radio at
                            // whatever index it already had.
                            if (musteri.Cinsiyet == "Erkek")
                            {
                                CinsiyetRadio.SelectedIndex = 0;
                            }

                            else if (musteri.Cinsiyet == "Kadın")
                            {
                                CinsiyetRadio.SelectedIndex = 1;
                            }

                            // Each switch is set in both branches, so a reload always overwrites
                            // what the user toggled before.
                            if (musteri.MobilBildirim)
                                switchBildirimOnay.IsToggled = true;
                            else
                                switchBildirimOnay.IsToggled = false;

                            if (musteri.SmsBildirim)
                                switchSmsOnay.IsToggled = true;
                            else
                                switchSmsOnay.IsToggled = false;
                        }
                        catch (Exception)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Hata oluştu!.", "Tamam", false, false), true);
                        }
                    }
                }
                catch (System.Net.WebException ex)
                {
                    var resp = ex.Response != null ? new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Hata oluştu!.", "Tamam", false, false), true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the update from the current control values. A non-empty mail that fails the pattern
        /// shows a warning and sends nothing. Otherwise the result popup tells success from failure
        /// by the Sonuc field of the reply.
        /// </summary>
        public async void MusteriGuncelleServisi()
        {
            bool kontrol = true;
            string mail = "";

            if (!string.IsNullOrEmpty(entryMail.Text?.Trim()))
            {
                if (System.Text.RegularExpressions.Regex.Match(entryMail.Text.Trim(), @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success)
                {
                    mail = entryMail.Text.Trim();
                }

                else
                {
                    kontrol = false;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Geçerli bir mail adresi yazınız.", "Tamam", false, false), true);
                }
            }
            else
            {
                mail = " ";
            }

            if (kontrol == true)
            {
                Loyalty.Dto.Objects.MusteriDto mdto = new Loyalty.Dto.Objects.MusteriDto();

                mdto.FirmaId = SystemParameters.FirmaId;
                mdto.Id = SystemParameters.UserInfo.Id;
                mdto.Adi = entryIsim.Text;
                mdto.Soyadi = entrySoyIsim.Text;
                mdto.Telefon = entryTel.Text;
                mdto.Mail = mail;
                // The picker's date becomes the LdateTime sent to the service.
                mdto.DogumTarihi = new Loyalty.Dto.Helpers.LdateTime(dateDogumTarihi.Date);

                // Today's date goes out as 1900-01-01, which reverses the today default set by
                // WebService for a missing date. A birth date that really is today is stored as
                // 1900-01-01 too, and the next load shows the checkbox row again.
                if (mdto.DogumTarihi.Value.Date == DateTime.Now.Date)
                {
                    mdto.DogumTarihi.Month = 1;
                    mdto.DogumTarihi.Day = 1;
                    mdto.DogumTarihi.Year = 1900;
                }

                // With no radio selection, SelectedIndex matches neither case and Cinsiyet keeps
                // the MusteriDto default.
                if (CinsiyetRadio.SelectedIndex == 0)
                    mdto.Cinsiyet = "Erkek";

                else if (CinsiyetRadio.SelectedIndex == 1)
                    mdto.Cinsiyet = "Kadın";

                if (switchBildirimOnay.IsToggled)
                    mdto.MobilBildirim = true;

                else
                    mdto.MobilBildirim = false;

                if (switchSmsOnay.IsToggled)
                    mdto.SmsBildirim = true;

                else
                    mdto.SmsBildirim = false;

                Loyalty.Dto.Integration.MusteriKayitIstek musteriKayit = new Loyalty.Dto.Integration.MusteriKayitIstek();
                musteriKayit.ServisKullaniciBilgileri = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();
                musteriKayit.ServisKullaniciBilgileri.KullaniciAdi = "SERVICE_USERNAME";
                musteriKayit.ServisKullaniciBilgileri.Sifresi = "SERVICE_PASSWORD";
                musteriKayit.ServisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;
                musteriKayit.musteriDto = mdto;

                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(musteriKayit);
                string URL = SystemParameters.BaseUrl + "/MusteriGuncelle";

                try
                {
                    var httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";

                    try
                    {
                        using (var streamWriter = new System.IO.StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                        {
                            streamWriter.Write(jsonString);
                            streamWriter.Flush();
                            streamWriter.Close();
                        }
                        var httpResponse = (System.Net.HttpWebResponse)await httpWebRequest.GetResponseAsync();
                        using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                        {
                            var result = streamReader.ReadToEnd();
                            try
                            {

                                Loyalty.Dto.Integration.MusteriSonuc musteriSonuc = Newtonsoft.Json.JsonConvert.DeserializeObject<Loyalty.Dto.Integration.MusteriSonuc>(result);

                                // Only ServisSonuc.Basarili counts as success; any other value
                                // shows the generic error popup.
                                if (musteriSonuc.Sonuc == Loyalty.Dto.Enums.ServisSonuc.Basarili)
                                {
                                    // After a successful save, the birth-date editing is locked
                                    // again and the label returns, except for the fixed-number
                                    // user.
                                    checkstack.IsVisible = false;
                                    dateDogumTarihi.IsEnabled = false;
                                    if (SystemParameters.UserInfo.Phone != "6666666666")
                                    {
                                        labelWithDogumTarihi.IsVisible = true;
                                    }
                                    // This is the only popup on the page created with true as its
                                    // third argument.
                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Bilgileriniz Güncellenmiştir.", "Tamam", true, false), true);
                                }

                                else
                                {
                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Hata oluştu!.", "Tamam", false, false), true);
                                };
                            }
                            catch (Exception ex)
                            {
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Hata oluştu!.", "Tamam", false, false), true);
                            }
                        }
                    }
                    catch (System.Net.WebException ex)
                    {
                        var resp = ex.Response != null ? new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Hata oluştu!.", "Tamam", false, false), true);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled. The page therefore stays,
        /// and the bottom bar switches to the Home tab.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BottomBarCreater bottomBarCreater = new BottomBarCreater(FirstView.Ana_Sayfa, false);
            bottomBarCreater.Change(BottomBarCreater.SelectedPage.Home);
            base.OnBackButtonPressed();
            return true;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The account is removed only when the user confirms with "Evet".
            bool action = await DisplayAlert("Uyarı", "Hesabınızdan çıkış yapmak istediğinizden emin misiniz?", "Evet", "Hayır");

            if (action)
            {
                // The file sits in the app's LocalApplicationData folder.
                var fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DravonixLoyaltyUserAccountDetail.txt");
                // The delete runs on its own thread, and the login page is set right away without
                // waiting for it to finish.
                System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(o => System.IO.File.Delete(fileName)));
                th.Start();
                // Replacing MainPage with a new NavigationPage discards the whole current
                // navigation stack, this page included.
                Application.Current.MainPage = new NavigationPage(new LoginWithPhone());
            }
        }

        private void BtnGuncelle_Clicked(object sender, EventArgs e)
        {

            // MusteriGuncelleServisi is async void, so the handler returns before validation
            // popups or the request finish.
            MusteriGuncelleServisi();
        }

        private void BtnKVKK_Clicked(object sender, EventArgs e)
        {
            // Pushes onto the navigation stack of the current main page, not this page's
            // Navigation, so it relies on the main page being a NavigationPage.
            Application.Current.MainPage.Navigation.PushAsync(new KvkkPage());
        }

        private void BtnKullanimKosul_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new UyelikSozlesme());
        }


        /// <summary>
        /// The label and the checkbox stay opposite: a checked box hides the birth-date label and
        /// an unchecked one shows it. WebService checks the box when the stored date is the
        /// 1900-01-01 placeholder.
        /// </summary>
        void CheckBox_CheckChanged(System.Object sender, System.EventArgs e)
        {
            if (chkDogumKontrol.IsChecked == true)
            {
                labelWithDogumTarihi.IsVisible = false;
            }
            else
            {
                labelWithDogumTarihi.IsVisible = true;
            }
        }
    }
}
