namespace Loyalty.Dto.Integration
{
    public class MusteriSifreGuncelleIstek
    {
        public ServisKullaniciBilgileri ServisKullaniciBilgileri { get; set; }

        public int Id { get; set; }

        public string Sifre { get; set; }
    }
}
