namespace Loyalty.Dto.Integration
{
    public class HediyeKartKazanimIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public int musteriId { get; set; }

        public int kampanyaId { get; set; }

        public int hediyeKartId { get; set; }
    }
}
