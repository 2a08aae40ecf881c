/*
 * Numbers 0, 1 and 3 equal ServisSonuc's Basarili, Hata and KullaniciGirisHata; 2 is unnamed.
 */
namespace Loyalty.Dto.Enums
{
    public enum ServiceResult
    {
        Success,
        Error,
        LoginError = 3,
    }
}
