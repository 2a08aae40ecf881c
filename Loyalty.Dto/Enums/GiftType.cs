/*
 * Explicit values start at 0, so Gift is the default value.
 */
namespace Loyalty.Dto.Enums
{
    public enum GiftType
    {
        Gift = 0,
        Cart = 1,
    }
}
