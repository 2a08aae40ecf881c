using System;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix.Views
{
    /// <summary>
    /// Shown over LoginPhoneOk through ILodingPageService when the SMS code is wrong.
    /// </summary>
    public class PhoneViewOkError : ContentPage
    {
        public PhoneViewOkError()
        {
            // Eight-digit hex is ARGB: black at alpha 0x80, about half opacity, so the page
            // beneath shows through.
            BackgroundColor = Color.FromHex("#80000000");
            var button = new Button { Text = "Tamam", TextColor = Color.White, BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu) };
            button.Clicked += Button_Clicked;
            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 10,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Image { Source = "false_icon.png", HeightRequest = 70 },
                    new Label { Text = "Doğrulama kodu hatalı. Lütfen kontrol edip tekrar deneyin.", HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black },
                    button
                }
            };
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Closing goes through the same loading page service that shows this page, not through
            // Navigation.
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
        }
    }
}
