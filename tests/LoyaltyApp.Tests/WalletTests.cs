/*
 * Drives the loyalty app through scripted screen commands and checks the rendered screen text of
 * its wallet features: the customer code on the barcode tab, claiming scanned receipts, the
 * totals, branch, gift, card and history views, the empty notices, and redeeming a full card. Each
 * test signs in or registers first, then chains Do and Scan calls from TestPhone, so later screens
 * reflect the receipts claimed earlier in the same test.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static LoyaltyApp.Tests.TestPhone;

namespace LoyaltyApp.Tests
{
    public class WalletTests
    {
        /// <summary>
        /// Takes the digits from a "[QR digits 250x250]" marker. Without a marker the group value
        /// is empty, so the length check fails rather than throwing.
        /// </summary>
        static string Code(string screen) => Regex.Match(screen, @"\[QR ([0-9]+) 250x250\]").Groups[1].Value;

        [Fact]
        public void The_barcode_tab_shows_the_customers_code_grouped_and_renews_it_after_the_minute()
        {
            SignIn();
            var screen = Do("tap ic_action_barcode.png", "wait 2");
            Assert.Contains("== BottomBarPage: BolPuan Kimliğim ==", screen);
            var code = Code(screen);
            Assert.Equal(10, code.Length);
            // A ten-digit code such as 1234567890 must also appear grouped as "123 456 7890".
            Assert.Contains(code.Substring(0, 3) + " " + code.Substring(3, 3) + " " + code.Substring(6, 4), screen);
            // The countdown line must read between 50 and 69 seconds.
            Assert.Matches(@"\n  [56][0-9] saniye\n", screen);

            // After 62 more seconds the screen must show a different code.
            var renewed = Do("wait 62");
            Assert.NotEqual(code, Code(renewed));
            Assert.Contains("== BottomBarPage: Anasayfa ==", Do("back"));
        }

        [Fact]
        public void A_scanned_receipt_is_claimed_once_and_an_unknown_code_is_refused()
        {
            Register("5559990030");
            var screen = Do("tap ic_action_barcode.png", "wait 2", "tap Hesaptaki QR Kodu Oku", "scan FIS-1004");
            Assert.Contains("[img true_icon.png]\n  30₺ harcamanız kaydedildi, 1.5 Lumora Puan kazandınız.", screen);
            // Scanning the same receipt a second time must be refused, not credited again.
            Assert.Contains("[img false_icon.png]\n  Bu QR kod daha önce kullanılmış.", Do("tap Tamam", "tap Hesaptaki QR Kodu Oku", "scan FIS-1004"));
            Assert.Contains("Geçersiz QR kod.", Do("tap Tamam", "tap Hesaptaki QR Kodu Oku", "scan FIS-0000"));
        }

        [Fact]
        public void The_wallet_shows_totals_branch_rows_gifts_cards_and_history_of_the_claimed_receipts()
        {
            Register("5559990031");
            Do("tap Kahve Kartı", "tap KATIL", "wait 1");
            Scan("FIS-1005");
            Scan("FIS-2004");
            var screen = Do("tap ic_action_coinicon.png", "tap Harcamalar");
            // The two receipts add up to 50₺ + 20₺ = 70₺ and 2.5 + 1 = 3.5 points, which match the
            // branch rows checked below.
            Assert.Contains("LumoraPuan\n  3.5\n", screen);
            Assert.Contains("70₺", screen);
            Assert.Contains("Kadıköy Şube\n  son bir yıl\n  Bonus: +2.5\n  Toplam Tutar:\n  50₺", screen);
            Assert.Contains("Beşiktaş Şube\n  son bir yıl\n  Bonus: +1\n  Toplam Tutar:\n  20₺", screen);

            screen = Do("tap Beşiktaş Şube");
            Assert.Contains("== SpendingPage", screen);
            // The branch detail page lists only the tapped branch.
            Assert.DoesNotContain("Kadıköy Şube", screen);

            screen = Do("back", "tap Hediyeler", "tap Hediyeler");
            Assert.Contains("Hoş Geldin Hediyesi Tatlı Hediyesi", screen);
            Assert.False(Find("GrupHarcamaView").IsVisible);
            // The gift list must hold exactly one child view.
            Assert.Single(((Xamarin.Forms.Layout<Xamarin.Forms.View>)Find("GiftView")).Children);
            Assert.DoesNotContain("Kullan", screen);
            // Joining the card and then claiming two receipts shows 2 of 5.
            Assert.Contains("2/5\n  Kahve Kartı", Do("tap Kartlar"));

            screen = Do("tap Geçmiş");
            Assert.Contains("Beşiktaş Şube\n  Bonus: +1", screen);
            // The Beşiktaş claim, made after the Kadıköy one, must be listed above it.
            Assert.True(screen.IndexOf("Beşiktaş Şube\n  Bonus: +1") < screen.IndexOf("Kadıköy Şube\n  Bonus: +2.5"));
        }

        [Fact]
        public void A_customer_without_purchases_gifts_or_cards_gets_the_empty_notices()
        {
            // This account must show no purchases, gifts or cards.
            SignIn("5339876543");
            var screen = Do("tap ic_action_coinicon.png");
            Assert.Contains("Harcamanız Bulunmuyor", screen);
            Assert.Contains("Hediyeniz Bulunmuyor", Do("tap Hediyeler"));
            Assert.Contains("Kart kampanyasına katılmadınız.", Do("tap Kartlar"));
        }

        [Fact]
        public void A_full_card_is_redeemed_into_a_gift_and_its_popup_opens_the_barcode_tab()
        {
            SignIn();
            Scan("FIS-1003");
            var screen = Do("tap ic_action_coinicon.png", "tap Kartlar", "wait 1.2");
            // The card must show a full progress bar and the KULLAN button.
            Assert.Contains("[progress 1.00]\n  KULLAN", screen);
            Assert.Contains("-- WinGiftPopup --", Do("tap KULLAN"));
            Do("tap btnOk");
            // After the popup is closed, the barcode tab must be showing within 2.5 seconds.
            Assert.Contains("== BottomBarPage: BolPuan Kimliğim ==", Do("wait 2.5"));

            // Redeeming resets the card to 0/5 and adds a coffee gift, whose Kullan button also
            // opens the barcode tab.
            Assert.Contains("0/5\n  Kahve Kartı", Do("tap ic_action_coinicon.png", "tap Kartlar"));
            screen = Do("tap Hediyeler");
            Assert.Contains("Kahve Kartı Kahve Hediyesi", screen);
            Assert.Contains("== BottomBarPage: BolPuan Kimliğim ==", Do("tap Kullan", "wait 2"));
        }
    }
}
