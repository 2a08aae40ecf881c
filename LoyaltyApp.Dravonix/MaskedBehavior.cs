using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix
{
    /// <summary>
    /// Formats an entry's text to Mask as it is typed: each X takes the next digit, every other
    /// character is put in as it stands, e.g. "5321234567" with "XXX XXX XX XX" gives "532 123 45 67".
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            if (string.IsNullOrEmpty(entry.Text) || string.IsNullOrEmpty(Mask))
                return;

            var digits = entry.Text.Where(char.IsDigit).ToArray();
            var masked = new StringBuilder();
            int i = 0;
            foreach (char c in Mask)
            {
                if (i >= digits.Length)
                    break;
                masked.Append(c == 'X' ? digits[i++] : c);
            }
            if (entry.Text != masked.ToString())
                entry.Text = masked.ToString();
        }
    }
}
