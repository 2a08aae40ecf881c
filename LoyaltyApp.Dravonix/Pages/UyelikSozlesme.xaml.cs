/*
 * Shows a remote HTML page inside the app: after loading the XAML layout, the constructor replaces
 * the page content with a web view set to a fixed address.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UyelikSozlesme : ContentPage
    {
        public UyelikSozlesme()
        {
            InitializeComponent();
            var webview = new WebView();
            webview.Source = "http://www.sample-company.example/KullanimveUyelikSozlesmesi.html";
            Content = webview;
        }
    }
}
