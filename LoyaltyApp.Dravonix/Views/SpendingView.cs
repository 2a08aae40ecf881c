using LoyaltyApp.Dravonix.Pages;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix.Views
{
    /// <summary>
    /// The wallet's history tab: every purchase of the customer, as SpendingPage lists them.
    /// </summary>
    public class SpendingView : ContentView
    {
        internal void Starting()
        {
            var page = new SpendingPage(false, 0);
            var list = page.Content;
            page.Content = null;
            Content = list;
        }

        internal void Stoping()
        {
            Content = null;
        }
    }
}
