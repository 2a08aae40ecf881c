using Loyalty.Dto.Enums;

namespace Loyalty.Dto.Integration
{
    public class HediyeKartSonuc
    {
        public ServisSonuc servisSonuc { get; set; }
    }
}
