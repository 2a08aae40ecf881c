/*
 * Code-behind for a compiled-XAML page whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingSpinnerPage : ContentPage
    {
        public LoadingSpinnerPage()
        {
            // Builds the XAML-declared controls; without it the page stays empty.
            InitializeComponent();
        }
    }
}
