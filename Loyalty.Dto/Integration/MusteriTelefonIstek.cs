namespace Loyalty.Dto.Integration
{
    public class MusteriTelefonIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public string telefonNumarasi { get; set; }

        public string girisKodu { get; set; }

        public string bildirimId { get; set; }
    }
}
