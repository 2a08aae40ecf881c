/*
 * Fetches the signed-in customer's gift list from the loyalty web service and builds one row per
 * gift inside MainLayout. Starting posts the customer id as JSON, reads the response synchronously
 * and hands each entry to CellCreater, or calls NullGift when the list is empty. After each row is
 * added, the measured layout height is stored in a static field that Height exposes. Stoping
 * clears MainLayout, so the next Starting call builds rows from an empty layout instead of adding
 * them after the old ones.
 */
using LoyaltyApp.Dravonix.Views;
using Loyalty.Dto.Enums;
using Loyalty.Dto.Integration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

namespace LoyaltyApp.Dravonix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftView : ContentView
    {

        /// <summary>
        /// Static, so every GiftView instance shares one value. After a load it holds the
        /// unconstrained height of the last MainLayout measured.
        /// </summary>
        public static double height;
        public GiftView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the shared static height, not this view's own laid-out height.
        /// </summary>
        public double Height()
        {
            return height;
        }
        /// <summary>
        /// Uses the id from SystemParameters.UserInfo, so that user info must be set before this
        /// runs.
        /// </summary>
        internal void Starting()
        {
            WebService(SystemParameters.UserInfo.Id);
        }

        /// <summary>
        /// Removes every child from MainLayout, including the empty label added just before.
        /// </summary>
        internal void Stoping()
        {
            Label lbl = new Label();
            lbl.Text = "";
            MainLayout.Children.Add(lbl);
            MainLayout.Children.Clear();
        }

        private void WebService(int musteriId)
        {
            //Hediye
            MusteriIdIstek MusteriServisDetayIstek = new MusteriIdIstek();
            // The request carries the service credentials and the company id from SystemParameters
            // along with the customer id.
            MusteriServisDetayIstek.skb = new ServisKullaniciBilgileri();
            MusteriServisDetayIstek.skb.KullaniciAdi = "dravonix";
            MusteriServisDetayIstek.skb.Sifresi = "SERVICE_PASSWORD_PLACEHOLDER";
            MusteriServisDetayIstek.skb.FirmaBilgi = SystemParameters.FirmaId;
            MusteriServisDetayIstek.musteriId = musteriId;

            string input = JsonConvert.SerializeObject(MusteriServisDetayIstek);
            // The serialized request is sent as a POST JSON body to BaseUrl plus this path.
            string endPoint = SystemParameters.BaseUrl + "/Hediye/Listele";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(endPoint);
                request.ContentType = "application/json";
                request.Method = "POST";


                try
                {
                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(input);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    var httpResponse = (HttpWebResponse)request.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        // Any exception thrown while sending, reading or parsing is caught at one
                        // of the nested levels. The view then keeps whatever rows were already
                        // added.
                        try
                        {
                            List<HediyeListeleSonuc> KullaniciGirisSonucDetay =
                                JsonConvert.DeserializeObject<List<HediyeListeleSonuc>>(result);
                            // An empty list shows the no-gift placeholder. If the body
                            // deserializes to null, Count throws, the exception is caught, and
                            // nothing is shown.
                            if (KullaniciGirisSonucDetay.Count > 0)
                            {
                                bool BtnStatus = false;
                                foreach (var item in KullaniciGirisSonucDetay)
                                {
                                    BtnStatus = false;
                                    // Only OfferCoupon campaigns get the tappable "Kullan" label.
                                    // For all other types the row shows just the image, the text
                                    // and the separator.
                                    if (item.KampanyaDto.KampanyaTipi == KampanyaTipi.OfferCoupon)
                                    {
                                        BtnStatus = true;
                                    }

                                    string description = item.KampanyaDto.Adi + " " + item.KampanyaDto.KampanyaDetayAciklama;

                                    CellCreater(description, BtnStatus);
                                    // Measured after every row with no size limits, so once the
                                    // loop finishes it holds the height of all rows together. When
                                    // NullGift runs instead, this field is not updated.
                                    height = MainLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity)
                                        .Request.Height;
                                }
                            }
                            else
                                NullGift();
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
        /// Builds one gift row as a vertical stack: image, description, an optional "Kullan" label,
        /// and a 1-unit gray separator. The row is appended to MainLayout.
        /// </summary>
        private void CellCreater(string aciklama, bool btnStatus)
        {
            StackLayout Horizontal = new StackLayout();
            Horizontal.VerticalOptions = LayoutOptions.FillAndExpand;
            Horizontal.HorizontalOptions = LayoutOptions.FillAndExpand;
            Horizontal.Orientation = StackOrientation.Vertical;

            Image img = new Image();
            img.Source = "giftImg.png";
            img.HeightRequest = 50;
            img.HorizontalOptions = LayoutOptions.CenterAndExpand;

            Label lbl = new Label();
            lbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lbl.FontSize = 14;
            // For example, a name "A" and detail "B" arrive as "A B", and this label shows "A B
            // Hediyesi".
            lbl.Text = aciklama + " Hediyesi";
            lbl.TextColor = Color.Black;
            lbl.LineBreakMode = LineBreakMode.WordWrap;
            BoxView bv = new BoxView();
            bv.HeightRequest = 1;
            bv.HorizontalOptions = LayoutOptions.FillAndExpand;
            bv.BackgroundColor = Color.Gray;

            Label lblKullan = new Label();
            lblKullan.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lblKullan.Text = "Kullan";
            lblKullan.BackgroundColor = Color.White;
            // The label text takes the app-wide colour from SystemParameters.GenelRenkKodu, which
            // must be a hex string that Color.FromHex accepts.
            lblKullan.TextColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            Horizontal.Children.Add(img);
            Horizontal.Children.Add(lbl);
            if (btnStatus)
                Horizontal.Children.Add(lblKullan);
            Horizontal.Children.Add(bv);
            MainLayout.Children.Add(Horizontal);

            // The tap handler is attached even when lblKullan was not added, but it can only fire
            // on rows that show the label. Tapping it creates a BottomBarCreater for
            // FirstView.Ana_Sayfa and calls Change(1).
            lblKullan.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    BottomBarCreater showPage = new BottomBarCreater(FirstView.Ana_Sayfa, false);
                    showPage.Change(1);
                })
            });
        }

        /// <summary>
        /// Adds an icon and a centered message to MainLayout and fixes its requested height at 100.
        /// The static height field is left as it was.
        /// </summary>
        public void NullGift()
        {
            Label lbl = new Label();
            lbl.Text = "Hediyeniz Bulunmuyor";
            lbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            lbl.FontSize = 17;
            lbl.TextColor = Color.Black;
            lbl.HorizontalTextAlignment = TextAlignment.Center;
            lbl.VerticalTextAlignment = TextAlignment.Center;

            Image img = new Image();
            img.Source = "nullicon.png";
            img.HorizontalOptions = LayoutOptions.CenterAndExpand;
            img.VerticalOptions = LayoutOptions.CenterAndExpand;
            img.HeightRequest = 50;
            MainLayout.Children.Add(img);

            MainLayout.HeightRequest = 100;

            MainLayout.Children.Add(lbl);
        }

    }
}
