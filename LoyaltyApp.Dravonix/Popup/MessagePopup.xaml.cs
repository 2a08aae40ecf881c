/*
 * Shows a modal popup with a message, a button caption and a success or failure icon, with the
 * background and button tinted by the shared hex colour in SystemParameters.GenelRenkKodu. The
 * flag passed in the constructor is stored and later read when the button closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace LoyaltyApp.Dravonix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePopup : PopupPage
    {
        /// <summary>
        /// Set once in the constructor and read only by the button handler.
        /// </summary>
        bool IlkHediye;
        public MessagePopup(string mesaj, string btnText, bool icon, bool ilkHediye)
        {
            InitializeComponent();
            BoxView.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            btnPopup.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            IlkHediye = ilkHediye;
            lblMesaj.Text = mesaj;
            lblMesaj.HorizontalTextAlignment = TextAlignment.Center;
            lblMesaj.VerticalTextAlignment = TextAlignment.Center;
            btnPopup.Text = btnText;
            if(icon == true)
                imgStatus.Source = "true_icon.png";
            else
                imgStatus.Source = "false_icon.png";
        }

        /// <summary>
        /// Pops the topmost page from the shared PopupNavigation stack with animation, whichever
        /// way IlkHediye is set.
        /// </summary>
        async void BtnPopup_Clicked(object sender, EventArgs e)
        {
            if (IlkHediye == true)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            else
                await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
