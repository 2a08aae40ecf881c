/*
 * Renders a caller-supplied HTML string in a WebView by wrapping it in an HtmlWebViewSource
 * instead of loading a URL, on an ordinary ContentPage.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPopup : ContentPage
    {
        public WebViewPopup(string html)
        {
            InitializeComponent();
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            htmlSource.Html = html;
            WebViewHakkimizda.Source = htmlSource;
        }
    }
}
