/*
 * Explicit values 0 to 3; Item is the default when unset.
 */
namespace Loyalty.Dto.Enums
{
    public enum ItemType
    {
        Item = 0,
        Condiment = 1,
        Discount = 2,
        Payment = 3,
    }
}
