/*
 * Checks the profile tab: its fields prefilled from the service, updates saved to the service or
 * rejected with a message, the KVKK and agreement pages, and logout. A registered or signed-in
 * customer is set up first through TestPhone. The store is then read directly to confirm what the
 * service kept.
 */
using System.IO;
using Xunit;
using static LoyaltyApp.Tests.TestPhone;

namespace LoyaltyApp.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void The_profile_shows_the_customer_and_saves_an_update_with_the_services_answer()
        {
            Register("5559990040");
            var screen = Do("tap ic_action_person_pin.png");
            // The phone entry shows the registered number but is disabled, so it cannot be edited.
            Assert.Contains("<entry entryIsim: Ali>\n  <entry entrySoyIsim: Demir>\n  <entry entryTel: 5559990040> (disabled)", screen);
            Assert.Contains("Sample Brand Version: 1.1", screen);

            Assert.Contains("Bilgileriniz Güncellenmiştir.", Do("type entryIsim Veli", "tap Bilgilerimi Güncelle"));
            // The store itself, not just the screen, must hold the new name.
            Assert.Equal("Veli", Service.Musteriler.Find(m => m.Telefon == "5559990040").Adi);

            // Typing with no value empties the name, and the update then ends in the general error
            // message. The mail check only runs after the popup is closed with Tamam.
            Assert.Contains("Hata oluştu!.", Do("tap Tamam", "type entryIsim", "tap Bilgilerimi Güncelle"));
            Assert.Contains("Geçerli bir mail adresi yazınız.", Do("tap Tamam", "type entryIsim Veli", "type entryMail veli@", "tap Bilgilerimi Güncelle"));
        }

        [Fact]
        public void A_profile_the_service_refuses_to_load_or_update_says_so()
        {
            SignIn();
            // With FirmaId 999 the service answers 403, so both loading and updating the profile
            // fail.
            WhileTheServiceRefuses(() =>
            {
                Assert.Contains("Hata oluştu!.", Do("tap ic_action_person_pin.png"));
                Assert.Contains("Hata oluştu!.", Do("tap Tamam", "tap Bilgilerimi Güncelle"));
                Assert.Empty(Phone.Errors);
            });
        }

        [Fact]
        public void The_kvkk_and_agreement_buttons_open_their_pages()
        {
            SignIn();
            Assert.Contains("== KvkkPage", Do("tap ic_action_person_pin.png", "tap KVKK aydınlatma metni"));
            Assert.Contains("== UyelikSozlesme", Do("back", "tap Kullanım koşulları ve üyelik sözleşmesi"));
        }

        [Fact]
        public void Logout_asks_then_deletes_the_saved_account_and_opens_phone_sign_in()
        {
            SignIn();
            Assert.Contains("Hesabınızdan çıkış yapmak istediğinizden emin misiniz?", Do("tap ic_action_person_pin.png", "tap Çıkış Yap"));
            // The account file must survive until the question is confirmed.
            Assert.True(File.Exists(AccountFile));
            var screen = Do("tap Evet", "wait 0.5");
            Assert.Contains("== LoginWithPhone ==", screen);
            Assert.False(File.Exists(AccountFile));
        }
    }
}
