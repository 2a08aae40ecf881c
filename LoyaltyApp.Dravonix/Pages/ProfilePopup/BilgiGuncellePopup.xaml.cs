/*
 * Popup page that pre-fills the name, surname and mail entries from the shared user info and
 * colours its button with the shared colour code.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Pages.ProfilePopup
{
    /// <summary>
    /// Kişisel bilgilerin güncellendiği popup sayfası
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BilgiGuncellePopup : PopupPage
    {
        public BilgiGuncellePopup()
        {
            // Must run first, since it creates entryIsim, entrySoyisim, entryMail and btnClick
            // from the XAML; the assignments below would otherwise hit null fields.
            InitializeComponent();

            entryIsim.Text = SystemParameters.UserInfo.Ismi;
            entrySoyisim.Text = SystemParameters.UserInfo.Soyismi;
            entryMail.Text = SystemParameters.UserInfo.Mail;

            btnClick.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            
        }
    }
}
