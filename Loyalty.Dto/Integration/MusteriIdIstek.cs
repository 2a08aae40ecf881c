namespace Loyalty.Dto.Integration
{
    public class MusteriIdIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public int musteriId { get; set; }
    }
}
