using Xamarin.Forms;

namespace LoyaltyApp.Dravonix
{
    /// <summary>
    /// A circular progress view: Value between Minimun and Maximun, with Text in its middle.
    /// </summary>
    public class XFCircleProgress : View
    {
        public double Minimun { get; set; }
        public double Maximun { get; set; }
        public double Value { get; set; }
        public double BarHeight { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color TextColor { get; set; }
        public int AnimationDuration { get; set; }
        public string Text { get; set; }
        public double TextSize { get; set; }
    }
}
