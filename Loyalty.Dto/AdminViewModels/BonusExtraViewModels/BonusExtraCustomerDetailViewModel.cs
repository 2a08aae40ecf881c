/*
 * Carries an Id, FirmaId, MusteriId, a double Bonus and two non-nullable DateTime stamps as plain
 * settable properties, with no validation.
 */
using System;

namespace Loyalty.Dto.AdminViewModels.BonusExtraViewModels
{
    public class BonusExtraCustomerDetailViewModel
    {
        public int Id { get; set; }

        public int FirmaId { get; set; }

        public int MusteriId { get; set; }

        public double Bonus { get; set; }

        public DateTime KayitTarihi { get; set; }

        public DateTime SonGuncellemeTarihi { get; set; }
    }
}
