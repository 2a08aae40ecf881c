namespace Loyalty.Dto.Integration
{
    /// <summary>
    /// The service credentials and the company (FirmaBilgi) every request carries.
    /// </summary>
    public class ServisKullaniciBilgileri
    {
        public string KullaniciAdi { get; set; }

        public string Sifresi { get; set; }

        public int FirmaBilgi { get; set; }
    }
}
