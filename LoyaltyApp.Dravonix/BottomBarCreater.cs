/*
 * Builds the app's tabbed bottom-bar screen, pushes it onto the current navigation stack, and
 * starts or stops each tab's page as the selection moves. The constructor creates four pages and
 * adds them in a fixed order that the tab indexes rely on, then hooks the page-changed handler,
 * which also saves the bar's selected-item value. Change switches tabs by index and puts that
 * saved value back. A separate helper reports whether a test URL answers within five seconds.
 */
using BottomBar.XamarinForms;
using Plugin.InputKit;
using System;
using System.Net;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix
{
    public class BottomBarCreater
    {
        /// <summary>
        /// Tab indexes, in the order the tabs are added.
        /// </summary>
        public static class SelectedPage
        {
            /// <summary>
            /// Matches Children[0], the main page, which the constructor adds first.
            /// </summary>
            public const int Home = 0;
        }

        #region Page Instances
        MainPage MainPage { get; set; }
        LoyaltyApp.Dravonix.Pages.BarcodePage BarcodePage { get; set; }
        LoyaltyApp.Dravonix.Pages.SpendingPage SpendingPage { get; set; }
        BottomBar.XamarinForms.BottomBarPage BottomBar { get; set; }
        LoyaltyApp.Dravonix.Pages.ProfilePage ProfilePage { get; set; }
        LoyaltyApp.Dravonix.Pages.WalletPage2 WalletPage { get; set; }
        #endregion

        #region Property
        /// <summary>
        /// Kept from the constructor and passed to the wallet page each time its tab becomes
        /// current.
        /// </summary>
        int ViewId;
        /// <summary>
        /// Last SelectedItem value read by the page-changed handler; Change writes it back after
        /// switching tabs.
        /// </summary>
        object SelectedItem;
        #endregion


        public BottomBarCreater(int viewId, bool ilkUye)
        {
            ViewId = viewId;

            BottomBarPage bottomBar = new BottomBarPage
            {
                FixedMode = true,
                SelectedItem = Color.White,
                HeightRequest = 20
            };

            BottomBar = bottomBar;

            // Subscribed before the tabs are added and the first tab is selected, so any page
            // change raised by those steps already reaches the handler.
            BottomBar.CurrentPageChanged += BottomBar_CurrentPageChanged;
            NavigationPage.SetHasNavigationBar(BottomBar, true);
            NavigationPage.SetHasBackButton(BottomBar, false);

            MainPage = new MainPage(ilkUye);
            BarcodePage = new Pages.BarcodePage();
            ProfilePage = new Pages.ProfilePage();
            WalletPage = new Pages.WalletPage2();

            // The add order fixes the tab indexes (0 main, 1 barcode, 2 wallet, 3 profile), and
            // Change and SelectedPage depend on it.
            BottomBar.Children.Add(MainPage);
            BottomBar.Children.Add(BarcodePage);
            BottomBar.Children.Add(WalletPage);
            BottomBar.Children.Add(ProfilePage);

            BottomBar.CurrentPage = BottomBar.Children[0];

            // Not awaited, so the constructor returns before the push finishes; the current main
            // page must support navigation pushes.
            Application.Current.MainPage.Navigation.PushAsync(BottomBar, true);
        }

        /// <summary>
        /// Index i must lie in 0..3 or the Children indexer throws; for example,
        /// Change(SelectedPage.Home) shows the main page and restores the saved SelectedItem.
        /// </summary>
        public async void Change(int i)
        {
            BottomBar.CurrentPage = BottomBar.Children[i];
            BottomBar.SelectedItem = SelectedItem;
        }



        /// <summary>
        /// Each page property that is set starts its page if that page is now current and stops it
        /// otherwise, so only the visible tab keeps running its work; the current tab also sets the
        /// bar title.
        /// </summary>
        private void BottomBar_CurrentPageChanged(object sender, EventArgs e)
        {
            SelectedItem = BottomBar.SelectedItem;

            if (BarcodePage!=null)
            {
                if (BottomBar.CurrentPage == BarcodePage)
                {
                    BottomBar.Title = "BolPuan Kimliğim";

                    BarcodePage.StartBarcoding();
                }
                else
                {
                    BarcodePage.StopBarcoding();
                }
            }

            if (SpendingPage != null)
            {
                if (BottomBar.CurrentPage == SpendingPage)
                {
                    BottomBar.Title = "Harcamalarım";

                    SpendingPage.Starting(false, 0);
                }
                else
                    SpendingPage.Stoping();
            }

            if (MainPage!=null)
            {
                if (BottomBar.CurrentPage == MainPage)
                {
                    BottomBar.Title = "Anasayfa";

                    MainPage.Starting();
                }
                else
                    MainPage.Stoping();
            }

            if (ProfilePage != null)
            {
                if (BottomBar.CurrentPage == ProfilePage)
                {
                    BottomBar.Title = "Hesabım";

                    ProfilePage.Starting();
                }
                else
                    ProfilePage.Stoping();
            }

            if (WalletPage != null)
            {
                if (BottomBar.CurrentPage == WalletPage)
                {
                    BottomBar.Title = "Cüzdanım";

                    WalletPage.Starting(ViewId);
                }
                else
                    WalletPage.Stoping();
            }
        }

        public bool CheckInternetConnection()
        {

            // Web sitesi google.com'a simple bir request göndererek internet bağlantısını kontrol ediyoruz.
            string url = SystemParameters.InternetKontrolUrl;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Timeout is in milliseconds, so a host that does not answer within 5 seconds
                // counts as offline.
                request.Timeout = 5000;
                // Blocks the calling thread until a response arrives or the request times out;
                // closing the response frees the connection.
                var response = request.GetResponse();
                response.Close();
                return true;
            }
            catch (Exception)
            {
                // Any failure, including a timeout, a DNS error or an HTTP error status, is
                // reported as no connection.
                return false;
            }
        }
    }
}
