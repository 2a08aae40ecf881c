/*
 * Builds the bottom bar starting on FirstView.Ana_Sayfa, passing ilkUye through.
 */
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

namespace LoyaltyApp.Dravonix
{
    public class ScreenFactory
    {
        public static BottomBarCreater CreateBottomBarCreater(bool ilkUye)
        {
            return new BottomBarCreater(FirstView.Ana_Sayfa, ilkUye);
        }
    }
}
