namespace Loyalty.Dto.Objects
{
    /// <summary>
    /// A branch; Koordinat holds seven '#'-separated address fields.
    /// </summary>
    public class SubeDto
    {
        public int Id { get; set; }

        public string Adi { get; set; }

        public string Adresi { get; set; }

        public string Telefon { get; set; }

        public string Koordinat { get; set; }
    }
}
