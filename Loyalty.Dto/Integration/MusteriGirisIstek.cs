namespace Loyalty.Dto.Integration
{
    /// <summary>
    /// Newtonsoft writes these property names as JSON keys, so renaming one changes the request.
    /// </summary>
    public class MusteriGirisIstek
    {
        public ServisKullaniciBilgileri ServisKullaniciBilgileri { get; set; }

        public string MailYadaTelefon { get; set; }

        public string Sifre { get; set; }

        public string BildirimId { get; set; }
    }
}
