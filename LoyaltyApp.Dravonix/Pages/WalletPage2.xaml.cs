/*
 * Shows a four-tab wallet screen (group spending, gifts, cards, spending) plus a row of bonus
 * totals. Each tab handler stops all four child views, starts the chosen one, slides the
 * bxAnasayfa indicator to that tab's slot, and shows only that tab's container. It then puts the
 * reused child view into the container and animates the container's height open. Starting(viewId)
 * is the entry point: it also posts the customer id to the CuzdanBilgileri service and writes the
 * returned totals into the labels.
 */
using System;
using System.Net;
using System.IO;
using Loyalty.Dto;
using Xamarin.Forms;
using LoyaltyApp.Dravonix.Views;
using Loyalty.Dto.Integration;
using Newtonsoft.Json;
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

namespace LoyaltyApp.Dravonix.Pages
{
    public partial class WalletPage2 : ContentPage
    {
        private int _position;
        /// <summary>
        /// The four child views are made once with the page and reused; each tab click removes and
        /// re-adds them rather than building new ones.
        /// </summary>
        CardView cardView = new CardView();
        SpendingView spendingView = new SpendingView();
        GiftView giftView = new GiftView();
        GroupSpendingView groupSpendingView = new GroupSpendingView();
        public WalletPage2()
        {
            InitializeComponent();

            // Spaces are stripped from the bonus name. The next two lines append it to whatever
            // text the labels already hold, so running them again would add the name twice.
            kullanılabilirUstText.Text = SystemParameters.UserInfo.BonusIsmi.Replace(" ",string.Empty);
            kazanilanText.Text += SystemParameters.UserInfo.BonusIsmi.Replace(" ", string.Empty);
            harcananText.Text += SystemParameters.UserInfo.BonusIsmi.Replace(" ", string.Empty);

            cuzdanstack.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            // The width comes from the main page as it is at construction time, and later size
            // changes do not update it.
            cuzdanstack.WidthRequest = Application.Current.MainPage.Width;
        }
        protected override bool OnBackButtonPressed()
        {
            // Going back switches the bottom bar to the home tab. Returning true marks the press as
            // handled, so the platform does not also pop or close the page.
            BottomBarCreater bottomBarCreater = new BottomBarCreater(FirstView.Ana_Sayfa, false);
            bottomBarCreater.Change(BottomBarCreater.SelectedPage.Home);
            base.OnBackButtonPressed();
            return true;
        }
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // Raising the change lets bindings on Position see the new value.
                OnPropertyChanged(nameof(Position));
            }
        }
        private void BtnGrupHarcamalar_Clicked(object sender, EventArgs e)
        {
            // Every view is stopped before only the chosen one is started, so at most one tab's
            // view runs its work at a time.
            groupSpendingView.Stoping();
            giftView.Stoping();
            spendingView.Stoping();
            cardView.Stoping();
            groupSpendingView.Starting();

            // The group tab is the leftmost slot, so the indicator returns to x = 0.
            bxAnasayfa.TranslateTo(0, 0, 300, Easing.Linear);
            bxAnasayfa.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            SpendingViewLayout.IsVisible = false;
            GrupHarcamaView.HeightRequest = 100;
            GiftView.IsVisible = false;
            KartView.IsVisible = false;
            GrupHarcamaView.IsVisible = true;
            GrupHarcamaView.Children.Clear();
            GrupHarcamaView.Children.Add(groupSpendingView);
            // MLayout's unconstrained size request sets the floor for the final height.
            var hw3 = MLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
            Action<double> callback3 = input => GrupHarcamaView.HeightRequest = input;
            double startingHeight3 = 0;
            double endingHeight3 = groupSpendingView.Height();
            // The container opens to whichever is taller, the child or MLayout. For example, a
            // child of 500 and an MLayout request of 800 gives 800.
            if (hw3.Request.Height > groupSpendingView.Height()) endingHeight3 = hw3.Request.Height;
            uint rate3 = 10; //how fast animation occur
            uint length3 = 700; //ms
            Easing easing3 = Easing.CubicOut;
            // The height grows from 0 to the end value over 700 ms, with a frame about every 10
            // ms.
            GrupHarcamaView.Animate("invis", callback3, startingHeight3, endingHeight3, rate3, length3, easing3);
        }

        public async void BtnHediyelerim_Clicked(object sender, EventArgs e)
        {
            giftView.Stoping();
            groupSpendingView.Stoping();
            spendingView.Stoping();
            cardView.Stoping();
            giftView.Starting();

            // A quarter of RLayout's requested width is one tab slot. With a width of 400, the
            // indicator lands at 110 here, 210 for cards and 310 for spending.
            var hw = RLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
            bxAnasayfa.TranslateTo(hw.Request.Width / 4 + 10, 0, 300, Easing.Linear);
            SpendingViewLayout.IsVisible = false;
            GrupHarcamaView.IsVisible = false;
            GiftView.HeightRequest = 100;
            GiftView.IsVisible = true;
            KartView.IsVisible = false;
            bxAnasayfa.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            GiftView.Children.Clear();
            GiftView.Children.Add(giftView);
            var hw2 = MLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
            Action<double> callback2 = input => GiftView.HeightRequest = input;
            double startingHeight2 = 0;
            double endingHeight2 = giftView.Height();
            if (hw2.Request.Height > giftView.Height()) endingHeight2 = hw2.Request.Height;
            uint rate2 = 10; //how fast animation occur
            uint length2 = 700; //ms
            Easing easing2 = Easing.CubicOut;
            GiftView.Animate("invis", callback2, startingHeight2, endingHeight2, rate2, length2, easing2);
        }
        public async void BtnKartlarim_Clicked(object sender, EventArgs e)
        {
            groupSpendingView.Stoping();
            giftView.Stoping();
            cardView.Stoping();
            spendingView.Stoping();
            // Only the cards view is awaited, so the containers switch and cardView.Height() is
            // read after it has finished starting.
            await cardView.Starting();

            var hw = RLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
            bxAnasayfa.TranslateTo(hw.Request.Width / 4 * 2 + 10, 0, 300, Easing.Linear);
            SpendingViewLayout.IsVisible = false;
            GrupHarcamaView.IsVisible = false;
            GiftView.IsVisible = false;
            KartView.IsVisible = true;
            
            KartView.HeightRequest = 100;
            bxAnasayfa.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            KartView.Children.Clear();
            KartView.Children.Add(cardView);
            var hw1 = MLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
            Action<double> callback1 = input => KartView.HeightRequest = input;
            double startingHeight1 = 0;
            double endingHeight1 = cardView.Height();
            // Same rule as the other tabs: the larger of the cards view height and the MLayout
            // request becomes the final height.
            if (hw1.Request.Height > cardView.Height()) endingHeight1 = hw1.Request.Height;
            uint rate1 = 10; //how fast animation occur
            uint length1 = 700; //ms
            Easing easing1 = Easing.CubicOut;
            KartView.Animate("invis", callback1, startingHeight1, endingHeight1, rate1, length1, easing1);
        }

        private void BtnHarcamalarim_Clicked(object sender, EventArgs e)
        {
            groupSpendingView.Stoping();
            giftView.Stoping();
            spendingView.Stoping();
            cardView.Stoping();
            spendingView.Starting();

            var hw = RLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
            bxAnasayfa.TranslateTo(hw.Request.Width / 4* 3+10, 0, 300, Easing.Linear);
            SpendingViewLayout.IsVisible = true;
            GrupHarcamaView.IsVisible = false;
            GiftView.IsVisible = false;
            KartView.IsVisible = false;
            // The height is set to 0, but the animation starts at 100, so its first frame jumps
            // straight to 100.
            SpendingViewLayout.HeightRequest = 0;
            bxAnasayfa.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            SpendingViewLayout.Children.Clear();
            SpendingViewLayout.Children.Add(spendingView);
            Action<double> callback2 = input => SpendingViewLayout.HeightRequest = input;
            double startingHeight2 = 100;
            double endingHeight2 = 290;
            // This tab measures RLayout instead of MLayout, and uses a fixed 290 as its floor. An
            // RLayout request of 350 opens it to 350, while 200 stops at 290.
            if (hw.Request.Height > 290) endingHeight2 = hw.Request.Height;
            uint rate2 = 10; //how fast animation occur
            uint length2 = 700; //ms
            Easing easing2 = Easing.CubicOut;
            SpendingViewLayout.Animate("invis", callback2, startingHeight2, endingHeight2, rate2, length2, easing2);
        }



        /// <summary>
        /// The wallet totals are fetched without waiting for them, while the tab opens. A viewId
        /// of 0, 1 or 2 opens group spending, gifts or cards; any other value only loads the totals.
        /// </summary>
        internal async void Starting(int viewId)
        {
            // The call is not awaited, so the labels fill in whenever the reply arrives, which may
            // be after the tab has opened.
            WebService(SystemParameters.UserInfo.Id);
            if (viewId == 0)
                BtnGrupHarcamalar_Clicked(null, null);
            else if (viewId == 1)
                BtnHediyelerim_Clicked(null, null);
            else if (viewId == 2)
            {
                // This handler is async void, so the call returns at its first await. The fixed
                // move below runs first, and the handler's own move follows once the cards view
                // has started.
                BtnKartlarim_Clicked(null, null);
                // The indicator moves to a fixed 200 while the cards load; once they are in, the
                // cards tab moves it to its width-based offset.
                bxAnasayfa.TranslateTo(200, 0, 300, Easing.Linear);
            }
        }

        /// <summary>
        /// Only the spending container is emptied here; the other tab containers keep their child
        /// views.
        /// </summary>
        internal void Stoping()
        {
            SpendingViewLayout.Children.Clear();
        }

        private async void WebService(int musteriId)
        {
            // The request carries a service login, the firm id from SystemParameters and the
            // customer id, serialised to JSON with Json.NET.
            MusteriIdIstek values = new MusteriIdIstek();
            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USERNAME";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = musteriId;
            
            var json = JsonConvert.SerializeObject(values);
            var url = SystemParameters.BaseUrl + "/CuzdanBilgileri";

            try
            {
                // The body is written and the writer disposed before the response is requested, so
                // the full JSON is sent before the reply is read.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    using (var sw = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        sw.Write(json);
                        sw.Flush();
                        sw.Close();
                    }
                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (var sr = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        // The whole reply is read as one string before it is parsed.
                        var result = sr.ReadToEnd();
                        try
                        {
                            // The reply is parsed as the totals object. If it is null, or any step
                            // from connecting to parsing throws, the labels keep their previous
                            // text.
                            ToplamBilgileriSonuc toplamBilgiler = JsonConvert.DeserializeObject<ToplamBilgileriSonuc>(result);

                            if (toplamBilgiler != null)
                            {
                                lblkazbon.Text = toplamBilgiler.ToplamKazanilanBonus.ToString();
                                lblkulbon.Text = toplamBilgiler.ToplamKullanilanBonus.ToString();
                                // The total spend gets a lira sign appended; the bonus figures are
                                // shown as plain numbers.
                                lbltoplamharcama.Text = toplamBilgiler.ToplamHarcama.ToString() + "₺";
                                lblKullanabilirB.Text = toplamBilgiler.KullanılabilirBonus.ToString();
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
    }
}
