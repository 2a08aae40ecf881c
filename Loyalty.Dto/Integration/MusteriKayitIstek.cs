using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    public class MusteriKayitIstek
    {
        public ServisKullaniciBilgileri ServisKullaniciBilgileri { get; set; }

        public MusteriDto musteriDto { get; set; }
    }
}
