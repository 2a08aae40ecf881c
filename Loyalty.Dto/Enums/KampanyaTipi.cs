/*
 * Values run without gaps from 0 to 9, so Bonus is the default when unset.
 */
namespace Loyalty.Dto.Enums
{
    public enum KampanyaTipi
    {
        Bonus = 0,
        Indirim = 1,
        Hediye = 2,
        IlkUyelikHediyesi = 3,
        Kart = 4,
        PuaniBol = 5,
        Parabirimi = 6,
        ProAktif = 7,
        XYAlinca = 8,
        OfferCoupon = 9,
    }
}
