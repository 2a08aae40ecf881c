/*
 * Fetches the signed-in customer's spending records from the loyalty service's HarcamaGrup/Getir
 * endpoint and turns each record into a tappable row in MainLayout, or shows an icon and message
 * when there are none. Starting sends the request for SystemParameters.UserInfo.Id, and Stoping
 * clears the rows, so each display should be paired with a Stoping before the next Starting.
 * WebService builds the JSON body, posts it synchronously, deserializes the reply and calls tip1
 * once per record. After the rows are added the layout is measured, and the result is stored in a
 * static field that Height returns.
 */
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using LoyaltyApp.Dravonix.Pages;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupSpendingView : ContentView
    {
        /// <summary>
        /// Shared by every GroupSpendingView instance, so the last list measured sets the value all of
        /// them return.
        /// </summary>
        public static double height;
        public GroupSpendingView()
        {
            InitializeComponent();
        }

        public double Height()
        {
            return height;
        }

        internal void Starting()
        {
            // The HTTP call inside WebService is synchronous, so this blocks the calling thread
            // until the service answers or the request fails.
            WebService(SystemParameters.UserInfo.Id);
        }

        internal void Stoping()
        {
            // WebService only appends children, so without this clear a second Starting would show
            // every record twice.
            MainLayout.Children.Clear();
            // -1 returns the height request to unset, undoing the fixed 100 that nullHarcama
            // applies, so the next render sizes itself from its rows.
            MainLayout.HeightRequest = -1;
        }

        /// <summary>
        /// Posts the request, parses a HarcamaSonuc and either adds one row per entry in its
        /// Harcama list or adds the empty-state placeholder. Every exception is caught by one of
        /// the three nested catches and ends the call with only the rows added so far.
        /// </summary>
        public void WebService(int musteriId)
        {
            MusteriIdIstek musteri = new MusteriIdIstek();
            musteri.skb = new ServisKullaniciBilgileri();
            musteri.skb.KullaniciAdi = "<service-user>";
            musteri.skb.Sifresi = "<service-password>";
            // The firm id and customer id are copied from shared settings and the argument into
            // the request object, which is serialized as-is by Newtonsoft.
            musteri.skb.FirmaBilgi = SystemParameters.FirmaId;
            musteri.musteriId = musteriId;
            string json = JsonConvert.SerializeObject(musteri);
            var url = SystemParameters.BaseUrl + "/HarcamaGrup/Getir";
            try
            {
                // Uses the blocking HttpWebRequest API, with the endpoint path appended to
                // SystemParameters.BaseUrl.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/json";
                request.Method = "POST";

                try
                {
                    HttpWebResponse httpResponse;
                    // The JSON body is written and the request stream closed before GetResponse,
                    // since the request is only sent once its body is complete.
                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();

                    }
                    // GetResponse throws a WebException for error status codes as well as network
                    // failures, so those cases end in the catch below with nothing added to the
                    // layout.
                    httpResponse = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // Malformed JSON, or a reply whose Harcama is null, throws here or at
                            // Count and lands in the innermost catch.
                            HarcamaSonuc sonuc = JsonConvert.DeserializeObject<HarcamaSonuc>(result);
                            var liste = sonuc.Harcama;
                            // An empty list goes to nullHarcama, and that path never updates
                            // height, so Height keeps any value from an earlier measurement.
                            if (liste.Count() > 0)
                            {
                                foreach (var item in liste)
                                {
                                    int harcamaId = item.Id;
                                    double kazanilanbonus = item.KazanilanBonus;
                                    double kullanilanbonus = item.KullanilanBonus;
                                    string subeadi = item.SubeAdi;
                                    // Every row gets this same fixed text in its date label
                                    // instead of a value taken from the record.
                                    var date = "son bir yıl"; 
                                    var adisyonNo = item.AdisyonNo;
                                    // ToString uses the current culture, so 125.5 becomes "125.5"
                                    // or "125,5" depending on the device settings.
                                    var toplam = item.ToplamTutar.ToString();
                                    tip1(harcamaId, kazanilanbonus, kullanilanbonus, subeadi, date,adisyonNo,toplam,item.SubeId);  
                                }       
                                // Measuring once with unbounded width and height, after all rows
                                // exist, gives the natural height of the whole list. Because the
                                // field is static, that value is shared with every other instance.
                                var size = MainLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
                                height = size.Request.Height;
                            }
                            else
                            nullHarcama();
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
        private void nullHarcama()
        {
            // Placeholder text and icon for a customer with no spending, both centred in the
            // layout.
            Label label = new Label
            {
                Text = "Harcamanız Bulunmuyor",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize=17,
                TextColor=Color.Black
            };
            Image image = new Image
            {
                Source = "nullicon.png",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest=50
            };
            MainLayout.Children.Add(image);
            // A fixed 100 keeps the placeholder area visible; Stoping resets it to -1.
            MainLayout.HeightRequest = 100;
            MainLayout.Children.Add(label);
        }
        /// <summary>
        /// Builds one spending row: branch name on the left, the date text with a bonus line next
        /// to it, and the total amount, all inside a horizontal stack. Tapping the row opens
        /// SpendingPage for that branch. Each call appends to MainLayout, so rows appear in the
        /// order the service returned them.
        /// </summary>
        public void tip1(int id, double kazanilanbonus, double kullanilanbonus, string subeadi, string tarih, string adisyonNo, string toplam, int subeId)
        {
            Frame frame = new Frame { Padding = 0 };
            var stack = new StackLayout { Orientation = StackOrientation.Vertical};

       


            var stackYatay = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 2,
                HorizontalOptions=LayoutOptions.FillAndExpand,
                VerticalOptions=LayoutOptions.FillAndExpand
            };
            StackLayout subeAdiTarih = new StackLayout() { Orientation = StackOrientation.Vertical};
            StackLayout bonusAdisyonAdi = new StackLayout() { Orientation = StackOrientation.Vertical};
            StackLayout adisyonTutar = new StackLayout() { Orientation = StackOrientation.Vertical };
            StackLayout bonusfiyatT = new StackLayout() { Orientation = StackOrientation.Vertical };
            // A null subeadi makes ToString throw. The caller's catch then stops the loop, and no
            // further rows are added.
            Label SubeAdi = new Label() { FontSize = 18, FontAttributes = FontAttributes.Bold, Text = subeadi.ToString() };
            Label SatinAlimTarih = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                Text = tarih
            };
            BoxView separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray,
            };
            BoxView separator2 = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray
            };



            Label Kazanilan = new Label()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text="Bonus: +" + kazanilanbonus.ToString(),
                TextColor=Color.Green
            };
            Label Kullanilan = new Label()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = "Bonus: -" + kullanilanbonus.ToString(),
                TextColor = Color.Green
            };
            Label her = new Label()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = "Bonus: +" + kazanilanbonus.ToString() + " -" + kullanilanbonus.ToString(),
                TextColor = Color.Green
            };
            // The lira sign is appended to the culture-formatted total, e.g. "250₺".
            Label ToplamTutar = new Label()
            {
                FontSize = 14,
                Text=toplam+"₺",
                TextColor=Color.Green,
                HorizontalOptions=LayoutOptions.EndAndExpand,
                VerticalOptions=LayoutOptions.EndAndExpand,
                FontAttributes=FontAttributes.Bold,
            };
            Label KazanilanText = new Label()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Kazanılan Bonus:"
            };
            Label KullanilanText = new Label()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Kullanılan Bonus:"
            };
            Label BonusText = new Label()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Bonus:"
            };
            Label ToplamTutarText = new Label()
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Toplam Tutar:",
                TextColor = Color.Green,
                FontAttributes=FontAttributes.Bold
            };
            subeAdiTarih.Children.Add(SubeAdi);
            bonusAdisyonAdi.Children.Add(SatinAlimTarih);
          
            


            // At most one bonus line is shown. With earned 5 and used 3 it is "Bonus: +5 -3", with
            // 5 and 0 it is "Bonus: +5", with 0 and 3 it is "Bonus: -3", and when both are zero or
            // negative no bonus line is shown.
            if (kazanilanbonus > 0 && kullanilanbonus > 0)
            {

                bonusAdisyonAdi.Children.Add(her);
            }
            else if (kazanilanbonus > 0)
            {
                bonusAdisyonAdi.Children.Add(Kazanilan);
            }
            else if (kullanilanbonus > 0)
            {
                bonusAdisyonAdi.Children.Add(Kullanilan);
            }
          
          

            stackYatay.Children.Add(subeAdiTarih);
            stackYatay.Children.Add(bonusAdisyonAdi);;
            
            adisyonTutar.Children.Add(ToplamTutarText);
            adisyonTutar.Children.Add(ToplamTutar);
            stackYatay.Children.Add(adisyonTutar);
            stackYatay.Children.Add(separator);

            // Overrides the uniform padding of 2 from the initializer with 10 on the left and
            // right.
            stackYatay.Padding = new Thickness(10, 2, 10, 2);


            var tapImage3 = new TapGestureRecognizer();
            // tekSube:true together with the record's branch id tells SpendingPage to open for
            // this single branch. Navigation comes from the view, so the push goes onto whatever
            // navigation stack hosts it.
            tapImage3.Tapped += async (s, e) => await Navigation.PushAsync(new SpendingPage(tekSube:true,subeId:subeId));
            stack.GestureRecognizers.Add(tapImage3);

            stack.Children.Add(stackYatay);
            
            frame.Content = stack;
            // The gesture recognizer sits on this stack, so the tap area is the whole row.
            MainLayout.Children.Add(stack);
        }
    }
}
