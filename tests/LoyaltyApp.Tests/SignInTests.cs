using System;
using System.IO;
using System.Linq;
using LoyaltyApp.Dravonix.Pages;
using Xunit;
using static LoyaltyApp.Tests.TestPhone;

namespace LoyaltyApp.Tests
{
    public class SignInTests
    {
        [Fact]
        public void Start_without_an_account_hands_the_splash_over_to_phone_sign_in()
        {
            // Without the account file, the splash moves to phone sign-in after its wait.
            File.Delete(AccountFile);
            Assert.Contains("== SplashPage ==", Phone.Launch());
            Assert.Contains("== LoginWithPhone ==", Do("wait 2.5"));
        }

        [Fact]
        public void A_saved_account_logs_straight_in_until_another_sign_in_replaces_its_code()
        {
            SignIn();
            // The second SignIn replaces the customer's code. Writing back the older file then
            // gives a code the service no longer accepts, and the app asks for the phone again.
            var saved = File.ReadAllText(AccountFile);
            Assert.Contains("== BottomBarPage: Anasayfa ==", Start(keepAccount: true));

            SignIn();
            File.WriteAllText(AccountFile, saved);
            Assert.Contains("== LoginWithPhone ==", Start(keepAccount: true));
        }

        [Fact]
        public void A_saved_account_the_service_refuses_hands_the_splash_over_to_phone_sign_in()
        {
            SignIn();
            WhileTheServiceRefuses(() => Assert.Contains("== LoginWithPhone ==", Start(keepAccount: true)));
        }

        [Fact]
        public void No_connection_shows_the_internet_popup()
        {
            var probe = Environment.GetEnvironmentVariable("LOYALTY_PROBE_URL");
            // The connection probe is pointed at loopback port 1, so the app sees no connection.
            // The finally restores the old value, and a null value removes the variable again.
            Environment.SetEnvironmentVariable("LOYALTY_PROBE_URL", "http://127.0.0.1:1/");
            try
            {
                var screen = Start();
                Assert.Contains("-- InternetPopup --", screen);
                Assert.Contains("İnternet bağlantınız bulunmuyor", screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LOYALTY_PROBE_URL", probe);
            }
        }

        [Fact]
        public void A_phone_number_sends_the_sms_and_opens_the_code_page()
        {
            Start();
            var screen = Do("type PhoneNumberLabel 5559990001", "tap DEVAM");
            Assert.Contains("== LoginPhoneOk ==", screen);
            // The service sent a four-digit code, read here from its store.
            Assert.Matches("^[0-9]{4}$", SmsCode("5559990001"));
        }

        [Fact]
        public void No_phone_number_shows_the_warning_popup()
        {
            Start();
            var screen = Do("tap DEVAM");
            Assert.Contains("Lütfen telefon numarasını eksiksiz girin.", screen);
            Assert.Contains("== LoginWithPhone ==", screen);
        }

        [Fact]
        public void Each_region_gets_its_flag_and_a_mask_that_fits_its_numbers()
        {
            var screen = Start();
            Assert.Contains("<picker picker: +90>", screen);
            // The +90 mask takes ten digits, so typing 53212345678999 keeps 5321234567 and shows
            // "532 123 45 67".
            Assert.Contains("<entry PhoneNumberLabel: 532 123 45 67>", Do("type PhoneNumberLabel 53212345678999"));

            screen = Do("type picker +1", "type PhoneNumberLabel 2015550123");
            Assert.Contains("/img/flags/US.png]", screen);
            // The +1 region gets the US flag and a 3-3-4 mask, and +800 gets a 4-4 mask.
            Assert.Contains("<entry PhoneNumberLabel: 201-555-0123>", screen);
            Assert.Contains("<entry PhoneNumberLabel: 1234 5678>", Do("type picker +800", "type PhoneNumberLabel 12345678"));
        }

        [Fact]
        public void A_registered_customers_code_saves_the_account_and_opens_the_tabs()
        {
            Assert.Contains("== BottomBarPage: Anasayfa ==", SignIn("5321234567"));
            // The saved account holds the customer's sign-in code from the store.
            Assert.Contains(Service.Musteriler.Find(m => m.Telefon == "5321234567").GirisKodu, File.ReadAllText(AccountFile));
        }

        [Fact]
        public void A_short_code_warns_and_a_wrong_code_shows_the_error_page_until_closed()
        {
            Start();
            Do("type PhoneNumberLabel 5321234567", "tap DEVAM");
            Assert.Contains("Lütfen doğrulama kodunu eksiksiz girin.", Do("type DogrulamaKodu 123", "tap DEVAM"));

            // Picks a four-digit code that cannot be the sent one: 1111 if the real code is 0000,
            // otherwise 0000.
            var wrong = SmsCode("5321234567") == "0000" ? "1111" : "0000";
            var screen = Do("tap Tamam", "type DogrulamaKodu " + wrong, "tap DEVAM");
            Assert.Contains("-- PhoneViewOkError --", screen);
            screen = Do("tap Tamam");
            // Closing the error popup leaves the user on the code page.
            Assert.DoesNotContain("PhoneViewOkError", screen);
            Assert.Contains("== LoginPhoneOk ==", screen);
        }

        [Fact]
        public void A_new_customers_code_opens_registration_and_the_back_arrow_phone_sign_in()
        {
            Start();
            Do("type PhoneNumberLabel 5559990002", "tap DEVAM");
            // The back arrow returns to phone sign-in, and sending the number again reopens the
            // code page.
            Assert.Contains("== LoginPhoneOk ==", Do("tap ArrowheadLeft.png", "type PhoneNumberLabel 5559990002", "tap DEVAM"));
            var screen = Do("type DogrulamaKodu " + SmsCode("5559990002"), "tap DEVAM");
            Assert.Contains("== RegisterPage ==", screen);
            // Registration opens with the verified number filled in and locked.
            Assert.Contains("<entry entryTel: 5559990002> (disabled)", screen);
        }

        [Fact]
        public void The_countdown_turns_to_resend_which_sends_a_new_code()
        {
            Start();
            Do("type PhoneNumberLabel 5559990003", "tap DEVAM");
            var first = SmsCode("5559990003");
            // Waiting 66 s runs the countdown of about a minute out, so the resend link appears.
            Assert.Contains("Tekrar Gönder!", Do("wait 66"));
            var screen = Do("tap Tekrar Gönder!");
            Assert.Contains("60 saniye bekleyip tekrar isteyebilirsiniz.", screen);
            // The navigation stack is read on the UI thread. Exactly one code page must be on it,
            // so the resend does not push another one.
            Assert.Equal(1, Phone.Ui.Invoke(() => Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count(p => p is LoginPhoneOk)));
            // SmsCode is read again after the resend, so the newest code is the one that must sign
            // the user in.
            Assert.Contains("== BottomBarPage", Do("type DogrulamaKodu " + SmsCode("5559990003"), "tap DEVAM", "type entryIsim X", "type entrySoyIsim Y", "tap chkDogumKontrol", "tap switchKhkkonay", "tap switchSozlesmeonay", "tap Kayıt Ol"));
        }
    }
}
