using System.Collections.Generic;
using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    /// <summary>
    /// SliderUrl and MenuUrl are '#'-joined lists of image paths.
    /// </summary>
    public class KampanyaListeleSonuc
    {
        public List<KampanyaDto> Kampanyalar { get; set; }

        public string SliderUrl { get; set; }

        public string MenuUrl { get; set; }
    }
}
