using Loyalty.Dto.Enums;
using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    /// <summary>
    /// SplashPage reads Sonuc, Musteri, FirmaIsmi, BonusIsmi, FirmaId and FirmaTest from this
    /// result.
    /// </summary>
    public class MusteriGirisSonuc
    {
        public ServisSonuc Sonuc { get; set; }

        public MusteriDto Musteri { get; set; }

        public string FirmaIsmi { get; set; }

        public string BonusIsmi { get; set; }

        public int FirmaId { get; set; }

        public bool FirmaTest { get; set; }
    }
}
