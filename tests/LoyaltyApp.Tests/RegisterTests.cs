/*
 * Checks the registration form a new phone number leads to. It covers the order in which missing
 * fields and approvals are reported, a successful registration saved both to the account file and
 * the store, a refused registration, and the links to the KVKK and agreement pages. Each test uses
 * a number of its own so that the shared store sees a new customer every time.
 */
using System.IO;
using Xunit;
using static LoyaltyApp.Tests.TestPhone;

namespace LoyaltyApp.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void A_complete_form_registers_saves_the_account_and_welcomes_with_the_first_membership_gift()
        {
            SignIn("5559990010");
            // The birth date is typed in year-month-day form. Register in TestPhone instead taps
            // chkDogumKontrol and types no date.
            var screen = Do("type entryIsim Ali", "type entrySoyIsim Demir", "type entryMail ali@example.com", "type dateDogumTarihi 1990-04-23",
                "tap switchKhkkonay", "tap switchSozlesmeonay", "tap Kayıt Ol");
            Assert.Contains("== BottomBarPage: Anasayfa ==", screen);
            Assert.Contains("İlk üyelik hediyenizi CÜZDANIM bölümünden görebilirsiniz.", screen);
            Assert.True(File.Exists(AccountFile));
            Assert.Equal("Ali", Service.Musteriler.Find(m => m.Telefon == "5559990010").Adi);
        }

        [Fact]
        public void Each_missing_approval_or_wrong_field_gives_its_message_and_keeps_the_button()
        {
            SignIn("5559990011");
            // The checks come in a fixed order, one message per tap: empty fields, then the mail
            // format, then the KVKK approval, then the agreement approval.
            Assert.Contains("Boş alanları doldurun.", Do("tap Kayıt Ol"));
            Assert.Contains("Boş alanları doldurun.", Do("type entryIsim Ali", "type entrySoyIsim Demir", "tap Kayıt Ol"));
            // After chkDogumKontrol is tapped and a mail is typed, the empty-fields message gives
            // way to the mail check, which quotes the mail.
            Assert.Contains("Epostanız (ali@) hatalıdır.", Do("tap chkDogumKontrol", "type entryMail ali@", "tap Kayıt Ol"));
            Assert.Contains("Kişisel verileri saklama metnini onaylamanız gerekmektedir.", Do("type entryMail ali@example.com", "tap Kayıt Ol"));
            var screen = Do("tap switchKhkkonay", "tap Kayıt Ol");
            Assert.Contains("Kullanım koşulları ve üyelik sözleşmesi onaylamanız gerekmektedir.", screen);
            // A rejected form still shows the Kayıt Ol button, so the user can try again.
            Assert.Contains("[Kayıt Ol]", screen);
        }

        [Fact]
        public void A_registration_the_service_refuses_says_so_and_gives_the_button_back()
        {
            SignIn("5559990013");
            WhileTheServiceRefuses(() =>
            {
                var screen = Do("type entryIsim Ali", "type entrySoyIsim Demir", "tap chkDogumKontrol", "tap switchKhkkonay", "tap switchSozlesmeonay", "tap Kayıt Ol");
                Assert.Contains("Hata oluştu!.", screen);
                // After the service refuses, the button is shown again.
                Assert.Contains("[Kayıt Ol]", screen);
            });
        }

        [Fact]
        public void The_kvkk_and_agreement_links_open_their_pages()
        {
            SignIn("5559990012");
            Assert.Contains("== KvkkPage", Do("tap KVKK aydınlatma metni"));
            Assert.Contains("== UyelikSozlesme", Do("back", "tap Kullanım koşulları ve üyelik sözleşmesi"));
        }
    }
}
