/*
 * Contract for views that can be told to start an animation.
 */
namespace LoyaltyApp.Dravonix.Views
{
    public interface IAnimatedView
    {
        void StartAnimation();
    }
}
