using System.Collections.Generic;
using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    public class HarcamaSonuc
    {
        public List<HarcamaDto> Harcama { get; set; }
    }
}
