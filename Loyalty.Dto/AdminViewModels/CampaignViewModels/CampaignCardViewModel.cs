/*
 * Groups two int type codes, each beside a string, plus an int count, as settable properties; the
 * ints accept any integer, not only enum members.
 */
using Loyalty.Dto.Enums;

namespace Loyalty.Dto.AdminViewModels.CampaignViewModels
{
    public class CampaignCardViewModel
    {
        public int CKartSartlariTipi { get; set; } 

        public string CKartSartlari { get; set; }

        public int CKartHediyeleriTipi { get; set; }

        public string CKartHediyeleri { get; set; } 

        public int CKartAdedi { get; set; }
    }
}
