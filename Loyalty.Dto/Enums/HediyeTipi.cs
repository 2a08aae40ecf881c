/*
 * Values 1 to 6 with no 0 member, so the default is unnamed.
 */
namespace Loyalty.Dto.Enums
{
    public enum HediyeTipi
    {
        Urun = 1,
        UrunGrubu = 2,
        Indirim = 3,
        Bonus = 4,
        IliskiliHediye = 5,
        Frame = 6,
    }
}
