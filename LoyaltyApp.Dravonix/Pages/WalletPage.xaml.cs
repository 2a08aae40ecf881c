/*
 * Shows a wallet screen with two fixed progress rings above a two-tab area for spending and gifts,
 * and fills the spending tab from a POST web service. The constructor builds the controls once and
 * keeps the two tab stacks in fields. Starting shows a loading page, starts WebService without
 * awaiting it and records this page in SystemParameters.History. WebService turns the response
 * into cards through tip1, or into placeholder labels through nullharcama. Stoping clears both
 * stacks, and OnBackButtonPressed reads the same History list to choose the bottom bar tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LoyaltyApp.Dravonix.Views;
using Loyalty.Dto.Integration;
using Loyalty.Dto;
using Loyalty.Dto.Objects;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using CarouselView.FormsPlugin.Abstractions;
using Xam.Plugin.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPage
    {
        TabViewControl tabView;
        /// <summary>
        /// The two tab bodies are created once in the constructor. tip1 and nullharcama only append
        /// to them and Stoping empties them, so calling Starting twice with no Stoping in between
        /// leaves duplicate cards.
        /// </summary>
        StackLayout HarcamaStack, HediyeStack;
        Label labelDahaFazla;
        /// <summary>
        /// Reassigned by every tip1 call, so it refers only to the latest card; earlier cards are
        /// still held by HarcamaStack.
        /// </summary>
        Frame frame;
        public WalletPage ()
		{
            CarouselViewControl carouselViewControl = new CarouselViewControl();
            carouselViewControl.ItemsSource = new ObservableCollection<int> { 1, 2, 3, 4, 5 };
            DataTemplate dataTemplate = new DataTemplate();
            carouselViewControl.Position = 0;
            carouselViewControl.InterPageSpacing = 10;
            carouselViewControl.Orientation = CarouselViewOrientation.Horizontal;

            InitializeComponent();
            Lottie.Forms.AnimationView animationView = new Lottie.Forms.AnimationView
            {
                Animation = "basic_thick_circle_loader.json"
                ,
                Loop = false,
                AutoPlay = true,
                HeightRequest = 150,
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Label label1 = new Label { Text = "10BP", FontSize = 25, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 150, WidthRequest = 150, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };

            labelDahaFazla = new Label { Text = "Daha fazla görüntüle", FontSize = 15 };

            StackLayout stackLayout1 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };

            StackLayout stackLayout2 = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

            Image image3 = new Image { Source = "walletback.png", Opacity = 0.5, Aspect = Aspect.AspectFit, HeightRequest = 50 };

            // The ring values and texts are constants, not taken from the customer's data.
            XFCircleProgress xFCircleProgress1 = new XFCircleProgress { WidthRequest = 100, HeightRequest = 100, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Maximun = 100, Minimun = 0, Value = 70, BarHeight = 10, ForeColor = Color.FromHex(SystemParameters.GenelRenkKodu), BackColor = Color.LightGray, TextColor = Color.DarkBlue, AnimationDuration = 1000, Text = "7 Kahve", TextSize = 30 };

            XFCircleProgress xFCircleProgress2 = new XFCircleProgress { WidthRequest = 100, HeightRequest = 100, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Maximun = 120, Minimun = 0, Value = 120, BarHeight = 10, ForeColor = Color.FromHex(SystemParameters.GenelRenkKodu), BackColor = Color.LightGray, TextColor = Color.DarkBlue, AnimationDuration = 1000, Text = "100PUAN", TextSize = 30 };

            HarcamaStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            HediyeStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            
            // The stacks are passed as the tab contents here, so filling HarcamaStack or
            // HediyeStack later changes what each tab shows.
            tabView = new TabViewControl(new List<TabItem>
            {
                new TabItem("Harcamalarım", HarcamaStack, null),
                new TabItem("Hediyelerim", HediyeStack, null)
            }, 0);
            tabView.VerticalOptions = LayoutOptions.FillAndExpand;

            stackLayout1.Children.Add(xFCircleProgress1);
            stackLayout1.Children.Add(xFCircleProgress2);

            // theS1 is a named element from the XAML layout, which InitializeComponent assigns, so
            // these adds must come after that call.
            theS1.Children.Add(stackLayout1);
            theS1.Children.Add(tabView);
            
            animationView.Play();
        }

        internal async void Starting()
        {
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingSpinnerPage());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage(new LoadingSpinnerPage());
            // The spinner stays up for a fixed 1.5 seconds, and the request only starts after it
            // is hidden.
            await Task.Delay(1500);
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            // WebService is async void and is not awaited, so the History update below runs while
            // the request is still pending.
            WebService(SystemParameters.UserInfo.Id);
            List<int> history = SystemParameters.History;
            // sayac holds the count before any entry is removed, and the branches below are chosen
            // from that count.
            int sayac = history.Count();
            // Once there are more than three entries, the entry at index 1 is dropped and the
            // first entry is kept; only one entry is removed per call.
            if (history.Count() > 3)
            {
                SystemParameters.History.RemoveAt(1);
            }
            // 2 is added when fewer than two entries existed, or when neither of the last two
            // entries is 2. For example, [] gets 2, [0,2] and [0,2,4] are left as they are, and
            // [0,3] becomes [0,3,2]. With two or more entries, history[Count - 2] is always in
            // range.
            if (sayac < 2)
                SystemParameters.History.Add(2);
            else if (SystemParameters.History.LastOrDefault() != 2 &&
               history[history.Count() - 2] != 2)
                SystemParameters.History.Add(2);
        }

        internal void Stoping()
        {
            // Clears the previous cards and placeholders so that the next Starting renders fresh
            // results instead of appending to them.
            HarcamaStack.Children.Clear();
            HediyeStack.Children.Clear();
        }

        public async void WebService(int musteriId)
        {
            string apiAdi = "Harcama";
            string methodAdi = "Getir";
            // The body pairs service credentials and the company id from SystemParameters with the
            // customer id, and it is serialized to JSON below.
            HarcamaIstek values = new HarcamaIstek
            {
                skb = new ServisKullaniciBilgileri
                {
                    KullaniciAdi = "service_user",
                    Sifresi = "<SERVICE_PASSWORD>",
                    FirmaBilgi = SystemParameters.FirmaId
                },
                musteriId = musteriId
            };
            string json = JsonConvert.SerializeObject(values);
            // The endpoint is BaseUrl followed by /Harcama/Getir.
            string URL = SystemParameters.BaseUrl + "/" + apiAdi + "/" + methodAdi;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    // The body must be written and the writer closed before GetResponseAsync,
                    // which sends the request and waits for the reply.
                    using (var streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // A non-success HTTP status makes GetResponseAsync throw a WebException. The
                    // catch below swallows it, and neither cards nor placeholders appear.
                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();

                        try
                        {
                            // If the response has no Harcama list, Count throws. The empty catch
                            // swallows it and both tabs stay blank, because nullharcama runs only
                            // for an empty, non-null list.
                            HarcamaSonuc sonuc = JsonConvert.DeserializeObject<HarcamaSonuc>(result);
                            List<HarcamaDto> harcamalar = sonuc.Harcama;
                            if(harcamalar.Count > 0)
                            {
                                int sayac = 0;
                                foreach (HarcamaDto harcama in harcamalar)
                                {
                                    int id = harcama.Id;
                                    double kazanilanbonus = harcama.KazanilanBonus;
                                    double kullanilanbonus = harcama.KullanilanBonus;
                                    string subeadi = harcama.SubeAdi;
                                    string tarih = harcama.Tarih.ToString();
                                    string adisyonNo = harcama.AdisyonNo;
                                    string toplam = harcama.ToplamTutar.ToString();
                                    // The counter is incremented before the check, so records 1 to
                                    // 4 are rendered and the rest are skipped; for example, 6
                                    // records give 4 cards. The loop still visits every record.
                                    sayac++;
                                    if (sayac < 5)
                                        tip1(id, kazanilanbonus, kullanilanbonus, subeadi, tarih, adisyonNo, toplam);
                                }
                            }
                            else
                                nullharcama();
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
        /// Builds one tappable card per spending record and appends it to HarcamaStack. Three bonus
        /// labels are prepared, and at most one of them is shown.
        /// </summary>
        public void tip1(int id, double kazanilanbonus, double kullanilanbonus, string subeadi, string tarih, string adisyonNo, string toplam)
        {
            frame = new Frame { Padding = 0, Margin = new Thickness(5, 2, 5, 2) };
            StackLayout stackLayout1 = new StackLayout { Orientation = StackOrientation.Horizontal };
            StackLayout stackLayout3 = new StackLayout { Padding = 2, Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            StackLayout stackLayoutIn1 = new StackLayout { Orientation = StackOrientation.Horizontal };
            StackLayout stackLayoutIn2 = new StackLayout { Orientation = StackOrientation.Horizontal };
            StackLayout stackLayoutIn3 = new StackLayout { Orientation = StackOrientation.Horizontal };
            StackLayout stackLayoutIn4 = new StackLayout { Orientation = StackOrientation.Horizontal };

            // A null subeadi throws here. The exception goes to WebService's inner catch, which
            // ends the loop, so no further cards are added.
            Label label1 = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, Text = subeadi.ToString() };
            Label label2 = new Label { FontSize = 12, TextColor = Color.Orange, Text = tarih };

            BoxView boxView1 = new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Gray };
            BoxView boxView2 = new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Gray };

            Label labelkazanilantan = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Text = "Bonus: +" + kazanilanbonus.ToString(), TextColor = Color.Green };
            Label labelkullanilantan = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Text = "Bonus: -" + kullanilanbonus.ToString(), TextColor = Color.Red };
            Label labelkazikul = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Text = "Bonus: +" + kazanilanbonus.ToString() + " -" + kullanilanbonus.ToString(), TextColor = Color.FromHex("#f4c604") };

            // toplam arrives already formatted as a string, and only the lira sign is appended.
            Label labeltoplam = new Label { FontSize = 14, TextColor = Color.Green, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Text = toplam + "₺" };
            Label labelkululan = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Text = "Kazanılan Bonus:" };
            Label labelkulul = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Text = "Kullanılan Bonus:" };
            Label labelkazanultoplam = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Text = "Bonus:" };
            Label labeltutartoplam = new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Text = "Toplam Tutar:",TextColor = Color.Green };

            stackLayoutIn1.Children.Add(label1);

            // With earned 5 and used 3, the yellow label reads "Bonus: +5 -3". With only earned 5
            // the green "+5" label is shown, and with only used 3 the red "-3" label. When both
            // are zero or below, no bonus label is added.
            if (kazanilanbonus > 0 && kullanilanbonus > 0)
            {
                stackLayoutIn1.Children.Add(labelkazikul);

            }
            else if (kazanilanbonus > 0)
            {
                stackLayoutIn1.Children.Add(labelkazanilantan);
            }
            else if (kullanilanbonus > 0)
            {
                stackLayoutIn1.Children.Add(labelkullanilantan);
            }

            stackLayout3.Children.Add(stackLayoutIn1);
            stackLayout3.Children.Add(label2);
            stackLayout3.Children.Add(boxView1);

            stackLayoutIn3.Children.Add(labeltutartoplam);
            stackLayoutIn3.Children.Add(labeltoplam);

            stackLayout3.Children.Add(stackLayoutIn3);
            // The padding is 10 on the left, 40 on the right and 2 at the top and bottom.
            stackLayout3.Padding = new Thickness(10, 2, 40, 2);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The lambda captures this call's id, so each card opens KampanyaDetayPage for its own
            // record.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new KampanyaDetayPage(id));
            };
            frame.GestureRecognizers.Add(tapGestureRecognizer);
            stackLayout1.Children.Add(stackLayout3);
            frame.Content = stackLayout1;
            HarcamaStack.Children.Add(frame);
        }
        /// <summary>
        /// HediyeStack is filled only here, so the gifts tab shows its message only when the
        /// spending list comes back empty, and stays blank otherwise.
        /// </summary>
        public void nullharcama()
        {
            Label ls = new Label { Text="Daha önce harcama yapmadınız..", TextColor = Color.FromHex(SystemParameters.GenelRenkKodu), FontSize = 17, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand};
            Label ln = new Label { Text = "Hediyeniz bulunmuyor..", TextColor = Color.FromHex(SystemParameters.GenelRenkKodu), FontSize = 17, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand};
            HarcamaStack.Children.Add(ls);
            HediyeStack.Children.Add(ln);
        }

        protected override bool OnBackButtonPressed()
        {
            BottomBarCreater bar = new BottomBarCreater(FirstView.Ana_Sayfa, false);
            int count = SystemParameters.History.Count();
            // Reads the last History entry. An empty History makes the index -1 and throws
            // ArgumentOutOfRangeException.
            int SonGezilen = SystemParameters.History[count - 1];
            // A positive entry is passed as the page code to bar.Change; zero or a negative value
            // falls back to Home.
            if(SonGezilen > 0)
                bar.Change(SonGezilen);
            else
                bar.Change(BottomBarCreater.SelectedPage.Home);
            // The base result is discarded. Returning true marks the back press as handled, so
            // Xamarin.Forms does not pop this page itself.
            base.OnBackButtonPressed();
            return true;
        }
    }
    
}
