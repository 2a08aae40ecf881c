/*
 * Explicit values 0 to 8 with no gaps; Basarili is the default when unset.
 */
namespace Loyalty.Dto.Enums
{
    public enum ServisSonuc
    {
        Basarili = 0,
        Hata = 1,
        UygulamaHatasi = 2,
        KullaniciGirisHata = 3,
        OlaganTelefon = 4,
        KullaniciBulunamadi = 5,
        YeniKullanici = 6,
        OlaganKayit = 7,
        HediyeKazanarakGiris = 8,
    }
}
