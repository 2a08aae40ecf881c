using Loyalty.Dto.Enums;

namespace Loyalty.Dto.Integration
{
    public class BarkodOkuSonuc
    {
        /// <summary>
        /// This uses the ServiceResult enum, unlike the ServisSonuc enum used by the other results.
        /// </summary>
        public ServiceResult ServisSonuc { get; set; }

        public string ResultMessage { get; set; }
    }
}
