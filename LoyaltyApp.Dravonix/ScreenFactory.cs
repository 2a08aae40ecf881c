using LoyaltyApp.Dravonix.ViewModels.CustomControls;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix
{
    using LoyaltyApp.Dravonix.Pages;
    using Xamarin.Forms;

    public class ScreenFactory
    {
        public static BottomBarCreater CreateBottomBarCreater(bool ilkUye)
        {
            BottomBarCreater creater = new BottomBarCreater(FirstView.Ana_Sayfa, ilkUye);
            return creater;
        }
    }
}
