using System.Collections.Generic;
using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    public class SubeSonuc
    {
        public List<SubeDto> SubeDto { get; set; }
    }
}
