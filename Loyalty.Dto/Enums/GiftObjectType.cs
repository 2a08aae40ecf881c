/*
 * Values 1 through 6 equal HediyeTipi's numbering; 0 names no member.
 */
namespace Loyalty.Dto.Enums
{
    public enum GiftObjectType
    {
        Item = 1,
        ItemGroup = 2,
        Discount = 3,
        Bonus = 4,
        RelationalGift = 5,
        Frame = 6,
    }
}
