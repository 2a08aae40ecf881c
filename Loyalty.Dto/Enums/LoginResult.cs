/*
 * Implicit values 0 to 3, so Success is also the default value.
 */
namespace Loyalty.Dto.Enums
{
    public enum LoginResult
    {
        Success,
        Wrong,
        WrongCompanyKey,
        Error
    }
}
