using Loyalty.Dto.Enums;
using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    public class MusteriSonuc
    {
        public ServisSonuc Sonuc { get; set; }

        public string StrIlkUyelik { get; set; }

        public FirmaDto FirmaDto { get; set; }
    }
}
