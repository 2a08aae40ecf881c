/*
 * Shows the signed-in customer's loyalty barcode and keeps it current. StartBarcoding briefly
 * shows a loading spinner and records a 1 in the shared SystemParameters.History list. It then
 * fetches a barcode at once and runs a 100 ms timer that counts down 60 seconds and fetches again
 * each time the count runs out. WebService posts the firm and customer to the barcode service and
 * puts the reply into BarcodeView and a digit-grouped labelBarkod. StopBarcoding clears
 * TimerActive, which the running timer checks on its next tick, while the camera button scans a
 * code that WebServiceBorkodRead posts to a second endpoint, reporting the outcome in a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LoyaltyApp.Dravonix.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage : ContentPage
    {
        /// <summary>
        /// Shared by StartBarcoding's timer and StopBarcoding. The timer reads it on every tick and
        /// ends on the first tick that finds it false, so a stop takes effect within about 100 ms.
        /// </summary>
        private bool TimerActive { get; set; }
        public BarcodePage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Each call starts a new timer and immediately sends a fetch.
        /// </summary>
        internal async void StartBarcoding()
        {
            KameraItem.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingSpinnerPage());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage(new LoadingSpinnerPage());
            // The spinner stays up for a fixed 1.5 s whether or not anything is loading.
            await Task.Delay(1500);
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            // history is the same list as SystemParameters.History, so RemoveAt below also changes
            // it. sayac keeps the count from before the removal.
            List<int> history = SystemParameters.History;
            var sayac = history.Count();
            // With more than three entries, index 1 is removed so the first entry stays. Example:
            // [5,2,3,4] becomes [5,3,4]; sayac is still 4, so the else branch checks the last
            // entry, 4, and appends 1, giving [5,3,4,1].
            if (history.Count() > 3)
            {
                SystemParameters.History.RemoveAt(1);
            }
            // Fewer than two entries before trimming always get a 1 appended, even when the last
            // entry is already 1. From two entries on, a 1 is appended only when the last entry is
            // not 1, so repeated starts do not stack 1s at the end.
            if (sayac < 2)
                SystemParameters.History.Add(1);

            else if (history.LastOrDefault() != 1 && history[history.Count() - 1] != 1)
                SystemParameters.History.Add(1);
            // Set before the timer starts so that the first tick does not end it at once.
            TimerActive = true;
            // The first fetch happens now rather than after the first 60 s cycle, and nothing
            // waits for its reply.
            WebService();
            // yenilemeSuresi is the cycle length in seconds. kalanMilisaniye is the time left in
            // milliseconds and drops by 100 each tick, so 60000 takes 600 ticks, about 60 s.
            int yenilemeSuresi = 60;
            int kalanMilisaniye = yenilemeSuresi * 1000;
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                if (!TimerActive)
                {
                    return false;
                }
                // ms == 0 marks whole seconds, so the label changes once every ten ticks: 60000
                // shows "60 saniye" and 59000 shows "59 saniye". The ticks in between leave the
                // text as it is.
                var ms = kalanMilisaniye % 1000;
                var s = kalanMilisaniye / 1000;
                if (ms == 0)
                {
                    labelSure.Text = s.ToString() + " saniye";
                }
                // The label switches to the refreshing text at 600, four ticks after 1000 showed
                // "1 saniye" and five ticks before the refetch at 100.
                if (kalanMilisaniye == 600)
                {
                    labelSure.Text = "yenileniyor...";
                }
                // Since kalanMilisaniye moves in steps of 100, this fires at 100. It refetches,
                // resets to 60000, and the decrement below makes the next tick start at 59900.
                if (kalanMilisaniye < 200)
                {
                    WebService();
                    kalanMilisaniye = yenilemeSuresi * 1000;
                    labelSure.Text = yenilemeSuresi.ToString() + " saniye";
                }
                kalanMilisaniye -= 100;
                // Returning the flag rather than true lets a StopBarcoding that lands during this
                // tick end the timer here.
                return TimerActive;
            });
        }
        internal void StopBarcoding()
        {
            // Only clears the flag. A fetch already sent still updates the barcode view when its
            // reply arrives.
            TimerActive = false;
        }
        protected override bool OnBackButtonPressed()
        {
            // The bottom bar is switched to Home in place of the default back navigation.
            var firstpage = new BottomBarCreater(BottomBarCreater.SelectedPage.Home, false);
            firstpage.Change(BottomBarCreater.SelectedPage.Home);
            base.OnBackButtonPressed();
            // Returning true marks the back press as handled, so the default back action does not
            // run; the result of base.OnBackButtonPressed is ignored.
            return true;
        }
        /// <summary>
        /// Sends the request without holding up the timer tick; the QR image and label change when
        /// the reply comes. Any failure, including a null reply object, leaves them unchanged.
        /// </summary>
        public async void WebService()
        {
            // The request carries the service login, the firm id and the current customer's Id.
            // SystemParameters.UserInfo is read here, before any try block.
            Loyalty.Dto.Integration.BarkodIstek values = new Loyalty.Dto.Integration.BarkodIstek();
            values.skb = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USER";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = SystemParameters.UserInfo.Id;

            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/Barkod/Getir";

            // All three nested catches swallow errors. The outer one covers creating the request
            // from the URL, the middle one covers sending and reading, and the inner one covers
            // parsing the reply.
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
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
                            var sonuc = JsonConvert.DeserializeObject<Loyalty.Dto.Integration.BarkodSonuc>(result);
                            var barkod = sonuc.barkod;
                            if (barkod != null)
                            {
                                // The image is set for any non-null barkod, but labelBarkod
                                // changes only for lengths 4 to 10. Any other length keeps the
                                // previous label text.
                                BarcodeView.BarcodeValue = barkod;
                                var sayi = barkod.Length;
                                // Digits are split into groups of two to four by length. For
                                // example, "12345678" becomes "1234 5678" and "1234567890" becomes
                                // "123 456 7890".
                                if (sayi == 4)
                                {
                                    labelBarkod.Text = barkod;
                                }
                                else if (sayi == 5)
                                {
                                    labelBarkod.Text = barkod.Substring(0, 2) + " " + barkod.Substring(2, 3);
                                }
                                else if (sayi == 6)
                                {
                                    labelBarkod.Text = barkod.Substring(0, 3) + " " + barkod.Substring(3, 3);
                                }
                                else if (sayi == 7)
                                {
                                    labelBarkod.Text = barkod.Substring(0, 3) + " " + barkod.Substring(3, 4);
                                }
                                else if (sayi == 8)
                                {
                                    labelBarkod.Text = barkod.Substring(0, 4) + " " + barkod.Substring(4, 4);
                                }
                                else if (sayi == 9)
                                {
                                    labelBarkod.Text = barkod.Substring(0, 3) + " " + barkod.Substring(3, 3) + " " + barkod.Substring(6, 3);
                                }
                                else if (sayi == 10)
                                {
                                    labelBarkod.Text = barkod.Substring(0, 3) + " " + barkod.Substring(3, 3) + " " + barkod.Substring(6, 4);
                                }
                            }
                        }
                        #region Catch
                        catch (Exception)
                        {

                        }
                        #endregion
                    }
                }
                #region Catch
                catch (Exception)
                {

                }
                #endregion
            }
            #region Catch
            catch (Exception)
            {

            }
            #endregion
        }

        private async void KameraItem_Clicked(object sender, EventArgs e)
        {
            // Nothing is sent when the scan returns null or an empty string.
            var scanner = DependencyService.Get<IQrCodeScanningService>();
            var result = await scanner.ScanAsync();
            if (!string.IsNullOrEmpty(result))
            {
                WebServiceBorkodRead(result);
            }
        }
        /// <summary>
        /// Posts a scanned code together with the current customer's Id and reports the server's
        /// answer or a failure in a popup.
        /// </summary>
        public async void WebServiceBorkodRead(string barkodDeger)
        {
            Loyalty.Dto.Integration.BarkodOkuIstek values = new Loyalty.Dto.Integration.BarkodOkuIstek();
            values.skb = new Loyalty.Dto.Integration.ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USER";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;

            values.Barkod = barkodDeger;
            values.MusteriId = SystemParameters.UserInfo.Id;

            string json = JsonConvert.SerializeObject(values);
            string URL = SystemParameters.BaseUrl + "/BarkodOku";

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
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
                            var sonuc = JsonConvert.DeserializeObject<Loyalty.Dto.Integration.BarkodOkuSonuc>(result);
                            // The server's ResultMessage is shown in both cases, and only the
                            // third MessagePopup argument differs: true for Success and false
                            // otherwise. A null or unparsable reply throws before this point and
                            // falls to the catch below.
                            if (sonuc.ServisSonuc == Loyalty.Dto.Enums.ServiceResult.Success)
                                await PopupNavigation.Instance.PushAsync(new Popup.MessagePopup(sonuc.ResultMessage, "Tamam", true, false), false);
                            else
                                await PopupNavigation.Instance.PushAsync(new Popup.MessagePopup(sonuc.ResultMessage, "Tamam", false, false), false);
                        }
                        #region Catch
                        catch (Exception)
                        {
                            // Every failure level shows the same text. If pushing this popup
                            // throws, the exception reaches the middle catch, which pushes the
                            // same message again.
                            await PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Bağlantı hatası", "Tamam", false, false), false);
                        }
                        #endregion
                    }
                }
                #region Catch
                catch (Exception)
                {
                    await PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Bağlantı hatası", "Tamam", false, false), false);
                }
                #endregion
            }
            #region Catch
            catch (Exception)
            {
                await PopupNavigation.Instance.PushAsync(new Popup.MessagePopup("Bağlantı hatası", "Tamam", false, false), false);
            }
            #endregion
        }
    }
}
