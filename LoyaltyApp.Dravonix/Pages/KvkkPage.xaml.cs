/*
 * Shows a page whose whole content is a web view loading one fixed remote HTML page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KvkkPage : ContentPage
    {
        public KvkkPage()
        {
            InitializeComponent();
            WebView web = new WebView();
            web.Source = "http://www.brand-site.example/Kvkk.html";
            // Setting Content here replaces any layout that InitializeComponent loaded from the
            // XAML.
            Content = web;
        }
    }
}
