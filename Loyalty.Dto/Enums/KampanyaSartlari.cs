/*
 * Values skip from 2 to 6, the same numbers as CardObjectType.
 */
namespace Loyalty.Dto.Enums
{
    public enum KampanyaSartlari
    {
        Urun = 1,
        UrunGrubu = 2,
        Frame = 6,
    }
}
