/*
 * Percent is 1 and Total is 2; 0, the default, is unnamed.
 */
namespace Loyalty.Dto.Enums
{
    public enum GiftPercentorTotal
    {
        Percent = 1,
        Total = 2,
    }
}
