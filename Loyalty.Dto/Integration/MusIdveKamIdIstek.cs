namespace Loyalty.Dto.Integration
{
    public class MusIdveKamIdIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public int musteriId { get; set; }

        public int kampanyaId { get; set; }
    }
}
