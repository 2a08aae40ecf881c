using System;

namespace Loyalty.Dto.Objects
{
    /// <summary>
    /// One purchase of a customer at a branch.
    /// </summary>
    public class HarcamaDto
    {
        public int Id { get; set; }

        public int SubeId { get; set; }

        public string SubeAdi { get; set; }

        public string AdisyonNo { get; set; }

        public DateTime Tarih { get; set; }

        public double ToplamTutar { get; set; }

        public double KazanilanBonus { get; set; }

        public double KullanilanBonus { get; set; }
    }
}
