/*
 * Same 1 and 2 numbering as GiftPercentorTotal; 0 is unnamed.
 */
namespace Loyalty.Dto.Enums
{
    public enum YuzdeVeyaTutar
    {
        Yuzde = 1,
        Tutar = 2,
    }
}
