/*
 * Popup page with an animation view. Its OK button closes the popup, shows a loading spinner for
 * half a second, then builds a new bottom bar and calls Change(1) on it.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Dravonix.Views;
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

namespace LoyaltyApp.Dravonix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WinGiftPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public WinGiftPopup()
        {
            InitializeComponent();
        }
        private void AnimationView_OnFinish(object sender, EventArgs e)
        {

            AnimationView.Pause();
        }
        private void AnimationView_OnPlay(object sender, EventArgs e)
        {

            AnimationView.Pause();
        }
        /// <summary>
        /// The popup is popped with animation before the spinner appears, so the spinner is never
        /// shown on top of it.
        /// </summary>
        private async void BtnOk_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            
            // The loading page is initialised before it is shown, and each call is given a
            // separate new spinner page.
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingSpinnerPage());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage(new LoadingSpinnerPage());
            // The spinner stays visible for 500 ms before it is hidden.
            await Task.Delay(500);
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            BottomBarCreater bottombar = new BottomBarCreater(FirstView.Ana_Sayfa, false);
            bottombar.Change(1);
        }
    }
}
