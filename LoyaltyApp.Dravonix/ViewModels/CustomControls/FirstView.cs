namespace LoyaltyApp.Dravonix.ViewModels.CustomControls
{
    /// <summary>
    /// The viewId the wallet opens its first tab with.
    /// </summary>
    public static class FirstView
    {
        public const int Ana_Sayfa = 0;
    }
}
