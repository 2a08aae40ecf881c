namespace Loyalty.Dto.Integration
{
    public class KampanyaListeleIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public int MusteriId { get; set; }
    }
}
