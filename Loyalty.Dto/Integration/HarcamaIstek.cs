namespace Loyalty.Dto.Integration
{
    /// <summary>
    /// subeId is read only by /Harcama/SubeGetir.
    /// </summary>
    public class HarcamaIstek
    {
        public ServisKullaniciBilgileri skb { get; set; }

        public int musteriId { get; set; }

        public int subeId { get; set; }
    }
}
