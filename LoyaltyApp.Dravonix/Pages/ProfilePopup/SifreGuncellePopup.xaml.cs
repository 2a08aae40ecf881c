/*
 * Popup that changes the signed-in customer's password. The button handler checks the three
 * entries against each other and against the stored password. WebService then posts the new
 * password as JSON and reports the outcome in labelHata. The request runs synchronously on the
 * calling thread. SystemParameters.UserInfo.Pass is updated only when the service answers
 * Basarili, which keeps later old-password checks in step with the server.
 */
using LoyaltyApp.Dravonix.Objects;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages.ProfilePopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SifreGuncellePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SifreGuncellePopup()
        {
            InitializeComponent();
            btnClick.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            
            string yeni = entryYeniSifre.Text;
            string yeniTekrar = entryYeniSifreTekrar.Text;
            // Only the two new-password entries are tested for emptiness. An empty old password
            // still reaches the comparison below and fails unless it equals the stored value.
            if(!string.IsNullOrEmpty(yeni) && !string.IsNullOrEmpty(yeniTekrar))
            {
                if(yeni == yeniTekrar)
                {
                    // The old password is checked locally against UserInfo.Pass, so no request is
                    // sent when it differs.
                    if (entryEskiSifre.Text == SystemParameters.UserInfo.Pass)
                    {
                        WebService(SystemParameters.UserInfo.Id, yeni);
                    }
                    else
                        labelHata.Text = "Eski şifrenizi yanlış girdiniz";
                }
                else
                {
                    labelHata.Text = "Şifreler uyuşmuyor.";
             
                }
            }
            else
            {
                // All three placeholders turn red, including the old-password entry, which the
                // test above does not look at.
                labelHata.Text = "Boş bırakılamaz";
                entryYeniSifre.PlaceholderColor = Color.Red;
                entryYeniSifreTekrar.PlaceholderColor = Color.Red;
                entryEskiSifre.PlaceholderColor = Color.Red;

            }
        }
        /// <summary>
        /// Builds a MusteriSifreGuncelleIstek with service credentials, the firm id, the customer
        /// id and the new password. It POSTs it to BaseUrl plus /MusteriSifreGuncelle and reads the
        /// reply as MusteriGirisSonuc.
        /// </summary>
        public void WebService(int id, string sifre)
        {
            MusteriSifreGuncelleIstek api = new MusteriSifreGuncelleIstek();
            api.ServisKullaniciBilgileri = new ServisKullaniciBilgileri();

            api.ServisKullaniciBilgileri.KullaniciAdi = "SERVICE_USER";
            api.ServisKullaniciBilgileri.Sifresi = "SERVICE_PASSWORD";
            api.ServisKullaniciBilgileri.FirmaBilgi = SystemParameters.FirmaId;
            api.Id = id;
            api.Sifre = sifre;

            string jsonString = JsonConvert.SerializeObject(api);
            string siteUrl = SystemParameters.BaseUrl+ "/MusteriSifreGuncelle";

            try
            {

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(siteUrl);
                httpWebRequest.ContentType = "application/json";

                httpWebRequest.Method = "POST";

                try
                {
                    HttpWebResponse httpResponse;
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(jsonString);
                        streamWriter.Flush();
                        streamWriter.Close();

                    }
                    // GetResponse blocks until the server answers. A non-success HTTP status
                    // raises WebException, which is caught below and leaves labelHata as it was.
                    httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();

                        try
                        {
                            // A body that cannot be turned into MusteriGirisSonuc ends in the
                            // catch below, and no message is shown.
                            MusteriGirisSonuc res = JsonConvert.DeserializeObject<MusteriGirisSonuc>(result);
                            MusteriDto musteri = res.Musteri;
                            // Hata shows a retry message; any Sonuc other than Hata or Basarili
                            // leaves the label unchanged.
                            if(res.Sonuc == Loyalty.Dto.Enums.ServisSonuc.Hata)
                            {
                              labelHata.Text = "Daha sonra tekrar dene";
                            }
                            
                            if (res.Sonuc == Loyalty.Dto.Enums.ServisSonuc.Basarili)
                            {
                                labelHata.Text = "Şifreniz başarıyla güncellenmiştir";
                                // The cached password is replaced only after success, so a later
                                // change in this popup is checked against the new value.
                                SystemParameters.UserInfo.Pass = sifre;
                                labelHata.TextColor = Color.Green;
                            }

                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                catch (WebException)
                {

                }

            }
            catch (Exception)
            {
                // Exception yakalama..
            }
           
        }
    }
}
