namespace Loyalty.Dto.Integration
{
    public class BarkodIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public int musteriId { get; set; }
    }
}
