using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    public class KampanyaKampanyaDetaySonuc
    {
        public KampanyaDto Kampanya { get; set; }

        public string KampanyaDetay { get; set; }
    }
}
