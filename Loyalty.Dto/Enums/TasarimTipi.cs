/*
 * Explicit values 0 and 1; KucukTasarimTipi is the default when unset.
 */
namespace Loyalty.Dto.Enums
{
    public enum TasarimTipi
    {
        KucukTasarimTipi = 0,
        BuyukTasarimTipi = 1,
    }
}
