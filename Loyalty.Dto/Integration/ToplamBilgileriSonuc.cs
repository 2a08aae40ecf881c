namespace Loyalty.Dto.Integration
{
    public class ToplamBilgileriSonuc
    {
        public double ToplamHarcama { get; set; }

        public double ToplamKazanilanBonus { get; set; }

        public double ToplamKullanilanBonus { get; set; }

        /// <summary>
        /// The name contains a Turkish dotless ı, which any rename or key lookup must keep.
        /// </summary>
        public double KullanılabilirBonus { get; set; }
    }
}
