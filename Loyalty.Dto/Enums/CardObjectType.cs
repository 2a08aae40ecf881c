/*
 * Numbers jump from 2 to 6, the same three values KampanyaSartlari uses.
 */
namespace Loyalty.Dto.Enums
{
    public enum CardObjectType
    {
        Item = 1,
        ItemGroup = 2,
        Frame = 6,
    }
}
