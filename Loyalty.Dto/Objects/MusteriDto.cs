using Loyalty.Dto.Helpers;

namespace Loyalty.Dto.Objects
{
    /// <summary>
    /// A customer; Sifre holds the last SMS code and GirisKodu the device login code.
    /// </summary>
    public class MusteriDto
    {
        public int Id { get; set; }

        public int FirmaId { get; set; }

        public string Adi { get; set; }

        public string Soyadi { get; set; }

        public string Telefon { get; set; }

        public string Mail { get; set; }

        public string Sifre { get; set; }

        /// <summary>
        /// SplashPage resumes a saved session only when the service returns this value equal to the
        /// locally saved code.
        /// </summary>
        public string GirisKodu { get; set; }

        public string BildirimId { get; set; }

        public string Cinsiyet { get; set; }

        public LdateTime DogumTarihi { get; set; }

        public bool KhkkOnay { get; set; }

        public bool UyelikOnay { get; set; }

        public bool UyelikIptali { get; set; }

        public bool MobilBildirim { get; set; }

        public bool SmsBildirim { get; set; }

        public bool ilkGuncelleme { get; set; }
    }
}
