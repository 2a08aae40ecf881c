using Loyalty.Dto.Objects;

namespace Loyalty.Dto.Integration
{
    /// <summary>
    /// One gift of a customer, described by its campaign.
    /// </summary>
    public class HediyeListeleSonuc
    {
        public KampanyaDto KampanyaDto { get; set; }
    }
}
