/*
 * Process-wide static settings and the signed-in user's profile, read and written directly by
 * pages. Service URLs come from environment variables, with fixed fallbacks. SetUserInfo copies a
 * customer record returned by the login service into the one shared UserInfo instance.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using LoyaltyApp.Dravonix.Pages;
using Loyalty.Dto.Objects;
using LoyaltyApp.Dravonix.ViewModels.CustomControls;

namespace LoyaltyApp.Dravonix
{
    public static class SystemParameters
    {
        private static UserInfo userInfo = new UserInfo();
        /// <summary>
        /// The instance is replaced only through this setter. SetUserInfo edits the current
        /// instance in place, so code holding an earlier reference sees the new values.
        /// </summary>
        public static UserInfo UserInfo
        {
            get { return userInfo; }
            set { userInfo = value; }
        }


        /// <summary>
        /// Starts with a single 0 entry, so the list is not empty at startup.
        /// </summary>
        private static List<int> history = new List<int>() { 0};
        public static List<int> History { get => history; set => history = value; }



        public static bool FirmaTest { get; set; }


            /// <summary>
            /// BaseUrl and ImagePathUrl read their environment variables once, when the class is
            /// first used; InternetKontrolUrl below re-reads its variable on every access.
            /// </summary>
            public static string BaseUrl { get; } = System.Environment.GetEnvironmentVariable("LOYALTY_BASE_URL") ?? "http://integration.loyalty.example";

        public static string ImagePathUrl { get; } = System.Environment.GetEnvironmentVariable("LOYALTY_IMAGE_URL") ?? "http://admin.loyalty.example";
        public static string InternetKontrolUrl => System.Environment.GetEnvironmentVariable("LOYALTY_PROBE_URL") ?? "http://www.google.com/";
        public static int FirmaId { get; set; } = 16;
        public static string GenelRenkKodu { get; set; } = "#9f3123";
        public static string AppName { get; set; } = "Sample Brand";
        public static string VersiyonNumber { get; set; } = "1.1";

        public static string BildirimId { get; set; }

        public static string GirisKodu { get; set; }
        public static string StrIlkUyelik { get; set; }
        public static List<string> MenuUrls { get; set; } = new List<string>();

        /// <summary>
        /// musteri must be non-null; the splash login checks this before calling. Only the fields
        /// below are copied: firmaId is not stored, so UserInfo.FirmaId and
        /// SystemParameters.FirmaId keep their current values.
        /// </summary>
        public static void SetUserInfo(MusteriDto musteri, string firmaAdi,string bonusIsmi, int firmaId, bool firmaTest)
        {
            UserInfo.Ismi = musteri.Adi;
            UserInfo.Id = musteri.Id;
            UserInfo.Soyismi = musteri.Soyadi;
            UserInfo.Mail = musteri.Mail;
            UserInfo.Phone = musteri.Telefon;
            UserInfo.Pass = musteri.Sifre;
            UserInfo.BildirimId = musteri.BildirimId;
            UserInfo.GirisKodu = musteri.GirisKodu;
            UserInfo.FirmaIsmi = firmaAdi;
            UserInfo.BonusIsmi = bonusIsmi;
            FirmaTest = firmaTest;
        }
    }
    /// <summary>
    /// Plain holder for the logged-in user's profile, filled by SystemParameters.SetUserInfo.
    /// </summary>
    public class UserInfo
    {
        public int Id { get; set; }
        public string Ismi { get; set; }
        public string Soyismi { get; set; }
        public string Pass { get; set; }
        public string Phone { get; set; }
        public string Mail { get; set; }
        public string BildirimId { get; set; }
        public string GirisKodu { get; set; }
        public string FirmaIsmi { get; set; }
        public int FirmaId { get; set; }

        public string BonusIsmi { get; set; }
    }
}
