using Loyalty.Dto.Enums;
using Loyalty.Dto.Helpers;

namespace Loyalty.Dto.Objects
{
    /// <summary>
    /// A campaign as the app lists and shows it; TasarimTipi is the card design (0 small, 1 large).
    /// </summary>
    public class KampanyaDto
    {
        public int Id { get; set; }

        public string Adi { get; set; }

        public string Aciklama { get; set; }

        public string Resim { get; set; }

        public LdateTime BitisTarihi { get; set; }

        public KampanyaTipi KampanyaTipi { get; set; }

        public int TasarimTipi { get; set; }

        public double Deger { get; set; }

        public double ToplamBonus { get; set; }

        public string KampanyaDetayBaslik { get; set; }

        public string KampanyaDetayIcerik { get; set; }

        public string KampanyaDetayAciklama { get; set; }
    }
}
