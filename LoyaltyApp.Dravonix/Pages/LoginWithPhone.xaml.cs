/*
 * Collects a phone number on a login page and posts it, with a per-page login code and a
 * push-notification id, to the service's SmsGonder endpoint. The constructor fills a calling-code
 * picker from libphonenumber's supported codes and maps each code to its region.
 * Picker_SelectedIndexChanged uses that region to load a flag image and to rebuild the input mask
 * and the required digit count from the region's example number. OneSignal fills bildirimId later
 * through IdsAvailable. LoginButton_Clicked checks the entry against numberLen, then
 * SmsWebServiceAsync stores the code and id in SystemParameters and, when the reply parses, opens
 * LoginPhoneOk with the customer id.
 */
using FFImageLoading.Forms;
using Loyalty.Dto.Integration;
using LoyaltyApp.Dravonix.Popup;
using Newtonsoft.Json;
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginWithPhone : ContentPage
    {
        /// <summary>
        /// Digits the entry must hold, spaces excluded; the picker handler replaces this default
        /// whenever it builds a mask.
        /// </summary>
        private int numberLen = 10;
        private string telefonNu = "";
        private string bildirimId;
        /// <summary>
        /// Created once per page instance, so every send from this page carries the same login
        /// code.
        /// </summary>
        Guid guid = Guid.NewGuid();
        /// <summary>
        /// Maps a picker entry such as "+90" to its region code, used for flag file names and
        /// example numbers.
        /// </summary>
        Dictionary<string, string> countries = new Dictionary<string, string>();
        public LoginWithPhone()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            InitializeComponent();
            // Until OneSignal calls back, bildirimId stays null and is sent as null.
            Com.OneSignal.OneSignal.Current.IdsAvailable(IdsAvailable);
            BoxVieww.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            var supportedCallingCodes = phoneUtil.GetSupportedCallingCodes();
            List<int> callingCodes = supportedCallingCodes.ToList();
            callingCodes.Sort();
            // "+90" is placed first so it is the default; the loop adds it again in sorted
            // position, and both entries look up the one "+90" dictionary key.
            picker.Items.Add("+90");
            foreach (int item in callingCodes)
            {
                var country = phoneUtil.GetRegionCodeForCountryCode(item);
                countries.Add("+" + item.ToString(), country);
                picker.Items.Add("+" + item.ToString());
            }
            // The handler is attached before index 0 is set, so the change to index 0 runs it and
            // builds the first mask.
            picker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            picker.SelectedIndex = 0;
            var selectedItem = picker.Items[picker.SelectedIndex];
            var uri = SystemParameters.BaseUrl + "/img/flags/" + countries[selectedItem] + ".png";
            flagImg.Source = uri;
            LoginButton.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(250);
                PhoneNumberLabel.Focus();
            });
        }
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Returning true consumes the hardware back press, so this page cannot be left that
            // way.
            return true;
        }
        void IdsAvailable(string userID, string pushToken)
        {
            this.bildirimId = userID;
        }
        void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected; setting it to 0 raises this event again,
            // and that run builds the mask through the else branch.
            if (picker.SelectedIndex == -1)
            {
                picker.SelectedIndex = 0;
                var selectedItem = picker.Items[picker.SelectedIndex];
                var uri = SystemParameters.BaseUrl + "/img/flags/" + countries[selectedItem] + ".png";
                flagImg.Source = uri;
            }
            else
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                var selectItem = picker.Items[picker.SelectedIndex];
                // The example number for the picked region supplies both the mask shape and its
                // digit count; a non-geographic code (region "001") takes its own example.
                PhoneNumber phone = phoneUtil.GetExampleNumber(countries[selectItem]) ?? phoneUtil.GetExampleNumberForNonGeoEntity(int.Parse(selectItem.Substring(1)));
                var uri = SystemParameters.BaseUrl + "/img/flags/" + countries[selectItem] + ".png";
                flagImg.Source = uri;
                string number = phone.NationalNumber.ToString();
                // Prefixing the calling code before parsing makes the international format below
                // start with "+code ".
                phone = phoneUtil.Parse(selectItem + number, countries[selectItem]);
                string maskedStr = phoneUtil.Format(phone, PhoneNumberFormat.INTERNATIONAL);
                // Skips the "+code " prefix, (country-code length + 2) characters, of the
                // international-format example, so the mask covers only the national digits; for TR
                // "+90 212 345 67 89" leaves "212 345 67 89".
                maskedStr = maskedStr.Substring(phone.CountryCode.ToString().Length + 2);
                // For the example "212 345 67 89" this gives 10.
                numberLen = maskedStr.Replace(" ", "").Length;
                Regex r = new Regex("[0-9]");
                // Every digit becomes X, so "212 345 67 89" turns into the mask "XXX XXX XX XX".
                maskedStr = r.Replace(maskedStr, "X");
                MaskId.Mask = maskedStr;
                // Cleared because text typed for the previous mask may not fit the new one.
                PhoneNumberLabel.Text = "";
            }
        }
        async void SmsWebServiceAsync(string telefonNumarasi, string bildirimId)
        {
            MusteriTelefonIstek jsonData = new MusteriTelefonIstek();
            jsonData.skb = new ServisKullaniciBilgileri();
            jsonData.skb.KullaniciAdi = "YOUR_SERVICE_USER";
            jsonData.skb.Sifresi = "YOUR_SERVICE_PASSWORD";
            jsonData.skb.FirmaBilgi = SystemParameters.FirmaId;
            jsonData.telefonNumarasi = telefonNumarasi;
            jsonData.girisKodu = guid.ToString();
            jsonData.bildirimId = bildirimId;
            // These values are also kept in SystemParameters so that code outside this method can
            // read them.
            SystemParameters.GirisKodu = jsonData.girisKodu;
            SystemParameters.BildirimId = bildirimId;
            SystemParameters.UserInfo.BildirimId = bildirimId;
            SystemParameters.UserInfo.GirisKodu = jsonData.girisKodu;
            var json = JsonConvert.SerializeObject(jsonData);
            string URL = SystemParameters.BaseUrl + "/SmsGonder";
            try
            {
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
                            var musteriCevap = JsonConvert.DeserializeObject<SmsSonuc>(result);
                            // The customer id from the reply goes to LoginPhoneOk together with
                            // the same login code that was sent.
                            int id = musteriCevap.musteriDto.Id;
                            await Task.Delay(10);
                            await Navigation.PushAsync(new LoginPhoneOk(telefonNumarasi, id, guid.ToString()));
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                catch (WebException ex)
                {
                    var resp = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                }

            }
            catch (Exception ex)
            {

            }
        }
        async void LoginButton_Clicked(object sender, EventArgs e)
        {
            // Only a number that fills the mask (numberLen characters, spaces aside) is sent.
            if (!string.IsNullOrEmpty(PhoneNumberLabel.Text) && PhoneNumberLabel.Text.Replace(" ", "").Length == numberLen)
            {
                // Only the national digits are sent; the selected calling code is not part of
                // telefonNu.
                telefonNu = PhoneNumberLabel.Text.Replace(" ", "");
                await Task.Delay(10);
                // Not awaited: the click handler returns while the request and any navigation
                // continue on their own.
                SmsWebServiceAsync(telefonNu, bildirimId);
            }
            else
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new MessagePopup("Lütfen telefon numarasını eksiksiz girin.", "Tamam", false, true));
            }
        }
    }
}
