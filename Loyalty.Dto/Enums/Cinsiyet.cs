/*
 * Members take implicit values, so Kadin is 0 and Erkek is 1.
 */
namespace Loyalty.Dto.Enums
{
    public enum Cinsiyet
    {
        Kadin,
        Erkek,
    }
}
