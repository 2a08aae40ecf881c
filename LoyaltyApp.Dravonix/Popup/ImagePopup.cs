using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace LoyaltyApp.Dravonix.Popup
{
    /// <summary>
    /// The popup a zoomed image is shown in; PinchZoom closes it when the image is back at its own size.
    /// </summary>
    public class ImagePopup : PopupPage
    {
        public async void ClosePopup()
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
