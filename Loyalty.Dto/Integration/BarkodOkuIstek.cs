namespace Loyalty.Dto.Integration
{
    public class BarkodOkuIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public string Barkod { get; set; }

        public int MusteriId { get; set; }
    }
}
