using Xamarin.Forms;

namespace LoyaltyApp.Dravonix
{
    public class App : Application
    {
        public App()
        {
            // BottomBarCreater pushes the tabs onto MainPage's navigation, so it has to be a NavigationPage.
            MainPage = new NavigationPage(new SplashPage());
        }
    }
}
