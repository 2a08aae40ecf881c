/*
 * Values 1 to 6 in pairs; 0 names no member, so default is unnamed.
 */
namespace Loyalty.Dto.Enums
{
    public enum MusteriFiltreEnums
    {
        Alfabetik = 1,
        TersAlfabetik = 2,
        HarcamaBuyuk = 3,
        HarcamaKucuk = 4,
        DogumBuyuk = 5,
        DogumKucuk = 6,
    }
}
