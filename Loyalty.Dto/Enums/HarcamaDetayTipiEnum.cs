/*
 * Implicit values run 0 to 3, the range ItemType sets explicitly.
 */
namespace Loyalty.Dto.Enums
{
    public enum HarcamaDetayTipiEnum
    {
        Urun,
        Ilave,
        Indirim,
        OdemeTipi,
    }
}
