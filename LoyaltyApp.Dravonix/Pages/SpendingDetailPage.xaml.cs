/*
 * Xamarin.Forms content page whose layout is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SpendingDetailPage : ContentPage
	{
		public SpendingDetailPage (int  id)
		{
			// Creates the controls declared in the page's XAML.
			InitializeComponent ();
		}
	}
}
