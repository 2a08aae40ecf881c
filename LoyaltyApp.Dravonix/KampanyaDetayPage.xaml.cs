/*
 * Shows one loyalty campaign's details and lets the user join a gift-card campaign. The
 * constructor calls WebService synchronously: it posts the customer and campaign ids to the
 * Kampanya/Getir service, fills the title, image, conditions and end-date labels from the first
 * campaign returned, and starts a once-a-second countdown. For card campaigns it first calls
 * KartKontrol to set the join button's text. The click handler then calls KartEkle with the
 * kampanyaId field. Every network step swallows its exceptions, so a failure leaves the controls
 * with their XAML defaults.
 */
using FFImageLoading.Forms;
using Loyalty.Dto;
using Loyalty.Dto.Enums;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using LoyaltyApp.Dravonix.Views;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KampanyaDetayPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and read again by BtnKatil_Clicked, which needs the campaign
        /// id after loading has finished.
        /// </summary>
        int kampanyaId;
      
        public KampanyaDetayPage(int id)
        {
            InitializeComponent();
            kampanyaId = id;
            // The HTTP calls in WebService (and KartKontrol and RemoteFileExists within it) run on
            // this thread, so the constructor does not return until all of them finish or fail.
            WebService(id);

            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, " Geri");
            btnKatil.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            
        }
       
        /// <summary>
        /// Loads the campaign with blocking HttpWebRequest calls and writes straight into the
        /// page's controls. It must therefore run after InitializeComponent. Three nested try
        /// blocks each catch and ignore, so any failure leaves the page partly or entirely
        /// unfilled.
        /// </summary>
        public void WebService(int kampanyaId)
        {            
            // The request body carries the service credentials, the firm id and both ids. KartEkle
            // and KartKontrol build the same shape.
            var values = new MusIdveKamIdIstek();
            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "<service-user>";
            values.skb.Sifresi = "<service-password>";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.kampanyaId = kampanyaId;
            values.musteriId = SystemParameters.UserInfo.Id;


            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/Kampanya/Getir";

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try { 
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // GetResponse throws a WebException for error status codes, and the empty
                    // catch below absorbs it.
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // A null Kampanyalar list throws here and is absorbed by the inner
                            // catch.
                            var sonuc = JsonConvert.DeserializeObject<KampanyaListeleSonuc>(result);
                            // Only the first campaign in the result is used. An empty list leaves
                            // every label unset.
                            KampanyaDto kampanya = sonuc.Kampanyalar.FirstOrDefault();
                            if (kampanya!=null)
                            {                               

                                KampanyaBaslik.Text = kampanya.Adi;
                                var resimyolu =  SystemParameters.ImagePathUrl + kampanya.Resim;
                                var dosyaAdi = Path.GetFileName(kampanya.Resim);
                                var yenidosyaAdi= "4xkampanya_" + dosyaAdi;
                                // Builds the path of a larger image variant by prefixing the file
                                // name. For example, Resim "kampanya/abc.jpg" gives
                                // "kampanya/4xkampanya_abc.jpg".
                                var yeniresimyolu = SystemParameters.ImagePathUrl + kampanya.Resim.Replace(dosyaAdi, yenidosyaAdi);
                                // An extra HEAD request. The prefixed image is used only when it
                                // answers 200; otherwise the original path stays.
                                if (RemoteFileExists(yeniresimyolu))
                                {
                                    // Resim on the DTO is overwritten too, though only resimyolu
                                    // is used afterwards.
                                    kampanya.Resim = kampanya.Resim.Replace(dosyaAdi, yenidosyaAdi);
 
                                    resimyolu = SystemParameters.ImagePathUrl + kampanya.Resim;
                                }
                               
                                KampanyaResim.Source = resimyolu;
                                KampanyaAciklama.Text = kampanya.Aciklama;
                               
                                var bitisTarihi = kampanya.BitisTarihi;
                                // Rebuilding from components drops milliseconds and Kind, so the
                                // subtraction in the timer works in whole seconds on the raw clock
                                // values.
                                var bitis = new DateTime(bitisTarihi.Year, bitisTarihi.Month, bitisTarihi.Day, bitisTarihi.Hour, bitisTarihi.Minute, bitisTarihi.Second);
                                // The first tick comes after one second, so KampanyaBitis keeps
                                // its initial text until then. Returning true schedules the next
                                // tick, and returning false stops the timer.
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    
                                    var anlik = DateTimeOffset.Now;
                                    // Local wall-clock time, truncated to seconds like bitis, so
                                    // both sides compare as plain values.
                                    DateTime simdi = new DateTime(anlik.Year, anlik.Month, anlik.Day, anlik.Hour, anlik.Minute, anlik.Second);
                                    TimeSpan farkht = bitis - simdi;
                                    if (farkht > TimeSpan.Zero)
                                    {
                                        // The boundary is inclusive. With 30 days and 23 hours
                                        // left the countdown still shows; at 31 days it switches
                                        // to the date.
                                        if (farkht.Days <= 30)
                                        {
                                            // The parts are not zero-padded. For example, 5 days,
                                            // 3 hours, 7 minutes and 9 seconds left shows "Son: 5
                                            // gün 3:7:9".
                                            KampanyaBitis.Text = ("Son: " + farkht.Days.ToString() + " gün " + farkht.Hours.ToString() + ":" + farkht.Minutes.ToString() + ":" + farkht.Seconds.ToString());
                                        }
                                        else
                                        {
                                            KampanyaBitis.Text = ("Kampanya bitiş tarihi: " + bitis.ToShortDateString());
                                        }
                                        return true;
                                    }
                                    else
                                    {
                                        KampanyaBitis.Text = ("Kampanya süresi dolmuş.");
                                        return false;
                                    }
                                    
                                });

                                // Stays empty unless one of the type checks below finds detail
                                // content.
                                var sartlar = "";
                              
                                //kampanya tipi hediyekart ise
                                if (kampanya.KampanyaTipi == KampanyaTipi.Kart)
                                {
                                    // This is a synchronous call made during page load, before the
                                    // button is shown. It is true only when the service answers
                                    // OlaganKayit. Any other answer or any failure keeps
                                    // the default "KATIL" text.
                                    if (KartKontrol(SystemParameters.UserInfo.Id, kampanyaId))
                                        btnKatil.Text = "Katıldınız";
                                    // The button is made visible only here, so it appears only for
                                    // Kart campaigns.
                                    btnKatil.IsVisible = true;
                                }
                                
                                //koşullar
                                if (!string.IsNullOrEmpty(kampanya.KampanyaDetayBaslik))
                                {
                                    KampanyaSartlariBaslik.Text = kampanya.KampanyaDetayBaslik;
                                }
                                else
                                {                                    
                                    KampanyaSartlariBaslik.Text = "";
                                    // An empty detail title hides the whole conditions frame,
                                    // whatever the content.
                                    kosulframe.IsVisible = false;
                                }                             

                                // The three type checks below differ only in the types they list.
                                // Each one hides the frame when KampanyaDetayIcerik is empty. For
                                // a type none of them lists, sartlar stays empty, and the frame is
                                // hidden only by the title check above.
                                if (kampanya.KampanyaTipi == KampanyaTipi.Parabirimi || kampanya.KampanyaTipi == KampanyaTipi.Bonus || kampanya.KampanyaTipi == KampanyaTipi.ProAktif)
                                {
                                    if (!string.IsNullOrEmpty(kampanya.KampanyaDetayIcerik))
                                    {
                                        sartlar = kampanya.KampanyaDetayIcerik;
                                    }
                                    else
                                    {
                                        sartlar = "";
                                        kosulframe.IsVisible = false;
                                    }                                   
                                }

                                if (kampanya.KampanyaTipi == KampanyaTipi.Indirim || kampanya.KampanyaTipi == KampanyaTipi.Kart)
                                {
                                    if (!string.IsNullOrEmpty(kampanya.KampanyaDetayIcerik))
                                    {
                                        sartlar =  kampanya.KampanyaDetayIcerik;
                                    }
                                    else
                                    {
                                        sartlar = "";
                                        kosulframe.IsVisible = false;
                                    }
                                }
                                if (kampanya.KampanyaTipi == KampanyaTipi.Hediye)
                                {
                                    if (!string.IsNullOrEmpty(kampanya.KampanyaDetayIcerik))
                                    {
                                        sartlar = kampanya.KampanyaDetayIcerik;
                                    }
                                    else
                                    {
                                        sartlar = "";
                                        kosulframe.IsVisible = false;
                                    }
                                }

                                // Line breaks in the service text are converted to the platform's
                                // newline before display.
                                KampanyaSartlari.Text = sartlar.Replace("\n", Environment.NewLine);
                            }

                        }
                        catch (Exception ex)
                        {

                        }                      
                    }
                }
                catch (Exception ee)
                {

                }
            }
            catch(Exception eee) { 
            }
           

        }
        /// <summary>
        /// Posts a join request to HediyeKart/Ekle for the given customer and campaign. Because the
        /// method is async void, the click handler does not wait for it. The request itself is
        /// still sent and read synchronously before the first await.
        /// </summary>
        public async void KartEkle(int musteriId, int kampanyaId)
        {
            var values = new MusIdveKamIdIstek();
            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "<service-user>";
            values.skb.Sifresi = "<service-password>";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = musteriId;
            values.kampanyaId = kampanyaId;


            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/HediyeKart/Ekle";

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                          
                            var gonderilenSonuc = JsonConvert.DeserializeObject<HediyeKartSonuc>(result);
                            // Basarili and OlaganKayit are handled identically. Each shows a
                            // loading spinner for half a second, then builds a BottomBarCreater
                            // and calls Change with the same argument.
                            if (gonderilenSonuc.servisSonuc== ServisSonuc.Basarili)
                            {                                
                                // InitLoadingPage and ShowLoadingPage are each given a separate
                                // new LoadingSpinnerPage instance.
                                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingSpinnerPage());
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage(new LoadingSpinnerPage());
                                await Task.Delay(500);
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                BottomBarCreater bottombar = new BottomBarCreater(2,false);
                                bottombar.Change(2);
                            }
                            else if (gonderilenSonuc.servisSonuc == ServisSonuc.OlaganKayit)
                            {
                                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingSpinnerPage());
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage(new LoadingSpinnerPage());
                                await Task.Delay(500);
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                BottomBarCreater bottombar = new BottomBarCreater(2,false);
                                bottombar.Change(2);
                            }
                            else
                                btnKatil.Text= "Bilinmeye hata oluştu. Daha sonra tekrar deneyin.";
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns true only when the answer's servisSonuc is OlaganKayit. It sends the same
        /// request body to the same URL as KartEkle and reads the same HediyeKartSonuc type.
        /// Basarili, any other result, a parse failure and a network failure all return false.
        /// </summary>
        public bool KartKontrol(int musteriId, int kampanyaId)
        {
            // This default is what the method returns whenever an exception skips the assignments
            // below.
            var contain = false;


            var values = new MusIdveKamIdIstek();
            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "<service-user>";
            values.skb.Sifresi = "<service-password>";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = musteriId;
            values.kampanyaId = kampanyaId;


            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/HediyeKart/Ekle";

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            var gonderilenSonuc = JsonConvert.DeserializeObject<HediyeKartSonuc>(result);
                            if (gonderilenSonuc.servisSonuc == ServisSonuc.Basarili)
                            {
                                contain = false;                                
                            }
                            else if (gonderilenSonuc.servisSonuc == ServisSonuc.OlaganKayit) contain = true;
                            else
                                contain = false;                            
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
            }

            return contain;
        }

        /// <summary>
        /// Uses the campaign id stored in the constructor and the current user's id from
        /// SystemParameters. Nothing stops repeated taps from sending repeated requests.
        /// </summary>
        private void BtnKatil_Clicked(object sender, EventArgs e)
        {            
            KartEkle(SystemParameters.UserInfo.Id, kampanyaId);
        }
        /// <summary>
        /// Checks a URL with a HEAD request, so no body is downloaded. It returns true only for
        /// status 200, and any exception, including a failed cast or an unreachable host, gives
        /// false.
        /// </summary>
        private bool RemoteFileExists(string url)
        {
            try
            {
                //Creating the HttpWebRequest
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                //Setting the Request method HEAD
                request.Method = "HEAD";
                //Getting the Web Response.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                //Returns TRUE if the Status code == 200. It is read before Close, after which the
                // response can no longer be read. GetResponse throws for error statuses, and those
                // land in the catch and return false.
                bool ok = (response.StatusCode == HttpStatusCode.OK);
                // Close releases the connection. The status has already been copied into ok, so
                // nothing more needs to be read from the response.
                response.Close();
                return ok;
            }
            catch
            {
                //Any exception will returns false.
                return false;
            }
        }
    }
}
