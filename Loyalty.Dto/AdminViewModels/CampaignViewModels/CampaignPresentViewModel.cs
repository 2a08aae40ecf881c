/*
 * Holds one flat record keyed by Id and KampanyaId as settable properties: int codes, double rates
 * and amounts, and timestamps, with no validation.
 */
using Loyalty.Dto.Enums;
using System;

namespace Loyalty.Dto.AdminViewModels.CampaignViewModels
{
    public class CampaignPresentViewModel
    {
        public int Id { get; set; }

        public int KampanyaId { get; set; }

        public string Aciklama { get; set; }

        public double Oran { get; set; }

        public int KampanyaTipi { get; set; } 

        public int UrunId { get; set; }

        public int UrunGrubuId { get; set; }

        public int FrameId { get; set; } 

        public int Tip { get; set; }

        public double TipDegeri { get; set; }

        public double MinHarcamaTutari { get; set; }

        public int AlinanTip { get; set; }

        public int AlinanNo { get; set; }

        /// <summary>
        /// HediyeTip is a string, while every other type field here is an int.
        /// </summary>
        public string HediyeTip { get; set; }

        public int HediyeNo { get; set; }

        public double HediyeIndirimOrani { get; set; }

        public DateTime KayitZamani { get; set; }

        public bool Silinmis { get; set; }

        /// <summary>
        /// SilmeZamani is non-nullable, so when never set it holds DateTime.MinValue rather than
        /// null, even while Silinmis is false.
        /// </summary>
        public DateTime SilmeZamani { get; set; }

        public DateTime SonGuncellemeTarihi { get; set; }
    }
}
