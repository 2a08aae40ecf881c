using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    public class SmsSonuc
    {
        public MusteriDto musteriDto { get; set; }
    }
}
