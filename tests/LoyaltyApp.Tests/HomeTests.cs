using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static LoyaltyApp.Tests.TestPhone;

namespace LoyaltyApp.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Gives -1 when text is absent. Ordinal comparison matches the Turkish characters char for
        /// char, with no culture rules.
        /// </summary>
        static int Index(string screen, string text) => screen.IndexOf(text, StringComparison.Ordinal);

        [Fact]
        public void Home_shows_the_slider_with_a_dot_each_and_every_campaign_in_its_design()
        {
            var screen = Register("5559990020");
            Assert.Contains("/img/2xslider_slider1.jpg]", screen);
            Assert.Contains("/img/slider2.jpg]", screen);
            // The pattern matches both selectedcircle.png and unselectedcircle.png (the dot
            // matches any character), so 3 counts every slider dot, selected or not.
            Assert.Equal(3, Regex.Matches(screen, "circle.png").Count);
            Assert.Contains("[img selectedcircle.png]\n  [img unselectedcircle.png]\n  [img unselectedcircle.png]", screen);
            // Typing 1 into the slider moves it to its second image, so the selected dot moves
            // from first to second place.
            Assert.Contains("[img unselectedcircle.png]\n  [img selectedcircle.png]\n  [img unselectedcircle.png]", Do("type ImageSlider 1"));

            // The card campaign's title and text must come before its image on the screen.
            Assert.True(Index(screen, "  Kahve Kartı\n  Her kahvede bir damga") < Index(screen, "4xkampanya_kart.jpg]"));
            Assert.Contains("/img/hosgeldin.jpg]", screen);
            Assert.DoesNotContain("Hoş Geldin Hediyesi", screen);
            // A campaign the customer cannot use yet shows pronoti.png, its title and the points
            // still missing. Here 100 is the gap for a freshly registered customer.
            Assert.Contains("[img pronoti.png]\n  Puanla Kahve\n  Bu kampanyayı 100 puan daha kazandıktan sonra kullanabilirsiniz.", screen);

            // Tapping a campaign's title opens its detail page.
            Assert.Contains("== KampanyaDetayPage", Do("tap Hafta Sonu İndirimi"));
        }

        [Fact]
        public void An_xy_campaign_counts_how_often_the_customers_bonus_covers_it()
        {
            Register("5559990021");
            Scan("FIS-5001");
            // The receipt FIS-5001 raises the bonus so that it covers the xy campaign twice. The
            // restart with the saved account reloads the home tab, so the new count shows.
            Assert.Contains("Bu kampanyadan 2 adet kullanabilirsiniz.", Start(keepAccount: true));
        }

        [Fact]
        public void A_gift_card_campaign_joins_with_katil_and_opens_the_wallets_cards()
        {
            Register("5559990022");
            // The wait lets the detail page load from the service before the screen is read.
            var screen = Do("tap Kahve Kartı", "wait 1.5");
            Assert.Contains("[KATIL]", screen);
            // The hours, minutes and seconds of the countdown change while the test runs, so only
            // their shape is matched.
            Assert.Matches(@"Son: 12 gün \d+:\d+:\d+", screen);
            Assert.Contains("/img/4xkampanya_kart.jpg]", screen);
            Assert.Contains("Kampanya Şartları\n  Her harcamada karta bir damga eklenir.", screen);

            screen = Do("tap KATIL", "wait 1");
            Assert.Contains("== BottomBarPage: Cüzdanım ==", screen);
            // The joined card appears in the wallet with 0 of its 5 stamps.
            Assert.Contains("0/5\n  Kahve Kartı", screen);

            Start(keepAccount: true);
            // After the restart, the joined campaign shows "Katıldınız" instead of the KATIL
            // button.
            Assert.Contains("[Katıldınız]", Do("tap Kahve Kartı"));
        }

        [Fact]
        public void The_detail_shows_the_end_as_a_date_beyond_30_days_and_expired_after_it_and_only_the_terms_it_has()
        {
            SignIn();
            var screen = Do("tap Puanla Kahve", "wait 1.5");
            // An end 90 days away is shown as a date rather than a countdown. The expected text
            // uses the test machine's current culture for the short date.
            Assert.Contains("Kampanya bitiş tarihi: " + DateTime.Now.Date.AddDays(90).ToShortDateString(), screen);
            Assert.DoesNotContain("[KATIL]", screen);

            // The expired campaign has no title on the screen, so it is tapped by its image name.
            screen = Do("back", "tap yaz.jpg", "wait 1.5");
            Assert.Contains("Kampanya süresi dolmuş.", screen);
            Assert.Contains("/img/yaz.jpg]", screen);
            Assert.Contains("Kampanya Şartları\n  Yalnız soğuk içeceklerde geçerlidir.", screen);

            screen = Do("back", "tap Hafta Sonu İndirimi", "wait 1.5");
            // An end 25 days away is under the 30-day limit, so a countdown ("Son:") is shown
            // instead of a date.
            Assert.Matches(@"Son: 25 gün", screen);
            Assert.DoesNotContain("Kampanya Şartları", screen);
        }

        [Fact]
        public void Branches_list_their_rows_dial_navigate_and_switch_back_and_the_back_button_asks_to_exit()
        {
            SignIn();
            var screen = Do("tap Şubeler", "wait 0.5");
            Assert.Contains("Kadıköy Şube\n  Moda Cad. No:12 Kadıköy/İstanbul\n  [img incoming.png]\n  [anim bouncy_mapmaker.json]", screen);
            Assert.Contains("Beşiktaş Şube", screen);
            Assert.DoesNotContain("Kahve Kartı", screen);
            // Showing the branches moves bxAnasayfa to 180, and switching back to the campaigns
            // returns it to 0 (see below).
            Assert.Equal(180, Find("bxAnasayfa").TranslationX);

            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try { Do("tap incoming.png", "tap bouncy_mapmaker.json"); }
            finally { Console.SetOut(console); }
            Assert.Contains("[phone dialer] calling 02163450012", printed.ToString());
            // NavigateTo prints "name: street, city, state, zip, country, countryCode". Here the
            // street is "Lumora Kadıköy Moda Cad. No:12", the city İstanbul, the state Kadıköy,
            // the zip 34710, the country Türkiye and the code TR.
            Assert.Contains("[maps] navigating to Lumora Kadıköy: Lumora Kadıköy Moda Cad. No:12, İstanbul, Kadıköy, 34710, Türkiye, TR", printed.ToString());

            screen = Do("tap Kampanyalar", "wait 0.5");
            Assert.Contains("Kahve Kartı", screen);
            Assert.DoesNotContain("Kadıköy Şube", screen);
            Assert.Equal(0, Find("bxAnasayfa").TranslationX);

            // Back on the home tab asks before leaving the app. Tapping Hayır closes the alert and
            // leaves the app running.
            Assert.Contains("Uygulamadan çıkış yapmak istediğinizden emin misiniz?", Do("back"));
            Assert.DoesNotContain("-- alert", Do("tap Hayır"));
        }
    }
}
