using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix.Popup
{
    /// <summary>
    /// Shown by SplashPage when there is no internet connection.
    /// </summary>
    public class InternetPopup : PopupPage
    {
        /// <summary>
        /// The page holds only an icon and a message. Nothing here closes it, so it stays until
        /// popped elsewhere.
        /// </summary>
        public InternetPopup()
        {
            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Image { Source = "false_icon.png", HeightRequest = 70 },
                    new Label { Text = "İnternet bağlantınız bulunmuyor. Lütfen bağlantınızı kontrol edin.", HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black, Margin = 10 }
                }
            };
        }
    }
}
